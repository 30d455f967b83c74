/*
 * Plays the game by itself from start-up: a coroutine begun in Start checks the game state every
 * one or two seconds, sending the create-network-game event in Init and the start event with the
 * selected level in LocalRoom.
 */
using UnityEngine;
using System.Collections;
using Biped;

namespace Biped
{
public class SimpleWelcome : MonoSingleton<SimpleWelcome>
{

	// Use this for initialization
	void Start ()
	{
        StartCoroutine(AutoGame());

    }
	public System.Collections.IEnumerator AutoGame()
    {
        while (true)
        {
            if(GameState.CurState() == EGameState.Init)
            {
                SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ECreateNetGameOp, null);

                yield return new WaitForSeconds(1);
            }
            else if (GameState.CurState() == EGameState.LocalRoom)
            {
                SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.EStartGameOp, SimpleSingleton<GameRoomInfo>.Instance.curLevelSelected);
                yield return new WaitForSeconds(1);
            }


            yield return new WaitForSeconds(1);
        }
    }
}
}
