using UnityEngine;

// The hero on the tile map (loaded from the "Role_<PlayerType>" bundle): a RoleBase steered by Panel_Control.
public class PlayerControl : RoleBase
{
    public static PlayerControl Instance { get; private set; }

    /// <summary>Input is locked (cut-scene, dialog, animation).</summary>
    public bool bAutomation;
    public bool bSwim;
    public bool bTransfer;
    public bool bPushing;
    public bool bFishing;

    /// <summary>The NPC that follows the hero.</summary>
    public NPCBase henchman { get; private set; }

    new void Awake()
    {
        base.Awake();
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    new void OnDestroy()
    {
        base.OnDestroy();
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void SetHenchman(NPCBase npc)
    {
        henchman = npc;
    }
}
