/*
 * Runs the egg-hatching screen. Show sets up the hatch button. On click it spends one of item 3146
 * and one of the chosen egg item, then starts the Fuhua coroutine. Fuhua switches to the second
 * panel and plays the particle effect. At 80% of the effect's duration it shows and awards the
 * Pokémon mapped from the egg id, and only after the effect stops does it set up the continue
 * button. Every texture is loaded under groupId, so OnDestroy can unload them all at once. The
 * static Instance is set in Awake and cleared in OnDestroy, and the click handlers use audioMgr,
 * which Start caches.
 */
using System.Collections;
using UnityEngine;

public class Panel_PokemonIncubator : MonoBehaviour
{
    [SerializeField]
    GameObject panel1;
    [SerializeField]
    GameObject panel2;
    [SerializeField]
    UITexture tex_egg;
    [SerializeField]
    UITexture tex_pokemon;
    [SerializeField]
    GameObject fuhuaBtn;
    [SerializeField]
    GameObject closeBtn;
    [SerializeField]
    UILabel lab_fuhuaEnd;
    [SerializeField]
    GameObject lab_clickContinue;
    [SerializeField]
    GameObject continueBtn;
    [SerializeField]
    ParticleSystem evolution;

    AudioManager audioMgr;
    public static Panel_PokemonIncubator Instance { get; private set; }
    /// <summary>
    /// Tag passed with every texture load in this panel so that OnDestroy can release them all in
    /// one UnLoad call.
    /// </summary>
    public const int groupId = 8787;

    void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        audioMgr = ResourceMgr<AudioClip, AudioManager>.Instance;
        panel1.SetActive(true);
        panel2.SetActive(false);
        // Closing hides the money panel and removes this panel from the UI stack.
        UIEventListener.Get(closeBtn).onClick = (go) =>
        {
            audioMgr.ClickPlay(SoundType.Click);
            UISingleton<Panel_Money>.Instance.Show(false);
            GameUIControl.Instance.DeletePanel(gameObject);
        };
    }

    void OnDestroy()
    {
        Instance = null;
        // The texture manager is checked for null so that teardown does not call UnLoad on a
        // missing manager.
        if (ResourceMgr<UnityEngine.Texture, TextureMgr>.Instance != null)
            ResourceMgr<UnityEngine.Texture, TextureMgr>.Instance.UnLoad(groupId);
    }

    /// <summary>
    /// Show does not change which panel is visible; it only sets the hatch button's handler for
    /// this egg id. Because onClick is assigned rather than added to, a later Show call replaces
    /// the earlier handler.
    /// </summary>
    public void Show(int id)
    {
        UIEventListener.Get(fuhuaBtn).onClick = (go) =>
        {
            audioMgr.ClickPlay(SoundType.Click);
            // Both items are deducted before the coroutine starts, so the cost is paid even if the
            // panel is closed mid-animation. Without item 3146 a localized notice appears, and its
            // two callbacks only play the click sound.
            if (DataManager.I.currData.GetItemAmount(3146) > 0)
            {
                DataManager.I.currData.UpdateItemAmount(3146, -1);
                DataManager.I.currData.UpdateItemAmount(id, -1);
                UISingleton<Panel_Money>.Instance.Show(false);
                StartCoroutine(Fuhua(id));
            }
            else
            {
                UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k1800"), () =>
                {
                    audioMgr.ClickPlay(SoundType.Click);
                }, () =>
                {
                    audioMgr.ClickPlay(SoundType.Click);
                });
            }
        };
    }

    IEnumerator Fuhua(int id)
    {
        panel1.SetActive(false);
        panel2.SetActive(true);

        var item = MonoSingleton<ItemMgr>.Instance.GetItem(id);
        var icon = item.database.icon;
        ResourceMgr<UnityEngine.Texture, TextureMgr>.Instance.LoadUncompressed(icon, groupId, (tex) =>
        {
            tex_egg.mainTexture = tex;
            // The egg is drawn at 0.7 scale, the same as the Pokémon image that replaces it.
            tex_egg.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
        });

        // The effect's shaders are reset before each play.
        UnifiedChange.ResetShader(evolution.transform);
        evolution.Play();
        var isPlaySound = false;
        var soundTime = 0f;
        // Polls once per frame until the particle system stops, adding up frame time. For example,
        // with a 2-second duration the reveal happens on the first frame where the total reaches
        // 1.6s, and isPlaySound keeps it from running more than once.
        while (evolution.isPlaying)
        {
            soundTime += Time.deltaTime;
            if (soundTime >= evolution.duration * 0.8 && !isPlaySound)
            {
                tex_egg.gameObject.SetActive(false);
                tex_pokemon.gameObject.SetActive(true);
                // Maps the egg item id to a Pokémon database id. For example, 3154 gives 10070 and
                // 3165 gives 10178.
                var pid = 0;
                switch (id)
                {
                    case 3154:
                        pid = 10070;
                        break;
                    case 3155:
                        pid = 10071;
                        break;
                    case 3156:
                        pid = 10072;
                        break;
                    case 3157:
                        pid = 10073;
                        break;
                    case 3158:
                        pid = 10089;
                        break;
                    case 3159:
                        pid = 10108;
                        break;
                    case 3160:
                        pid = 10127;
                        break;
                    case 3165:
                        pid = 10178;
                        break;
                    default:
                        break;
                }

                var pokemonData = PokemonMgr.Instance.GetPokemonDataInDB(pid);
                // The image loads asynchronously and the callback fills in the texture.
                // MakePixelPerfect runs before the 0.7 scale is applied so that the scale is not
                // overwritten.
                ResourceMgr<UnityEngine.Texture, TextureMgr>.Instance.LoadUncompressed(pokemonData.image, groupId, (tex) =>
                {
                    tex_pokemon.mainTexture = tex;
                    tex_pokemon.MakePixelPerfect();
                    tex_pokemon.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
                });

                // A new Pokémon instance is generated from the database entry and added to the
                // player's collection.
                PokemonData pd = pokemonData.RandomPokemon(1);
                DataManager.I.currData.CapturePokemon(pd);

                lab_fuhuaEnd.gameObject.SetActive(true);
                lab_fuhuaEnd.text = string.Format(Localization.Get("k1813"), pokemonData.GetName());
                lab_clickContinue.SetActive(true);
                isPlaySound = true;
                ResourceMgr<AudioClip, AudioManager>.Instance.PlaySound(SoundType.EvolveEnd);
            }
            yield return null;
        }
        // The continue button is only wired after the effect has finished, so tapping it earlier
        // has no handler from this code.
        UIEventListener.Get(continueBtn).onClick = (go) =>
        {
            audioMgr.ClickPlay(SoundType.Click);
            GameUIControl.Instance.DeletePanel(gameObject);
        };
    }
}
