/*
 * Keeps the battle field's Pokemon sprites for both sides and plays the catch animation. Instance
 * points at the live scene from Awake until that same scene's OnDestroy. SetSceneSize should come
 * before AddElvesControl, since the slot count decides where a new sprite is placed. Each side's
 * list is kept in place order so GetElvesControl can look a sprite up by its place. CatchElves
 * shows the ball over a sprite for one second, then removes the sprite or flickers it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// The battle scene (bundle "FightScenes"): its background and the Pokemon sprites of both sides.
public class FightScenes : MonoBehaviour
{
    public static FightScenes Instance { get; private set; }

    public UITexture batholith;
    public FightElvesControl elvesPre;
    public Transform ourRoot;
    public Transform enemyRoot;
    public float slotSpace = 1f;
    public GameObject ball;

    public List<FightElvesControl> ourFightElves = new List<FightElvesControl>();
    public List<FightElvesControl> enemyFightElves = new List<FightElvesControl>();

    int leftSize = 1;
    int rightSize = 1;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void SetBatholithTexture(Texture tex)
    {
        batholith.mainTexture = tex;
    }

    /// <summary> How many places each side has on the field (1 or 2). </summary>
    public void SetSceneSize(int leftSize, int rightSize)
    {
        this.leftSize = leftSize;
        this.rightSize = rightSize;
    }

    public FightElvesControl AddElvesControl(Texture tex, UIPkmNotInBag data, int sceneIndex, bool left, Action onShown)
    {
        Transform root = left ? ourRoot : enemyRoot;
        int size = left ? leftSize : rightSize;
        FightElvesControl ctrl = Instantiate(elvesPre);
        ctrl.transform.parent = root;
        // Slots are centred on the side's root: with size 2 and slotSpace 1, index 0 sits at x
        // -0.5 and index 1 at x 0.5; with size 1, index 0 sits at 0.
        ctrl.transform.localPosition = new Vector3(slotSpace * (sceneIndex - (size - 1) * 0.5f), 0, 0);
        List<FightElvesControl> list = left ? ourFightElves : enemyFightElves;
        // An index past the list's end is clamped to an append; an inactive entry already at that
        // index is overwritten rather than pushed along.
        int at = Mathf.Min(sceneIndex, list.Count);
        if (at < list.Count && !list[at].gameObject.activeSelf) list[at] = ctrl; // a place left by a Pokemon gone off the field (LAN battles keep no cache)
        else list.Insert(at, ctrl);
        ctrl.Use(tex, data, left, onShown);
        return ctrl;
    }

    public FightElvesControl GetElvesControl(int sceneIndex, bool left)
    {
        List<FightElvesControl> list = left ? ourFightElves : enemyFightElves;
        // Out-of-range indexes, negative ones included, give null instead of throwing.
        return sceneIndex >= 0 && sceneIndex < list.Count ? list[sceneIndex] : null; // LBattlePkm asks with a bag index and checks for null
    }

    public void CatchElves(FightElvesControl ctrl, bool success, Action fl)
    {
        StartCoroutine(PlayCatch(ctrl, success, fl));
    }

    IEnumerator PlayCatch(FightElvesControl ctrl, bool success, Action fl)
    {
        ball.transform.position = ctrl.GetElvesPos();
        ball.SetActive(true);
        yield return new WaitForSeconds(1f);
        ball.SetActive(false);
        if (success)
        {
            ctrl.Nonuse(fl);
        }
        else
        {
            ctrl.Flicker(2, 0.3f, fl);
        }
    }

    public List<string> GetFightElvesCtrlNames(bool left)
    {
        List<string> names = new List<string>();
        foreach (FightElvesControl ctrl in left ? ourFightElves : enemyFightElves)
        {
            names.Add(ctrl.uipkmData.pkmIcon);
        }
        return names;
    }
}
