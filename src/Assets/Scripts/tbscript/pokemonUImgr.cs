/*
 * Runs the compositing panel, where a main and a pair creature are combined. Start caches widgets
 * by hierarchy path and wires the button clicks. Composition_btn checks the selection, gold and
 * stones in a fixed order, then HechengEffelt rolls against the success percentage, spends the
 * resources, removes the pair and saves. CalcProbabilty stores that percentage in gaiLv, which
 * HechengEffelt reads later, so EnableProbabilty or ShowProbabilty must run after a pair is
 * chosen. The static mainPoke and pairPoke are the selection state shared with other code.
 * Panel_pokemonCompositing owns the luck stone count and the locking of the stone buttons.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;


public class pokemonUImgr : MonoBehaviour{


    private GameObject mainAttri,PairAttri;
    private GameObject mainPokemon, pairPokemon, MainPokemon;
    private GameObject centerAttri1,centerAttri2;
    private GameObject pairName;
    /// <summary>
    /// Static, so the chosen creatures are shared across instances. A null value means that slot is
    /// empty.
    /// </summary>
    public static PokemonData mainPoke;
    public static PokemonData pairPoke;
    private GameObject go;
    private GameObject NewElvesUI;
    private GameObject NewAttr1, NewAttr2, NewGo;
    private GameObject hechengEffect;
    private GameObject CompositionLose;
    private GameObject rayLight;
    private GameObject mainLvLb,pairLvLb;
    private GameObject MainRoundLvLb;
    private GameObject Probabilty,ProbabiltyTips;
    /// <summary>
    /// Success percentage from 0 to 100, written by the last CalcProbabilty call and read by
    /// HechengEffelt.
    /// </summary>
    private float gaiLv;

    private UITexture main;
    private UITexture MainRound;
    private UITexture pair;
    private UISprite mainAttSprite;
    private UISprite pairAttSprite;

    private Panel_pokemonCompositing pnl;
    private GameData gd;
    /// <summary>
    /// Item ids for the two composition stone kinds and the two luck stone kinds. When spending,
    /// the kinds stored in the "2" fields are drawn from first.
    /// </summary>
    private int CompoStoneID = 3109;
    private int CompoStoneID2 = 3113;
    private int LuckStoneID = 3108;
    private int LuckStoneID2 = 3112;

    /// <summary>
    /// Inventory counts, re-read on each compose click. HechengEffelt spends according to these
    /// click-time values.
    /// </summary>
    private int Stone3109;
    private int Stone3113;
    private int Stone3112;

    private static System.Action ekx ;
    // Use this for initialization
    void Start()
    {
        // Every Find path must match the prefab hierarchy. A missing node throws a
        // NullReferenceException at .gameObject and stops the rest of Start.
        pnl = transform.GetComponent<Panel_pokemonCompositing>();
        gd = DataManager.I.currData;

        centerAttri1 = transform.Find("root/centerUI/attributeBorder/attribute").gameObject;
        centerAttri2 = transform.Find("root/centerUI/attributeBorder2/attribute").gameObject;
        mainAttri =transform.Find("root/Round floor/round1/btnUI/attriu").gameObject;

        mainLvLb = transform.Find("root/Round floor/round1/btnUI/Lb2").gameObject;

        PairAttri = transform.Find("root/Round floor/round2/btnUI/attriu").gameObject;

        pairLvLb = transform.Find("root/Round floor/round2/btnUI/Lb2").gameObject;
        pairName = transform.Find("root/Round floor/round2/btnUI/Lb").gameObject;
        pairName.GetComponent<UILabel>().text = Localization.Get("k1785");

        MainRoundLvLb = transform.Find("root/Round floor/MainRound/btmUI/Lb2").gameObject;

        mainPokemon = transform.Find("root/Round floor/round1/Pokmon").gameObject;
        pairPokemon = transform.Find("root/Round floor/round2/Pokmon").gameObject;
        MainPokemon = transform.Find("root/Round floor/MainRound/Pokmon").gameObject;
        go = transform.Find("root/btmUI/go").gameObject;
        NewElvesUI = transform.Find("root/NewElvesUI").gameObject;
        NewGo = NewElvesUI.transform.Find("go").gameObject;
        NewAttr1 = NewElvesUI.transform.Find("attributeBorder/attribute").gameObject;
        NewAttr2 = NewElvesUI.transform.Find("attributeBorder2/attribute").gameObject;
        hechengEffect = transform.Find("root/hecheng").gameObject;
        CompositionLose = transform.Find("root/centerUI/CompositionLose").gameObject;
        rayLight = NewElvesUI.transform.Find("RayLight").gameObject;
        
        transform.Find("root/Round floor/round1/btnUI/Lb").GetComponent<UILabel>().text = Localization.Get("k1784");
        transform.Find("root/Round floor/MainRound/btmUI/Lb").GetComponent<UILabel>().text = Localization.Get("k1786");
        transform.Find("root/Round floor/round4/btnUI/Lb").GetComponent<UILabel>().text =Localization.Get("k80001")+ " X0";

        main = mainPokemon.GetComponent<UITexture>();
        MainRound = MainPokemon.GetComponent<UITexture>();
        mainAttSprite = mainAttri.GetComponent<UISprite>();
        pairAttSprite = PairAttri.GetComponent<UISprite>();

        // go is the compose button. NewGo sits on the result popup and closes the panel.
        UIEventListener.Get(go).onClick = Composition_btn;
        UIEventListener.Get(NewGo).onClick = pnl.exitPanel;

         Stone3109 = gd.GetItemAmount(CompoStoneID, false);
         Stone3113 = gd.GetItemAmount(CompoStoneID2, false);
         Stone3112 = gd.GetItemAmount(LuckStoneID2, false);

         Probabilty = go.transform.Find("Lb").gameObject;
         ProbabiltyTips = Probabilty.transform.Find("Tips").gameObject;
         UIEventListener.Get(ProbabiltyTips).onClick = ClickProbabiltyTips;

   
    }
    /// <summary>
    /// 更换合成的属性图标
    /// </summary>
    public void ReplaceArrtibuteSprite()
    {
        centerAttri1.GetComponent<UISprite>().spriteName = mainAttri.GetComponent<UISprite>().spriteName;
        centerAttri2.GetComponent<UISprite>().spriteName = PairAttri.GetComponent<UISprite>().spriteName;

        MainRound.mainTexture = main.mainTexture;
        MainRound.MakePixelPerfect();

    }

    public void attriuAddUI()
    {   
      
    }

    public void ClickProbabiltyTips(GameObject go)
    {
        UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k1051008"));
    }
    
    public void Composition_btn(GameObject go)
    {   
        // Disabling the collider first blocks a second click while the checks or the coroutine
        // run. Each rejecting branch below turns it back on, and the success path does so only
        // after the coroutine ends.
        go.GetComponent<Collider>().enabled = false;
        Stone3109 = gd.GetItemAmount(CompoStoneID, false);
        Stone3113 = gd.GetItemAmount(CompoStoneID2, false);
        Stone3112 = gd.GetItemAmount(LuckStoneID2, false);

        // Locks the stone buttons. Rejecting branches unlock them through ReUpStone, either right
        // away or when the message box is closed.
        pnl.BanUpStone();

         if (mainPoke!= null && pairPoke != null)
        {
            // The checks run in order: both slots filled, different attributes (compared by sprite
            // name), both levels at 50 or more, enough gold, then at least 10 composition stones.
            // The first failing check shows its message.
            if (mainAttSprite.spriteName == pairAttSprite.spriteName)
            {
                // In this branch, the collider and stone buttons come back only if the message box
                // instance exists.
                if (UISingleton<UIConfirmationBox>.Instance != null)
                {
                    UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k151001"));
                    go.GetComponent<Collider>().enabled = true;
                    pnl.ReUpStone();
                }
                
            }else if(mainPoke.lv < 50 || pairPoke.lv < 50){

                UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k151004"), () =>
                {
                    pnl.ReUpStone();
                });
                go.GetComponent<Collider>().enabled = true;
                pnl.ReUpStone();
            }
            else if (gd.GetGold() < loopscript.GoldConsume)
            {
                UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k1051007"), () =>
                {
                    pnl.ReUpStone();
                });
                go.GetComponent<Collider>().enabled = true;
                pnl.ReUpStone(); 
            }
            else if (Stone3109 + Stone3113 <10 )
            {
                UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k1051005"), () =>
                {
                    pnl.ReUpStone();
                });
                go.GetComponent<Collider>().enabled=true;
                 
            }
            else
            {
                // Everything passed, so the effect, the roll and the spending happen in the
                // coroutine.
                StartCoroutine(HechengEffelt());
            }
           
        }
         else
        {

            UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k1051006"), () =>
            {
                pnl.ReUpStone();
            });
            go.GetComponent<Collider>().enabled = true;
            
        }

    }  
    
    IEnumerator HechengEffelt()
    {
         CompositionLose.SetActive(false);
         // Turns the percentage into a fraction for Random.value, which lies between 0 and 1. With
         // gaiLv 35, temp_gaiLv is 0.35, and a roll of 0.2 succeeds while 0.5 fails.
         float temp_gaiLv = gaiLv * 0.01f;
        float ran = Random.value;
        Debug.Log("ran=" + ran + " temp_gaiLv=" + temp_gaiLv);

        hechengEffect.SetActive(true);
        ParticleSystem hecheng = hechengEffect.GetComponent<ParticleSystem>();
        UnifiedChange.ResetShader(hecheng.transform);
        // Waits for the effect. If the particle system is still playing after 3.5 s, neither
        // branch runs: nothing is spent and the pair is kept, yet the save and UpdatePanel below
        // still run.
        yield return new WaitForSeconds(3.5f);
            if (hecheng.isPlaying == false)
            {   
                /***成功***/
                if(ran <= temp_gaiLv)
                {
                    UnifiedChange.ResetShader(NewElvesUI.transform);

                    NewElvesUI.SetActive(true);
                    ParticleSystem shengjiEffeltfather = NewElvesUI.transform.Find("shengji_poke/yuandi").GetComponent<ParticleSystem>();
                    shengjiEffeltfather.Play();
                    StartCoroutine(RayLightRotate());
                    

                    NewAttr1.GetComponent<UISprite>().spriteName = mainAttri.GetComponent<UISprite>().spriteName;
                    NewAttr2.GetComponent<UISprite>().spriteName = PairAttri.GetComponent<UISprite>().spriteName;
                    
                    gd.ChangeGold(-loopscript.GoldConsume);

                    // Spends 10 composition stones, taking CompoStoneID2 first. With Stone3113 =
                    // 4, that is 4 of CompoStoneID2 and 6 of CompoStoneID. With 10 or more, only
                    // CompoStoneID2 is used.
                    if (Stone3113 < 10)
                    {
                        gd.UpdateItemAmount(CompoStoneID2, -Stone3113);
                        gd.UpdateItemAmount(CompoStoneID, -(10 - Stone3113));
                    }
                    else
                    {
                        gd.UpdateItemAmount(CompoStoneID2, -10);
                    }


                    // Luck stones split the same way. With LuckStoneAddNum 5 and Stone3112 2, that
                    // is 2 of LuckStoneID2 and 3 of LuckStoneID.
                    if (Stone3112 < Panel_pokemonCompositing.LuckStoneAddNum)
                    {
                        gd.UpdateItemAmount(LuckStoneID2, -Stone3112);
                        gd.UpdateItemAmount(LuckStoneID, -(Panel_pokemonCompositing.LuckStoneAddNum - Stone3112));
                    }
                    else
                    {
                        gd.UpdateItemAmount(LuckStoneID2, -Panel_pokemonCompositing.LuckStoneAddNum);
                    }
                    
                    // On success, main takes the pair's base battleAttribute as its second
                    // attribute. The pair is then removed from the bag and deselected.
                    mainPoke.battleAttribute2 = pairPoke.GetDatabase().battleAttribute;
                    Panel_pokemonCompositing.LuckStoneAddNum = 0;
                    gd.DeletePokemonsInBp(pairPoke);
                    pairPoke = null;
          /***失败***/
                }else
                {

                    // A failure costs the same gold and stones and also deletes the pair, but main
                    // is left unchanged.
                    CompositionLose.SetActive(true);  

                    gd.ChangeGold(-loopscript.GoldConsume);

                    if (Stone3113 < 10)
                    {
                        gd.UpdateItemAmount(CompoStoneID2, -Stone3113);
                        gd.UpdateItemAmount(CompoStoneID, -(10 - Stone3113));
                    }
                    else
                    {
                        gd.UpdateItemAmount(CompoStoneID2, -10);
                    } 
                    
                    if (Stone3112 < Panel_pokemonCompositing.LuckStoneAddNum)
                    {
                        gd.UpdateItemAmount(LuckStoneID2, -Stone3112);
                        gd.UpdateItemAmount(LuckStoneID, -(Panel_pokemonCompositing.LuckStoneAddNum - Stone3112));
                    }
                    else
                    {
                        gd.UpdateItemAmount(LuckStoneID2, -Panel_pokemonCompositing.LuckStoneAddNum);
                    }
                    Panel_pokemonCompositing.LuckStoneAddNum = 0;
                    gd.DeletePokemonsInBp(pairPoke);
                    pairPoke = null;

                }
            }
            // Runs after either outcome: saves, re-enables the button and clears the pair slot.
            FadeInOutAndUpdateSceneObjs();
            go.GetComponent<Collider>().enabled = true;
            UpdatePanel();


        
    }

    /// <summary>
    /// 显示提示并保存游戏数据
    /// </summary>
    private void FadeInOutAndUpdateSceneObjs()
    {
        // Input stays blocked until the save callback hides the tip and restores control.
        GameUIControl.Instance.NotAllowControl();

        System.Action callback = delegate
        {
            GameUIControl.Instance.ShowTips(false);
            GameUIControl.Instance.AllowControl();
        };

        GameUIControl.Instance.ShowTips(true, Localization.Get("k5016"));
        DataManager.I.TrySaveGameData(callback);
    }

    IEnumerator RayLightRotate()
    {   
        // Never ends by itself. It turns 3 degrees every 0.1 s, about 30 degrees per second, until
        // this component's object is disabled or destroyed.
        while (true)
        {
            yield return new WaitForSeconds(0.1f);
            rayLight.transform.Rotate(Vector3.forward * 3);
        }
    }
    
    public void EnableProbabilty()
    {
        // The probability is shown only when a pair is chosen, because CalcProbabilty reads
        // pairPoke.lv.
        if (pairPoke  != null)
        {
            Probabilty.SetActive(true);
            UILabel lb = Probabilty.GetComponent<UILabel>();

                
            float pro = CalcProbabilty(0);
            
            lb.text = string.Format(Localization.Get("k10719"), pro);
        }

    }
   public void ShowProbabilty(int LuckStoneAddNum)
   {
       // There is no null check here, so pairPoke must already be set.
       float pro = CalcProbabilty(LuckStoneAddNum);

       UILabel lb = Probabilty.GetComponent<UILabel>();
       lb.text = string.Format(Localization.Get("k10719"), pro);
   }
   
   private float CalcProbabilty(int LuckStoneAddNum)
   {
       
       int ngl = 0;
       int pl = 0;
       int pfl = 0;
       float lf = 0f;

       // Only the first config row is used.
       ngl = pokemonCompositionDatamgr.Instance.GetProbability()[0];
       pl = (int)pairPoke.lv;
       pfl = pokemonCompositionDatamgr.Instance.GetLvfactor()[0];
       lf = loopscript.LvWeightedFactor;
     
       // Base chance plus the level difference times its weight. For example, with ngl 20, pair
       // level 60, pfl 50 and lf 1.5: 20 + 10 × 1.5 = 35. Two luck stones at upganil 5 then bring
       // it to 45.
       gaiLv = ngl + (pl - pfl) * lf;

       int upganil = loopscript.UpComGaiLv;
       gaiLv = gaiLv + LuckStoneAddNum * upganil;
       // The result is clamped to 0–100, so enough luck stones cap it at 100 and a low-level pair
       // can bottom out at 0.
       if (gaiLv > 100f)
       {
           gaiLv = 100f;
       }else if(gaiLv < 0f)
       {
           gaiLv = 0f;
       }
       return gaiLv;
   }

    public void UpdatePanel()
    {
        // Resets after a composition: empties the pair slot and its labels, sets the luck stone
        // selector to 0 and refreshes the gold and stone displays.
        UILabel  jialeb = transform.Find("root/Round floor/round5/btnUI/Lb").GetComponent<UILabel>();
        GameObject add2 = transform.Find("root/Round floor/round2/AddElves").gameObject;
        Collider jia5 = transform.Find("root/Round floor/round5/jia").GetComponent<Collider>();
        Collider jian = transform.Find("root/Round floor/round5/jian").GetComponent<Collider>();
        jia5.enabled = true;
        jian.enabled = true;
        pairPokemon.SetActive(false);
        pairAttSprite.spriteName = null;
        centerAttri2.GetComponent<UISprite>().spriteName = null;
        add2.SetActive(true);
        jialeb.text = "[b]" + Localization.Get("k70106") + " X0[/b]";
        Panel_pokemonCompositing.LuckStoneAddNum = 0;
        
        pairLvLb.GetComponent<UILabel>().text = string.Empty;
        pairName.GetComponent<UILabel>().text =Localization.Get("k1785");
        transform.GetComponent<Panel_pokemonCompositing>().GetMyGold();
        transform.GetComponent<Panel_pokemonCompositing>().GetComStone();
        transform.GetComponent<Panel_pokemonCompositing>().GetUpComStone();
    }

    /// <summary>
    /// Same luck stone and display reset as UpdatePanel, but the pair slot is left alone.
    /// </summary>
    public void UpdatePanel2()
    {
        UILabel jialeb = transform.Find("root/Round floor/round5/btnUI/Lb").GetComponent<UILabel>();
        Collider jia5 = transform.Find("root/Round floor/round5/jia").GetComponent<Collider>();
        Collider jian = transform.Find("root/Round floor/round5/jian").GetComponent<Collider>();
        jia5.enabled = true;
        jian.enabled = true;
        jialeb.text = "[b]" + Localization.Get("k70106") + " X0[/b]";
        Panel_pokemonCompositing.LuckStoneAddNum = 0;
        transform.GetComponent<Panel_pokemonCompositing>().GetMyGold();
        transform.GetComponent<Panel_pokemonCompositing>().GetComStone();
        transform.GetComponent<Panel_pokemonCompositing>().GetUpComStone();
    }

   /// <summary>
   /// Shows the level labels for each filled slot and hides them for empty ones.
   /// </summary>
   public  void GetUIPokemonLv()
    {    
        if (mainPoke != null)
        {
            mainLvLb.SetActive(true);
            MainRoundLvLb.SetActive(true);
            mainLvLb.GetComponent<UILabel>().text=Localization.Get("k1776") +mainPoke.lv;
            MainRoundLvLb.GetComponent<UILabel>().text = Localization.Get("k1776") + mainPoke.lv;
        }
        else
        {
            mainLvLb.SetActive(false);
            MainRoundLvLb.SetActive(false);
        }
        if (pairPoke != null)
        {
            pairLvLb.SetActive(true);
            pairLvLb.GetComponent<UILabel>().text = Localization.Get("k1776") + pairPoke.lv;
        }
        else
        {
            pairLvLb.SetActive(false);
        }
    }
}
