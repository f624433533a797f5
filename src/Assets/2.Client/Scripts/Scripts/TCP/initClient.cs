using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The client's settings for the account/cloud server: where the server is, what the client tells it about itself,
/// and what the server hands over when a connection opens (TCPHandler): session uuid, the key of the encrypted
/// user files and cloud zips, the cloud zip names and URLs, the device-change limit.
/// </summary>
public class initClient
{
    private static initClient instance;

    public static initClient GetInstance()
    {
        if (instance == null)
        {
            instance = new initClient();
        }
        return instance;
    }

    /// <summary>The account server's "host:port": the setting (environment variable) ACCOUNT_SERVER; none set, no server.</summary>
    private static string[] Address
    {
        get { return (Environment.GetEnvironmentVariable("ACCOUNT_SERVER") ?? string.Empty).Split(':'); }
    }

    public static string Host { get { return Address[0]; } }
    public static int Port { get { return int.Parse(Address[Address.Length - 1]); } }

    private string uuid;
    private string zipEncryptCode;
    private string zipfileSubname;
    private string uploadURL;
    private string downloadURL;
    private int deviceLimit;

    /// <summary>The server's session reply: [uuid, zip code, zip name prefix, upload URL, download URL, device-change limit].</summary>
    public void SetServerConfig(List<string> msg)
    {
        uuid = msg[0];
        zipEncryptCode = msg[1];
        zipfileSubname = msg[2];
        uploadURL = msg[3];
        downloadURL = msg[4];
        deviceLimit = int.Parse(msg[5]);
    }

    public string GetUUID()
    {
        return uuid;
    }

    public string GetClientLanguage()
    {
        return Localization.language;
    }

    public string GetGameID()
    {
        return Application.identifier;
    }

    public RuntimePlatform GetClientPlatform()
    {
        return Application.platform;
    }

    /// <summary>Null until the server has opened a session.</summary>
    public string GetZipEncryptCode()
    {
        return zipEncryptCode;
    }

    public string GetZipfileSubname()
    {
        return zipfileSubname;
    }

    public string GetUploadURL()
    {
        return uploadURL;
    }

    public string GetDownloadURL()
    {
        return downloadURL;
    }

    public int GetDeviceLimit()
    {
        return deviceLimit;
    }
}
