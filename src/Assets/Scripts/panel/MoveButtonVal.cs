/*
 * Attaches one MBtnVal value to its GameObject.
 */
using UnityEngine;

public class MoveButtonVal : MonoBehaviour
{
    public MBtnVal btnVal;
}
