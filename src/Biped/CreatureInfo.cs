/*
 * Describes one player: user ID, ready flag, name, suit, creature index and load state. It is
 * built from network CreatureData or from an ID, name and suit. isLocal is set in each constructor
 * by comparing the user ID with the lobby's local ID. Assign later overwrites the data fields but
 * leaves isLocal and p2pConnectIdx as they were.
 */
using System;
using UnityEngine;

namespace Biped
{
public class CreatureInfo
{
    // userID
    public UInt64 userID = 0;

    /// <summary>
    /// -1 means no suit has been set yet.
    /// </summary>
    public int suitID = -1;

    // if the player is ready or not
    public bool ready = false;

    // playerName, most likely steamname
    public string playerName = "";

    /// <summary>
    /// Stays -1 unless set outside these constructors.
    /// </summary>
    public int p2pConnectIdx = -1;

    // is it the local player
    public bool isLocal = false;

    public uint creatureIdx;

    public bool loadFinish;

    public CreatureInfo(CreatureData data)
    {
        userID = data.userID;
        ready = data.ready;
        playerName = data.playerName;
        suitID = data.suit;
        creatureIdx = data.creatureIdx;
        loadFinish = data.loadFinish;
        isLocal = (userID == LobbySystem.Instance.LocalUID());
    }

    /// <summary>
    /// This constructor leaves creatureIdx at 0 and loadFinish at false.
    /// </summary>
    public CreatureInfo(ulong UID, string name, int _suitID)
    {
        userID = UID;
        ready = false;
        playerName = name;
        suitID = _suitID;
        isLocal = (userID == LobbySystem.Instance.LocalUID());
    }

    public void Assign(ref CreatureData data)
    {
        userID = data.userID;
        ready = data.ready;
        playerName = data.playerName;
        creatureIdx = data.creatureIdx;
        suitID = data.suit;
        loadFinish = data.loadFinish;
    }

    /// <summary>
    /// Builds the prefix by repeating indent indentCount times. For example, indentCount 2 with the
    /// default four-space indent puts 8 spaces before the type name and 12 before each field line.
    /// </summary>
    public string ToStringLineByLine(string indent = "    ", int indentCount = 0)
    {
        string prefix = "";
        for (int i = 0; i < indentCount; ++i)
        {
            prefix += indent;
        }
        string output = prefix + GetType().Name + ":" +
            $"\n{prefix}{indent}userID: {userID}" +
            $"\n{prefix}{indent}ready: {ready}" +
            $"\n{prefix}{indent}suitID: {suitID}" +
            $"\n{prefix}{indent}playerName: {playerName}" +
            $"\n{prefix}{indent}p2pConnectIdx: {p2pConnectIdx}" +
            $"\n{prefix}{indent}isLocal: {isLocal}" +
            $"\n{prefix}{indent}creatureIdx: {creatureIdx}" +
            $"\n{prefix}{indent}loadFinish: {loadFinish}";
        return output;
    }
}
}
