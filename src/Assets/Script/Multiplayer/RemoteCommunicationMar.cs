/*
 * A Unity component that offers calls for connecting to a server and for flag, sign-in, sign-up,
 * activation, activation-code and chat requests. Each request method takes an Action<uint>
 * callback alongside its user, password, device or message arguments.
 */
using System;
using UnityEngine;

public class RemoteCommunicationMar : MonoBehaviour {

    void Awake() {
    }

    void Start() {
    }

    void OnDestroy() {
    }

    private void OnApplicationQuit() {
    }

    public void ConnectToServer() {
    }

    public void SendRequestFlag(Action<uint> fl) {
    }

    public void SendToSignIn(string user, string pwd, string devId, Action<uint> fl) {
    }

    public void SendRequestSignUp(string user, string pwd, string devId, Action<uint> fl) {
    }

    public void SendRequestActivate(string user, string actCode, Action<uint> fl) {
    }

    public void SendRequestSendACT(string user, Action<uint> fl) {
    }

    public void SendChatMsg(string msg, Action<uint> fl) {
    }
}
