/*
 * Runs unattended test loops for three roles: local play, network host and network client. Each
 * role is a coroutine that polls the game state every few seconds and sends the event that moves
 * the game to its next state: create a room, pick a level and start, then leave after a fixed
 * wait. timeCount limits how many games the local and host loops play, and levelId either fixes
 * the level or, at -1, asks for a random one. The client learns which room to join from the lobby
 * search result event registered in Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Profiling;
using UnityEngine.SceneManagement;

namespace Biped
{
public class MMAutoCheck : MonoSingleton<MMAutoCheck>
{
    
	// Use this for initialization
	void Start ()
    {
        // OnSearchRet is the only place a found room ID is written, and AutoClient reads it after
        // each search.
        SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ELobbySearch, OnSearchRet,true);
    }

    /// <summary>
    /// Games left to play; at zero the local and host loops stop acting but keep polling.
    /// </summary>
    public int timeCount = 100;

    /// <summary>
    /// -1 picks a random level each round; any other value is cast to uint and used as the fixed
    /// level.
    /// </summary>
    public int levelId = -1;

    /// <summary>
    /// Zero means no room found yet.
    /// </summary>
    public ulong roomID = 0;
    public void StartLocal()
    {
        StartCoroutine(AutoGame());
    }

    public void StartNetSvr()
    {
        StartCoroutine(AutoSvr());
    }

    public void StartNetClient()
    {
        StartCoroutine(AutoClient());
    }

    void OnSearchRet(object ev)
    {
        LobbyRoomSearchResult searchResult = ev as LobbyRoomSearchResult;
        roomID = searchResult.roomID;
    }

    /// <summary>
    /// When this list has entries, the random choice draws from it instead of from the level table.
    /// </summary>
    public List<uint> testLevelList = new List<uint>();

    public uint[] mmTestLevel_1 = new uint[]{ 0,1,2,3,4,5,7};
    public uint[] mmTestLevel_2 = new uint[] { 9, 10, 11, 12, 13, 14,15,16 };
    public uint[] mmTestLevel_3 = new uint[] { 17, 18, 19,20,21,22,23,24,25,26,27,28,29,30 };

    /// <summary>
    /// Writes its choice to GameRoomInfo.curLevelSelected and leaves that value unchanged if the
    /// list is empty and no level reader exists.
    /// </summary>
    void RandomNextLevelID()
    {
        if(testLevelList.Count > 0)
        {
            // With int bounds Random.Range excludes the upper bound, so with 3 entries the index
            // is 0, 1 or 2.
            int cour_index = Random.Range(0, testLevelList.Count);
            SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected = testLevelList[cour_index];
        }
        else
        {
            LevelDataTableReader levelReader = ExcelDataManager.GetInstance().GetLevelDataTableReader();
            if (levelReader != null)
            {
                int cour_index = Random.Range(0, levelReader.GetSheetDataLength() - 1);

                LevelDataTableItem data = levelReader.GetLevelSheetData_byIndex(cour_index);
                SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected =(uint)data.levelId;
            }
        }
    }

    /// <summary>
    /// Host loop. From Init it creates a network room. In RoomSvr it picks a level, tags the room
    /// and starts once a second player is connected. In GameSvr it leaves after 50 s and counts one
    /// game.
    /// </summary>
    public System.Collections.IEnumerator AutoSvr()
    {
        while (true)
        {
            if (timeCount > 0)
            {
                if (GameState.CurState() == EGameState.Init)
                {
                    SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ECreateNetGameOp, null);

                    yield return new WaitForSeconds(2);
                }
                else if (GameState.CurState() == EGameState.RoomSvr)
                {
                    yield return new WaitForSeconds(5);

                    uint lastLevelID = SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected;

                    if (levelId == -1)
                    {
                        RandomNextLevelID();
                    }
                    else
                    {
                        SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected = (uint)levelId;
                    }

                    if(lastLevelID != levelId)
                    {
                        SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.EChangeLevelOp, null);
                    }


                    // Sets room key SEQ to the same string AutoClient passes to SearchRoom.
                    SimpleSingleton<LobbySystem>.Instance.UpdateRoomData("SEQ", "2437Test");

                    yield return new WaitForSeconds(5);

                    // Starts only when a second creature entry exists and its p2pConnectIdx is
                    // positive. Otherwise the next pass goes back through level selection and
                    // tagging.
                    if (SimpleSingleton<GameRoomInfo>.Instance.creatureInfos.Count >= 2
                        && SimpleSingleton<GameRoomInfo>.Instance.creatureInfos[1].p2pConnectIdx > 0)
                    {
                        yield return new WaitForSeconds(10);
                        SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.EStartGameOp, null);
                    }

                    
                }
                else if (GameState.CurState() == EGameState.GameSvr)
                {
                    yield return new WaitForSeconds(50);
                    SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELeaveGameOp, ELeaveReason.LevelAbort);
                    timeCount--;
                }
            }


            // This pause is taken even after timeCount reaches zero, so the coroutine never ends
            // by itself.
            yield return new WaitForSeconds(5);
        }
    }

    /// <summary>
    /// Client loop. From Init it searches for the tagged room, waits for the result event to set
    /// roomID and joins if one was found. It never decrements timeCount.
    /// </summary>
    public System.Collections.IEnumerator AutoClient()
    {
        while (true)
        {
            if (timeCount> 0 && GameState.CurState() == EGameState.Init)
            {
                yield return new WaitForSeconds(2);

                // Cleared before each search so that a room ID from an earlier search is not
                // joined when no result arrives within the 2 s wait.
                roomID = 0;
                SimpleSingleton<LobbySystem>.Instance.SearchRoom("2437Test");
                yield return new WaitForSeconds(2);

                if(roomID > 0)
                {
                    SimpleSingleton<LobbySystem>.Instance.JoinRoom(roomID);
                }


            }


            yield return new WaitForSeconds(5);
        }
    }

    /// <summary>
    /// Local loop. It creates a local room, then starts the chosen level and passes its ID with the
    /// start event. After 15 s in game it leaves with LevelAbort and counts one game.
    /// </summary>
    public System.Collections.IEnumerator AutoGame()
    {
        while (true)
        {
            if (timeCount > 0)
            {
                if (GameState.CurState() == EGameState.Init)
                {
                    SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ECreateLocalOp, null);

                    yield return new WaitForSeconds(2);
                }
                else if (GameState.CurState() == EGameState.LocalRoom && timeCount > 0)
                {
                    yield return new WaitForSeconds(5);

                    if (levelId == -1)
                    {
                        RandomNextLevelID();
                    }
                    else
                    {
                        SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected = (uint)levelId;
                    }

                    SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.EStartGameOp, SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected);
                    yield return new WaitForSeconds(5);
                }
                else if(GameState.CurState() == EGameState.LocalGame)
                {
                    yield return new WaitForSeconds(15);
                    timeCount--;
                    SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELeaveGameOp, ELeaveReason.LevelAbort);
                }

                // Integer division by 1048576 gives whole megabytes, so 157286400 bytes is logged
                // as 150.
                long usemem = Profiler.GetTotalAllocatedMemoryLong() / (1024 * 1024);
                long tempMem = Profiler.GetTotalAllocatedMemoryLong() / (1024 * 1024);

                Logger.LogInfo("MemoryTotalUse:" + usemem.ToString()
                    + " Reserved:" + tempMem.ToString());
            }

            yield return new WaitForSeconds(5);
        }
    }
}
}
