using UnityEngine;

// One arrow of the cross key on Panel_Control: lit while pressed.
public class CrossKey : MonoBehaviour
{
    [SerializeField]
    GameObject passSprite;

    public bool isPass { get; private set; }

    public void Pass(bool pressed)
    {
        isPass = pressed;
        passSprite.SetActive(pressed);
    }
}
