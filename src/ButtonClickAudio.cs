/*
 * Plays the UI cancel sound effect from this object when called.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonClickAudio : MonoBehaviour
{
	public void PlayAudio() {
		MonoSingleton<Biped.SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Cancel", gameObject);
	}
}
