using UnityEngine;

// Base of the camera image effects: the effect's shader and the material built from it.
public class CustomEffectBase : MonoBehaviour
{
    public Shader shader;

    Material mat;

    public Material material
    {
        get
        {
            if (mat == null && shader != null)
            {
                mat = new Material(shader);
                mat.hideFlags = HideFlags.DontSave;
            }
            return mat;
        }
    }

    public bool isSupported
    {
        get { return shader != null && shader.isSupported; }
    }
}
