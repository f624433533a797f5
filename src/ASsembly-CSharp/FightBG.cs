using UnityEngine;

// A battle background (bundle "FightBG_<FightSceneType>"), with the texture of its ground.
public class FightBG : MonoBehaviour
{
    public Texture batholithTex;
}
