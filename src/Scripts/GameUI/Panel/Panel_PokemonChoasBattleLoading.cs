/*
 * Opening panel of the chaos battle: loads both teams' images under texture group 667 and shows
 * them in the self and enemy slots. The wait of duration seconds starts only in the enemy load's
 * callback; it then runs end and deletes the panel, and OnDestroy unloads the group.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 宝可梦混战的开场: 双方队伍的精灵图片
/// </summary>
public class Panel_PokemonChoasBattleLoading : MonoBehaviour
{
    public List<UITexture> selfTextures = new List<UITexture>();
    public List<UITexture> enemyTextures = new List<UITexture>();
    public float duration = 2f;
    const int TexGroupId = 667;

    public void SetSelfAndEnemyBattleTeam(List<string> selfImages, List<string> enemyImages, Action end)
    {
        TextureMgr tm = ResourceMgr<Texture, TextureMgr>.Instance;
        tm.LoadUncompressed(selfImages, TexGroupId, texs => ShowTextures(selfTextures, texs));
        tm.LoadUncompressed(enemyImages, TexGroupId, texs =>
        {
            ShowTextures(enemyTextures, texs);
            StartCoroutine(WaitEnd(end));
        });
    }

    void ShowTextures(List<UITexture> nodes, List<Texture> texs)
    {
        for (int i = 0; i < nodes.Count; i++)
        {
            // Slots past the loaded count are hidden; e.g. 3 textures in 6 slots show slots 0-2
            // and hide 3-5.
            nodes[i].gameObject.SetActive(i < texs.Count);
            if (i < texs.Count) nodes[i].mainTexture = texs[i];
        }
    }

    IEnumerator WaitEnd(Action end)
    {
        yield return new WaitForSeconds(duration);
        if (end != null) end();
        GameUIControl.Instance.DeletePanel(gameObject);
    }

    void OnDestroy()
    {
        if (ResourceMgr<Texture, TextureMgr>.Instance != null)
            ResourceMgr<Texture, TextureMgr>.Instance.UnLoad(TexGroupId);
    }
}
