/*
 * Serializable record of two strings, account and psw, each initialized empty so neither starts
 * null.
 */
using UnityEngine;
using System;

[Serializable]
public class UserAccount
{
    public string account = string.Empty;
    public string psw = string.Empty;
    public UserAccount()
    {

    }

}
