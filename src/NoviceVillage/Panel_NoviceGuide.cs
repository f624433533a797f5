/*
 * Runs the new-player introduction. It types dialog lines out one character at a time, then shows
 * panels for picking a player character and naming two characters, then for picking one of three
 * starter creatures and browsing its forms. At the end it saves the configuration and loads the
 * "Play" scene. Start preloads textures and ten dialog lines, registers the click handlers and
 * starts typing the first line. Each DialogBoxClick advances the static DialogStep: steps 4, 7 and
 * 9 switch panels through guidestate and ChangeGuideState, and step 10 commits. The two confirm
 * handlers switch back to the dialog panel and restart PlayLable with the next line.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Pokemon;

public class Panel_NoviceGuide : MonoBehaviour
{
    /// <summary>
    /// Selects which panels are visible; ChangeGuideState maps each value to a set of active
    /// objects.
    /// </summary>
    public enum GuideState
    {
        Dialog,
        CharacterChoice,
        PokemonChoice
    }
    /// <summary>
    /// Filled by LoadTexs with twelve textures, indexed 0 to 11 by that method.
    /// </summary>
    public UITexture[] uiTexs;
    public GameObject Dialog;
    public GameObject Choice;
    public GameObject Choice_Character;
    public GameObject Choice_Pokemon;
    public UISprite Finger_Gesture;
    public UILabel Dialog_Conten;
    public GameObject Dialog_Box;
    public UIInput Input_Name;
    public GameObject Rand_Name_btn;
    public GameObject Name_Confirm_btn;
    public UILabel Pokemon_Name;
    public UILabel Pokemon_Des;
    public GameObject Pokemon_Confirm_btn;
    public UILabel Lab_Name;
    public List<UITexture> DynamicBG;
    public UISprite charaChoiceHalo;
    public GameObject ChoiceMask;
    public GameObject NoChoiceMask;
    public List<UISprite> MainCharaLightEF;
    public GameObject lab_nametips;

    /// <summary>
    /// Ten lines built in Start, indexed by DialogStep 0 to 9.
    /// </summary>
    List<string> DialogList = new List<string>();

    public List<UITexture> choicePokemon;
    public List<UISprite> choicePokeBg;
    public List<UISprite> unchoicePokeBg;
    public GameObject prebtn;
    public GameObject nextbtn;
    public GameObject moveBtn;
    public List<UISprite> pkChoiceHalo;
    /// <summary>
    /// Local positions of the three halos, captured in Start; SetPokeState uses them as the left,
    /// center and right slots.
    /// </summary>
    static Vector2 pkNoChoicePos1;
    static Vector2 pkNoChoicePos2;
    static Vector2 pkChoicePos;

    /// <summary>
    /// Scale tables indexed by the form number parsed from a state object's name: side tables for
    /// the left and right slots, center tables for the middle one. For example, a center object
    /// named "2" in group 1 is scaled to 0.85.
    /// </summary>
    List<float> pk1StateSideWidth = new List<float>() {1, 0.7f, 0.6f };
    List<float> pk1StateCenterWidth = new List<float>() { 1.5f, 1.2f, 0.85f };

    List<float> pk2StateSideWidth = new List<float>() { 0.8f, 0.7f, 0.7f};
    List<float> pk2StateCenterWidth = new List<float>() { 1.4f, 1.1f, 0.9f};

    List<float> pk3StateSideWidth = new List<float>() { 0.8f, 0.6f, 0.6f };
    List<float> pk3StateCenterWidth = new List<float>() { 1.4f, 1f, 0.7f };

    /// <summary>
    /// DialogStep counts advancing clicks on the dialog box; ChoiceStep counts accepted names (1
    /// for the main character, 2 for the side character).
    /// </summary>
    static int DialogStep, ChoiceStep;
    /// <summary>
    /// True while PlayLable is still typing; TryStopPlayLable checks it to decide whether a click
    /// finishes the line or advances.
    /// </summary>
    bool Tweening = false;
    static string CacheText;
    /// <summary>
    /// Start resets this to 30001 and steps it up while reading the dialog lines.
    /// </summary>
    static int dialogid = 30001;

    public List<GameObject> Character;
    public GameObject MainCharacter;
    public GameObject SideCharacter;

    public List<GameObject> PokemonGroup;
    public List<GameObject> PokemonStateGroup;
    public List<GameObject> Poke1_State;
    public List<GameObject> Poke2_State;
    public List<GameObject> Poke3_State;

    public List<UISprite> PokeLightEf;

    private DialogDataInDB diaindb;
    private DialogItem diaitem;
    private static int dialogindex;

    /// <summary>
    /// charaindex is the clicked character slot. preindex and nowindex are the previous and current
    /// creature groups. stateindex is the form shown in the center slot.
    /// </summary>
    private static int charaindex;
    private static int preindex, nowindex, stateindex;

    /// <summary>
    /// Three ids per creature group, indexed by stateindex; CreatPokemon uses entry 0.
    /// </summary>
    private List<int> poke1;
    private List<int> poke2;
    private List<int> poke3;
    
    
    bool isBoy = true;

    /// <summary>
    /// Group key passed to both load and unload, so every texture from LoadTexs is released
    /// together.
    /// </summary>
    private int texGroupId = 11111;

    static string MainCharacterName;
    static string SideCharacterName;

    private RandomName randomname;

    private PokemonMgr pokeMgr;
    private AudioManager audioMgr;

    GuideState guidestate;

    /// <summary>
    /// Requests images for the nine ids in the order poke1, poke2, poke3, loads them under
    /// texGroupId, and assigns them in the callback once loading has finished.
    /// </summary>
    void LoadTexs() {
        string[] pokeList = PokemonMgr.Instance.GetPkmImages(new int[] {  poke1[0], poke1[1], poke1[2],
                                                                poke2[0] , poke2[1], poke2[2],
                                                                poke3[0],  poke3[1], poke3[2] });
        List<string> loadList = new List<string>();
        loadList.AddRange(pokeList);
        System.Action onLoadOver= () => {
            // Each block of four widgets gets images 0, 0, 1, 2 of one group; uiTexs[4] to
            // uiTexs[7] get pokeList[3], [3], [4], [5], the forms of poke2.
            uiTexs[0].mainTexture = ResourceMgr<Texture, TextureMgr>.Instance.Get2(pokeList[0], texGroupId);
            uiTexs[1].mainTexture = ResourceMgr<Texture, TextureMgr>.Instance.Get2(pokeList[0], texGroupId);
            uiTexs[2].mainTexture = ResourceMgr<Texture, TextureMgr>.Instance.Get2(pokeList[1], texGroupId);
            uiTexs[3].mainTexture = ResourceMgr<Texture, TextureMgr>.Instance.Get2(pokeList[2], texGroupId);
            uiTexs[4].mainTexture = ResourceMgr<Texture, TextureMgr>.Instance.Get2(pokeList[3], texGroupId);
            uiTexs[5].mainTexture = ResourceMgr<Texture, TextureMgr>.Instance.Get2(pokeList[3], texGroupId);
            uiTexs[6].mainTexture = ResourceMgr<Texture, TextureMgr>.Instance.Get2(pokeList[4], texGroupId);
            uiTexs[7].mainTexture = ResourceMgr<Texture, TextureMgr>.Instance.Get2(pokeList[5], texGroupId);
            uiTexs[8].mainTexture = ResourceMgr<Texture, TextureMgr>.Instance.Get2(pokeList[6], texGroupId);
            uiTexs[9].mainTexture = ResourceMgr<Texture, TextureMgr>.Instance.Get2(pokeList[6], texGroupId);
            uiTexs[10].mainTexture = ResourceMgr<Texture, TextureMgr>.Instance.Get2(pokeList[7], texGroupId);
            uiTexs[11].mainTexture = ResourceMgr<Texture, TextureMgr>.Instance.Get2(pokeList[8], texGroupId);
            // Runs after the assignments, so each widget is resized to the texture it now holds.
            for (int i=0, length = uiTexs.Length;i< length; i++) {
                uiTexs[i].MakePixelPerfect();
            }
        };
        ResourceMgr<Texture, TextureMgr>.Instance.LoadUncompressed(loadList, texGroupId, onLoadOver);
    }

    /// <summary>
    /// Clears the widget references before releasing the group, and skips the release when the
    /// texture manager instance is null.
    /// </summary>
    void UnloadTexs() {
        for (int i = 0, length = uiTexs.Length; i < length; i++) {
            uiTexs[i].mainTexture = null;
        }
        if (ResourceMgr<Texture, TextureMgr>.Instance != null) {
            ResourceMgr<Texture, TextureMgr>.Instance.UnLoad(texGroupId);
        }
    }

    void OnDestroy() {
        UnloadTexs();
    }



    /// <summary>
    /// Order matters here: the ids must be set before LoadTexs, and DialogList and the halo
    /// positions must exist before any typing or slot placement uses them.
    /// </summary>
    void Start()
    {
        audioMgr = ResourceMgr<AudioClip, AudioManager>.Instance;
        audioMgr.BGMAudioPlay(GameAreaType.WO_T1_H4_L2);

        pokeMgr = PokemonMgr.Instance;

        // Stores the start date as a string built from a localized format with year, month and
        // day.
        System.DateTime logBeginPlayGameTime = System.DateTime.Now;
        DataManager.I.currData.logBeginPlayGameTime = string.Format(Localization.Get("k1777"),
                                                                    logBeginPlayGameTime.Year,
                                                                    logBeginPlayGameTime.Month,
                                                                    logBeginPlayGameTime.Day);
        DataManager.I.currData.GetStrPlayTime();

        poke1 = new List<int> { 10007, 10008, 10009 };
        poke2 = new List<int> { 10004, 10005, 10006 };
        poke3 = new List<int> { 10160, 10161, 10162 };

        // Replaces the first group's ids before LoadTexs runs, so the loaded images match the ids
        // used later.
        if (InstanceHolder.IsVersion2()) {
            poke1 = new List<int>{ 10061, 10062, 10063 };
        }
        LoadTexs();

        dialogid = 30001;
        dialogindex = 0;
        preindex = nowindex = stateindex = 0;
        // Trace: i 0 to 3 read items 0 to 3 of 30001; i=4 reads 30002 item 0; i=5 and 6 read 30003
        // items 0 and 1; i=7 and 8 read 30004 items 0 and 1; i=9 reads 30005 item 0.
        for (int i = 0; i < 10; i++)
        {
            if (i == 4)
            {
                dialogid++;
                dialogindex = 0;
            }
            else if (i == 5)
            {
                dialogid++;
                dialogindex = 0;
            }
            else if (i == 7)
            {
                dialogid++;
                dialogindex = 0;
            }
            else if (i == 9)
            {
                dialogid++;
                dialogindex = 0;
            }
            diaindb = DialogMgr.Instance.GetDialogDataInDB(dialogid);
            diaitem = diaindb.GetDialogItem(dialogindex);
            DialogList.Add(diaitem.GetContent());
            dialogindex++;
        }
        // Captured from the halos' initial local positions; rotating the halos later does not move
        // them.
        pkNoChoicePos1 = new Vector2(pkChoiceHalo[0].transform.localPosition.x, pkChoiceHalo[0].transform.localPosition.y);
        pkChoicePos = new Vector2(pkChoiceHalo[1].transform.localPosition.x, pkChoiceHalo[1].transform.localPosition.y);
        pkNoChoicePos2 = new Vector2(pkChoiceHalo[2].transform.localPosition.x, pkChoiceHalo[2].transform.localPosition.y);


        randomname = GetComponent<RandomName>();
        DialogStep = 0;
        ChoiceStep = 0;
        Lab_Name.text = Localization.Get("k5202");
        UIEventListener.Get(Dialog_Box).onClick = DialogBoxClick;
        UIEventListener.Get(Name_Confirm_btn).onClick = NameConfirmClick;
        UIEventListener.Get(Pokemon_Confirm_btn).onClick = PokemonConfirmClick;

        // The random-name button is shown and wired only when the stored language key equals
        // "k8252".
        string curLag = PlayerPrefs.GetString("Language_Key");
        if ( curLag == "k8252") {
            Rand_Name_btn.SetActive(true);
            UIEventListener.Get(Rand_Name_btn).onClick = RandNameClick;
        } else {
            Rand_Name_btn.SetActive(false);
        }

        UIEventListener.Get(prebtn).onClick = delegate (GameObject go) {
            audioMgr.ClickPlay(SoundType.Click);
            LeftChange();
        };

        UIEventListener.Get(nextbtn).onClick = delegate (GameObject go) {
            audioMgr.ClickPlay(SoundType.Click);
            RightChange();
        };

        // The handlers find the clicked object with IndexOf on these lists, so list order defines
        // the slot index.
        for (int  i = 0; i < 3; i++)
        {
            UIEventListener.Get(Character[i]).onClick = CharacterChoiceClick;
            UIEventListener.Get(PokemonGroup[i]).onClick = PokemonChoiceClick;
        }
        // charaindex is static and not reset in Start, so the mask starts at whatever value it
        // holds.
        SetMaskPosition(charaindex);
        // Started by name so that StopCoroutine("PlayLable") can stop it later.
        StartCoroutine("PlayLable", DialogList[DialogStep]);
        StartCoroutine(Gesture());
    }

    /// <summary>
    /// A click during typing only completes the current line. Otherwise DialogStep advances: 4
    /// opens character choice and starts the looping effects, 7 opens it again for the second name,
    /// 9 opens creature choice, and 10 saves and loads the scene. Steps 4, 7 and 9 still start
    /// typing DialogList at that step behind the hidden dialog panel; the confirm handlers stop it
    /// and type their own line.
    /// </summary>
    void DialogBoxClick(GameObject go)
    {
        audioMgr.ClickPlay(SoundType.Click);
        if (TryStopPlayLable())
        {
            return;
        }
        DialogStep++;
        if(DialogStep == 4)
        {
            guidestate = GuideState.CharacterChoice;
            ChangeGuideState();
            StartCoroutine(DynamicBGPlay());
            StartCoroutine(ChoiceRotate(charaChoiceHalo));
            StartCoroutine(MainCharaLightEffect(MainCharaLightEF));
            string curLag = PlayerPrefs.GetString("Language_Key");
            if ( curLag == "k8252") {
                Input_Name.value = randomname.GetRandomName(1);
            } else {
                Input_Name.value = string.Empty;
            }
        }
        else if(DialogStep == 7)
        {
            guidestate = GuideState.CharacterChoice;
            ChangeGuideState();

            string curLag = PlayerPrefs.GetString("Language_Key");
            if ( curLag == "k8252") {
                Input_Name.value = randomname.GetRandomName(1);
            } else {
                Input_Name.value = string.Empty;
            }
        }
        else if (DialogStep == 9)
        {
            guidestate = GuideState.PokemonChoice;
            ChangeGuideState();
            // nowindex starts at 0, so the labels first show the first group's form at stateindex.
            ChangePokeStateInfo(poke1[stateindex]);
            StartCoroutine(ChoiceRotate(pkChoiceHalo[1]));
            StartCoroutine(MainCharaLightEffect(PokeLightEf));
        }
        else if (DialogStep == 10)
        {
            // isBoy was set in NameConfirmClick from the chosen character slot.
            if (isBoy)
            {
                DataManager.I.InitConfig(PlayerType.Boy, MainCharacterName, SideCharacterName);
            }
            else
            {
                DataManager.I.InitConfig(PlayerType.Girl, MainCharacterName, SideCharacterName);
            }
            LoadSceneManager.Instance.LoadSceneByName("Play");
        }
        if (DialogStep < 10)
        {
            StartCoroutine("PlayLable", DialogList[DialogStep]);
        }
    }

    /// <summary>
    /// Typewriter effect. Characters from '[' through ']' are passed without delay, so bracketed
    /// tags appear whole inside the Substring. For example, with "[ff0000]Hi" the first eight
    /// characters pass at once, i=9 shows "[ff0000]H" after 0.03 s, and i=10 shows the full string.
    /// </summary>
    IEnumerator PlayLable(string str)
    {
        Tweening = true;
        CacheText = str;
        Dialog_Conten.text = string.Empty;
        bool skip = false;
        for (int i = 1, len = CacheText.Length; i <= len; i++)
        {
            char c = CacheText[i - 1];
            if (c == '[')
            {
                skip = true;
            }
            else if (c == ']')
            {
                skip = false;
            }
            else if (skip) { }
            else
            {
                yield return new WaitForSeconds(0.03f);
                Dialog_Conten.text = CacheText.Substring(0, i);
            }
        }
        // Waits one more frame before clearing Tweening.
        yield return 1;
        Tweening = false;
    }

    /// <summary>
    /// Returns true if typing was in progress, after showing the full cached line; returns false
    /// when there was nothing to stop.
    /// </summary>
    bool TryStopPlayLable()
    {
        if (Tweening)
        {
            StopCoroutine("PlayLable");
            Dialog_Conten.text = CacheText;
            Tweening = false;
            return true;
        }
        return false;
    }

    void NameConfirmClick(GameObject go)
    {
        audioMgr.ClickPlay(SoundType.Click);
        if (Input_Name.value == string.Empty || Input_Name.value.Length > 6)
        {
            lab_nametips.SetActive(true);
            Input_Name.value = null;
        }
        else
        {
            lab_nametips.SetActive(false);
            ChoiceStep++;
            if (ChoiceStep == 1)
            {
                

                MainCharacterName = Input_Name.value;
                if (charaindex == 0)
                {
                    isBoy = true;
                }
                else if (charaindex == 1)
                {
                    isBoy = false;
                }

                // Stores 1 when isBoy is true and 0 otherwise, cast to PlayerType.
                DataManager.I.currData.mType = (PlayerType)(isBoy ? 1 : 0);

                Input_Name.value = null;
                Lab_Name.text = Localization.Get("k5203");
                MainCharacter.SetActive(false);
                SideCharacter.SetActive(true);
                // Position 2 centers the mask and hides the other mask for the single side
                // character.
                SetMaskPosition(2);
                guidestate = GuideState.Dialog;
                ChangeGuideState();
                StopCoroutine("PlayLable");
                Dialog_Conten.text = string.Empty;
                StartCoroutine("PlayLable", DialogMgr.Instance.GetDialogDataInDB(30002).GetDialogItem(0).GetContent());
            }
            else if (ChoiceStep == 2)
            {
                SideCharacterName = Input_Name.value;
                guidestate = GuideState.Dialog;
                ChangeGuideState();
                StopCoroutine("PlayLable");
                Dialog_Conten.text = string.Empty;
                StartCoroutine("PlayLable", DialogList[7]);
            }
        }
    }

    void PokemonConfirmClick(GameObject go)
    {
        audioMgr.ClickPlay(SoundType.Click);
        CreatPokemon(nowindex);
        guidestate = GuideState.Dialog;
        ChangeGuideState();
        StopCoroutine("PlayLable");
        Dialog_Conten.text = string.Empty;
        StartCoroutine("PlayLable", DialogList[9]);
    }

    /// <summary>
    /// Only toggles panel objects; the effect coroutines are started by DialogBoxClick.
    /// </summary>
    void ChangeGuideState()
    {
        switch (guidestate)
        {
            case GuideState.Dialog:
                Dialog.SetActive(true);
                Choice.SetActive(false);
                break;

            case GuideState.CharacterChoice:
                Dialog.SetActive(false);
                Choice.SetActive(true);
                Choice_Pokemon.SetActive(false);
                Choice_Character.SetActive(true);
                break;

            case GuideState.PokemonChoice:
                Dialog.SetActive(false);
                Choice.SetActive(true);
                Choice_Character.SetActive(false);
                Choice_Pokemon.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Alpha drops by 0.05 every 0.03 s and resets to 1 once it reaches 0 or below, a cycle of
    /// roughly twenty ticks.
    /// </summary>
    IEnumerator Gesture()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.03f);
            Finger_Gesture.alpha -= 0.05f;
            if(Finger_Gesture.alpha <= 0)
            {
                Finger_Gesture.alpha = 1;
            }
        }
    }

    /// <summary>
    /// Argument 0 is used for slot 1, and 1 for slots 0 and 2.
    /// </summary>
    void RandNameClick(GameObject go)
    {
        audioMgr.ClickPlay(SoundType.Click);
        if (charaindex == 0)
        {
            Input_Name.value = randomname.GetRandomName(1);
        }
        else if(charaindex == 1)
        {
            Input_Name.value = randomname.GetRandomName(0);
        }
        else if (charaindex == 2)
        {
            Input_Name.value = randomname.GetRandomName(1);
        }
    }

    /// <summary>
    /// Under the "k8252" language key, slots 0 and 1 prefill a random name and slot 2 leaves the
    /// input as it is; other languages clear the input.
    /// </summary>
    void CharacterChoiceClick(GameObject go)
    {
        charaindex = Character.IndexOf(go);
        SetMaskPosition(charaindex);

        string curLag = PlayerPrefs.GetString("Language_Key");
        if (curLag == "k8252")
        {
            if (charaindex == 0)
            {
                Input_Name.value = randomname.GetRandomName(1);
            }
            else if (charaindex == 1)
            {
                Input_Name.value = randomname.GetRandomName(0);
            }
        } else {
            Input_Name.value = string.Empty;
        }
    }

    /// <summary>
    /// Positions 0 and 1 tween both masks over 0.2 s to mirrored x offsets (-270 and 240); position
    /// 2 snaps the mask to the center and hides the other one. Any other value changes nothing.
    /// </summary>
    void SetMaskPosition(int pos)
    {
        switch (pos)
        {
            case 0:
                TweenPosition.Begin(ChoiceMask, 0.2f, new Vector3(-270f, 0f, 0f));
                TweenPosition.Begin(NoChoiceMask, 0.2f, new Vector3(240f, 0f, 0f));
                break;

            case 1:
                TweenPosition.Begin(ChoiceMask, 0.2f, new Vector3(240f, 0f, 0f));
                TweenPosition.Begin(NoChoiceMask, 0.2f, new Vector3(-270f, 0f, 0f));
                break;

            case 2:
                ChoiceMask.transform.localPosition = Vector3.zero;
                NoChoiceMask.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Clicking the group already selected does nothing. Since preindex starts at 0, the first
    /// group begins selected.
    /// </summary>
    void PokemonChoiceClick(GameObject go)
    {
        audioMgr.ClickPlay(SoundType.Click);
        nowindex = PokemonGroup.IndexOf(go);
        if(preindex == nowindex)
        {
            return;
        }
        else
        {
            choicePokemon[nowindex].color = new Color(1, 1, 1, 1);
            unchoicePokeBg[nowindex].gameObject.SetActive(false);
            // ShowPokeState fills the labels using the old stateindex; ShowPokeStateInfo then
            // reads the new group's center form and overwrites them.
            ShowPokeState(nowindex);
            SetGrey(preindex);
            ShowPokeStateInfo();
            preindex = PokemonGroup.IndexOf(go);
        }

    }

    /// <summary>
    /// The center slot's object name is parsed as the form index into that group's id list;
    /// Convert.ToInt32 throws if the name is not numeric.
    /// </summary>
    void ShowPokeStateInfo()
    {
        switch (nowindex)
        {
            case 0:
                stateindex = System.Convert.ToInt32(Poke1_State[1].name);
                ChangePokeStateInfo(poke1[stateindex]);
                break;
            case 1:
                stateindex = System.Convert.ToInt32(Poke2_State[1].name);
                ChangePokeStateInfo(poke2[stateindex]);
                break;
            case 2:
                stateindex = System.Convert.ToInt32(Poke3_State[1].name);
                ChangePokeStateInfo(poke3[stateindex]);
                break;
        }
    }

    void ShowPokeState(int state)
    {
        switch (state)
        {
            case 0:
                PokemonStateGroup[0].SetActive(true);
                PokemonStateGroup[1].SetActive(false);
                PokemonStateGroup[2].SetActive(false);
                ChangePokeStateInfo(poke1[stateindex]);
                break;
            case 1:
                PokemonStateGroup[0].SetActive(false);
                PokemonStateGroup[1].SetActive(true);
                PokemonStateGroup[2].SetActive(false);
                ChangePokeStateInfo(poke2[stateindex]);
                break;
            case 2:
                PokemonStateGroup[0].SetActive(false);
                PokemonStateGroup[1].SetActive(false);
                PokemonStateGroup[2].SetActive(true);
                ChangePokeStateInfo(poke3[stateindex]);
                break;
        }
    }

    void ChangePokeStateInfo(int id)
    {

        Pokemon_Name.text = pokeMgr.GetPokemonDataInDB(id).GetName();
        Pokemon_Des.text = pokeMgr.GetPokemonDataInDB(id).GetDesc();
    }


    /// <summary>
    /// Looks up entry 0 of the chosen group whatever form is on display, calls RandomPokemon(5) and
    /// adds the result to the current data. An index outside 0 to 2 keeps the newly constructed
    /// PokemonDataInDB.
    /// </summary>
    void CreatPokemon(int index)
    {
        PokemonData pokemondata = new PokemonData();
        PokemonDataInDB pokemondataindb = new PokemonDataInDB();
        if(index == 0)
        {
            pokemondataindb = pokeMgr.GetPokemonDataInDB(poke1[0]);
        }
        else if(index == 1)
        {
            pokemondataindb = pokeMgr.GetPokemonDataInDB(poke2[0]);
        }
        else if(index == 2)
        {
            pokemondataindb = pokeMgr.GetPokemonDataInDB(poke3[0]);
        }

        pokemondata = pokemondataindb.RandomPokemon(5);
        DataManager.I.currData.CapturePokemon(pokemondata);
    }

    void SetGrey(int index)
    {
        // Tints the unselected creature to about 0.78 grey and shows its unselected background.
        choicePokemon[index].color = new Color(200f / 255, 200f / 255, 200f / 255, 1);
        unchoicePokeBg[index].gameObject.SetActive(true);
    }

    /// <summary>
    /// Cycles the first three backgrounds, each fully visible for one second.
    /// </summary>
    IEnumerator DynamicBGPlay()
    {
        int index = 0;
        while (true)
        {
            DynamicBG[index].alpha = 1;
            yield return new WaitForSeconds(1f);
            DynamicBG[index].alpha = 0;
            index++;
            if(index > 2)
            {
                index = 0;
            }
            DynamicBG[index].alpha = 1;
        }
    }

    IEnumerator ChoiceRotate(UISprite choicehalo)
    {
        while (true)
        {
            yield return new WaitForSeconds(0.1f);
            // Five degrees every 0.1 s, about 50 degrees per second.
            choicehalo.transform.Rotate(Vector3.forward * 5);
        }
    }

    /// <summary>
    /// Like Gesture, but every sprite in the list fades by 0.03 per tick.
    /// </summary>
    IEnumerator MainCharaLightEffect(List<UISprite> lightef)
    {
        while (true)
        {
            yield return new WaitForSeconds(0.03f);
            for (int i = 0, count = lightef.Count; i < count; i++)
            {
                lightef[i].alpha -= 0.03f;
                if (lightef[i].alpha <= 0)
                {
                    lightef[i].alpha = 1;
                }
            }
        }
    }

    /// <summary>
    /// Swaps list entries only, so [A, B, C] becomes [B, A, C]; SetPokeState then moves the objects
    /// into place.
    /// </summary>
    void ChangePosLeft(List<GameObject> pkstate)
    {
        GameObject temp = pkstate[0];
        pkstate[0] = pkstate[1];
        pkstate[1] = temp;
    }

    /// <summary>
    /// [A, B, C] becomes [A, C, B].
    /// </summary>
    void ChangePosRight(List<GameObject> pkstate)
    {
        GameObject temp = pkstate[2];
        pkstate[2] = pkstate[1];
        pkstate[1] = temp;
    }

    /// <summary>
    /// Each object's name picks its scale from the table for its slot. For example, group 1 named
    /// "1", "0", "2" gets scales 0.7, 1.5 and 0.6, and each object is moved to its slot's position.
    /// </summary>
    void SetPokeState(List<GameObject> pokestate, List<float> sidestate, List<float> centerstate)
    {
        int leftstate = System.Convert.ToInt32(pokestate[0].name);
        int centerstate1 = System.Convert.ToInt32(pokestate[1].name);
        int rightstate = System.Convert.ToInt32(pokestate[2].name);
        pokestate[0].transform.localScale = new Vector3(sidestate[leftstate], sidestate[leftstate], 0f);
        pokestate[1].transform.localScale = new Vector3(centerstate[centerstate1], centerstate[centerstate1], 0f);
        pokestate[2].transform.localScale = new Vector3(sidestate[rightstate], sidestate[rightstate], 0f);
        pokestate[0].transform.localPosition = new Vector3(pkNoChoicePos1.x, pkNoChoicePos1.y, 0);
        pokestate[1].transform.localPosition = new Vector3(pkChoicePos.x, pkChoicePos.y, 0);
        pokestate[2].transform.localPosition = new Vector3(pkNoChoicePos2.x, pkNoChoicePos2.y, 0);
    }

    /// <summary>
    /// Acts on the currently selected group: it rotates that group's list, rescales and repositions
    /// the objects, then refreshes the labels from the new center form.
    /// </summary>
    void LeftChange()
    {
        switch (nowindex)
        {
            case 0:
                ChangePosLeft(Poke1_State);
                SetPokeState(Poke1_State, pk1StateSideWidth, pk1StateCenterWidth);
                ShowPokeStateInfo();
                break;
            case 1:
                ChangePosLeft(Poke2_State);
                SetPokeState(Poke2_State, pk2StateSideWidth, pk2StateCenterWidth);
                ShowPokeStateInfo();
                break;
            case 2:
                ChangePosLeft(Poke3_State);
                SetPokeState(Poke3_State, pk3StateSideWidth, pk3StateCenterWidth);
                ShowPokeStateInfo();
                break;
        }
    }

    void RightChange()
    {
        switch (nowindex)
        {
            case 0:
                ChangePosRight(Poke1_State);
                SetPokeState(Poke1_State, pk1StateSideWidth, pk1StateCenterWidth);
                ShowPokeStateInfo();
                break;
            case 1:
                ChangePosRight(Poke2_State);
                SetPokeState(Poke2_State, pk2StateSideWidth, pk2StateCenterWidth);
                ShowPokeStateInfo();
                break;
            case 2:
                ChangePosRight(Poke3_State);
                SetPokeState(Poke3_State, pk3StateSideWidth, pk3StateCenterWidth);
                ShowPokeStateInfo();
                break;
        }
    }
}
