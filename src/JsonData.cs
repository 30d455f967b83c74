/*
 * Plain field-only classes describing a message sent and the reply received, which adds an error
 * code, error text and check result.
 */
using UnityEngine;
using UnityEngine.Networking;

public class SendJsonObject
{
    public string uid;
    public string account;
    public string rolename;
    public string msg;
}

public class RecvJsonObject
{
    public string uid;
    public string account;
    public string rolename;
    public string msg;
    public int errcode;
    public string errmsg;
    public int checkret;
}
