// Stand-in for 2D Toolkit's camera (tk2dCamera): the scene's 2D camera, found through Instance; it draws nothing.
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class tk2dCamera : MonoBehaviour
{
    static tk2dCamera inst;

    public static tk2dCamera Instance
    {
        get
        {
            if (inst == null) inst = FindObjectOfType<tk2dCamera>();
            return inst;
        }
    }
}
