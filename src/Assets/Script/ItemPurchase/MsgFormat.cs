/*
 * Defines the protobuf messages exchanged with the server. MsgFormart carries a uuid, a type, a
 * command, an area and a list of string fields. The dispatchers route on area and treat command as
 * the result code.
 */
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;
[ProtoContract]
public class HeartBeatFormat{
    [ProtoMember(1)]
    int type;
}

/// <summary>
/// The ProtoMember numbers fix the wire fields, so they must stay the same as the server's.
/// </summary>
[ProtoContract]
public class MsgFormart{
    public enum MainType { User = 1 }
    [ProtoMember(1)]
    string uuid;

    [ProtoMember(2)]
    int type;

    [ProtoMember(3)]
    int command;

    [ProtoMember(4)]
    int area;

    [ProtoMember(5)]
    List<string> message;

    public MsgFormart(){

    }
    public MsgFormart(string uuid,int type,int command,int area,List<string> message){
        this.uuid = uuid;
        this.type = type;
        this.command = command;
        this.area = area;
        this.message = message;
    }

    public string GetUUID(){
        return uuid;
    }
    public void SetUUID(string uuid){
        this.uuid = uuid;
    }
    /// <summary>
    /// This parameterless GetType returns the int type field and hides object.GetType, so callers
    /// get an int, not a System.Type.
    /// </summary>
    public int GetType(){
        return type;
    }
    public void SetType(int type){
        this.type = type;
    }
    public int GetArea(){
        return area;
    }
    public void SetArea(int area){
        this.area = area;
    }
    public int GetCommand(){
        return command;
    }
    public void SetCommand(int command){
        this.command = command;
    }

    /// <summary>
    /// This returns the stored list itself, which may be null when the server sent no fields.
    /// </summary>
    public List<string> GetMessage(){
        return message;
    }

    public void SetMessage(List<string> message){
        this.message = message;
    }
}
