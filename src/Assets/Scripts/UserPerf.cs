/*
 * Declares a class with no state or behaviour beyond an empty constructor.
 */
using UnityEngine;

public class UserPerf
{

    public UserPerf()
    {

    }
}
