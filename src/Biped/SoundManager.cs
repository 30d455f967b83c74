/*
 * Singleton front end to the Wwise sound engine, kept alive across scene loads. It registers
 * "mute" and "unmute" console commands and tracks the UI and level listener objects and one audio
 * environment. Every event post goes through DoPlaySound, which drops null or blank names. Level
 * music events are posted on the current level's object and gated on a level existing. UI music
 * events are posted on uiListener, gated on uiBankLoaded, and use uiMusicPlaying to stop play and
 * resume being posted twice. Effects can be delayed by a number of frames through a coroutine.
 */
using UnityEngine;
using System.Collections;

namespace Biped
{
    public class SoundManager : MonoSingleton<SoundManager>
    {
        /// <summary>
        /// A single WaitForEndOfFrame instance reused by every delay coroutine, so waiting
        /// allocates nothing per frame.
        /// </summary>
        private WaitForEndOfFrame endOfFrame = new WaitForEndOfFrame();
        public GameObject uiListener;
        public GameObject levelListener;
        public bool uiBankLoaded;
        public bool uiMusicPlaying;
        public static bool soundEvTrace;

        //music enviorment
        AkEnvironment enviorment;
        /// <summary>
        /// The command names map to the Mute_Music and UnMute_Music events.
        /// </summary>
        public override void Init()
        {
            base.Init();
            SimpleSingleton<GameCmd.GameCommandSystem>.Instance.RegisterCommand("mute", OnMuteMusic, "", "");
            SimpleSingleton<GameCmd.GameCommandSystem>.Instance.RegisterCommand("unmute", OnUnMuteMusic, "", "");
            DontDestroyOnLoad(this);
        }
        void OnMuteMusic(string[] args)
        {
            DoPlaySound("Mute_Music", gameObject);
        }
        void OnUnMuteMusic(string[] args)
        {
            DoPlaySound("UnMute_Music", gameObject);
        }

        /// <summary>
        /// Returns 0 without posting when the name is null or only whitespace; for example, "  "
        /// trims to "" and returns 0. Otherwise it returns the playing ID from PostEvent.
        /// </summary>
        uint DoPlaySound(string evt, GameObject source)
        {
            if (evt == null)
            {
                return 0;
            }
            evt = evt.Trim();
            if (evt == "")
            {
                return 0;
            }
            return AkSoundEngine.PostEvent(evt,source);
        }

        /// <summary>
        /// The mute or unmute effect is posted on the manager's own object, and the music control
        /// event on the level object.
        /// </summary>
        public void ResumeLevelMusic()
        {
            if(Level.CurLevel)
            {
                PlaySoundEffect("UnMute_00_Ingame", gameObject);
                GetInstance().PlayBgm("Resume_Ingame", Level.CurLevel.gameObject);
            }
        }

        public void PauseLevelMusic()
        {
            if(Level.CurLevel)
            {
                PlaySoundEffect("Mute_00_Ingame", gameObject);
                GetInstance().PlayBgm("Pause_Ingame", Level.CurLevel.gameObject);
            }
        }
        /// <summary>
        /// Stopping uses the same mute effect as pausing and differs only in the music event.
        /// </summary>
        public void StopLevelMusic()
        {
            if(Level.CurLevel)
            {
                PlaySoundEffect("Mute_00_Ingame", gameObject);
                GetInstance().PlayBgm("Stop_Ingame", Level.CurLevel.gameObject);
            }
        }

        /// <summary>
        /// The playing flag keeps repeated calls from starting the menu music twice.
        /// </summary>
        public void PlayUIMusic()
        {
            if (uiBankLoaded && uiListener && !uiMusicPlaying)
            {
                uiMusicPlaying = true;
                GetInstance().PlayBgm("Play_mus_main_menu", uiListener);
            }

        }
        /// <summary>
        /// The flag is set before the delayed event fires, so a second call during the delay does
        /// nothing.
        /// </summary>
        public void PlayUIMusic(int delay)
        {
            if (uiBankLoaded && uiListener && !uiMusicPlaying)
            {
                StartCoroutine(_DelayPlayEffect(delay,"Play_mus_main_menu", uiListener));
                uiMusicPlaying = true;
            }
        }
        /// <summary>
        /// Clears the playing flag whatever its state, so a later PlayUIMusic or ResumeUIMusic can
        /// post again.
        /// </summary>
        public void StopUIMusic()
        {
            if(uiBankLoaded && uiListener)
            {
                uiMusicPlaying = false;
                GetInstance().PlayBgm("Stop_mus_main_menu", uiListener);
            }
        }
        /// <summary>
        /// Pause acts only while playing and resume only while not playing, so the two calls
        /// alternate.
        /// </summary>
        public void PauseUIMusic()
        {
            if(uiBankLoaded&&uiListener&&uiMusicPlaying)
            {
                uiMusicPlaying = false;
                GetInstance().PlayBgm("Pause_mus_main_menu", uiListener);
            }
        }
        public void ResumeUIMusic()
        {
            if (uiBankLoaded && uiListener && !uiMusicPlaying)
            {
                uiMusicPlaying = true;
                GetInstance().PlayBgm("Resume_mus_main_menu", uiListener);
            }
        }
        /// <summary>
        /// Disables the listener components first and then deactivates the object; EnableUIListener
        /// does the reverse order.
        /// </summary>
        public void DisableUIListener()
        {
            if(uiListener)
            {
                uiListener.GetComponent<AkAudioListener>().enabled = false;
                uiListener.GetComponent<AkGameObj>().enabled = false;
                uiListener.gameObject.SetActive(false);
            }
        }
        public void EnableUIListener()
        {
            // Skipped when the listener is already active in the hierarchy, so the components are
            // not re-enabled.
            if(uiListener!= null && !uiListener.activeInHierarchy)
            {
                uiListener.gameObject.SetActive(true);
                uiListener.GetComponent<AkAudioListener>().enabled = true;
                uiListener.GetComponent<AkGameObj>().enabled = true;
            }
        }

        public bool HasEnviorment()
        {
            return GetEnviorment() != null;
        }

        public AkEnvironment GetEnviorment()
        {
            return enviorment;
        }
        /// <summary>
        /// Only one environment is kept; registering replaces the previous one, and unregistering
        /// clears it whatever it was.
        /// </summary>
        public void RegisterEnviorment(AkEnvironment obj)
        {
            enviorment = obj;
        }
        public void UnRegisterEnviorment()
        {
            enviorment = null;
        }

        /// <summary>
        /// A null transform is ignored and the previous listener is kept.
        /// </summary>
        public void RegisterLevelListener(Transform listener)
        {
            if(listener)
            {
                levelListener = listener.gameObject;
            }
        }
        public void UnRegisterLevelListener()
        {
            levelListener = null;
        }
        public void EnableLevelListener()
        {
            if (levelListener != null)
            {
                levelListener.gameObject.SetActive(true);
                levelListener.GetComponent<AkAudioListener>().enabled = true;
                levelListener.GetComponent<AkGameObj>().enabled = true;
            }
        }
        public void DisableLevelListener()
        {
            if (levelListener != null )
            {
                levelListener.GetComponent<AkAudioListener>().enabled = false;
                levelListener.GetComponent<AkGameObj>().enabled = false;
                levelListener.gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// Chooses the source: the manager's object when a level is loaded, otherwise uiListener.
        /// If neither exists it returns 0 without posting.
        /// </summary>
        public uint PlaySoundEffect(string soundEffectEvent) 
        {
            if (Level.CurLevel)
            {
                return PlaySoundEffect(soundEffectEvent, gameObject);
            }
            else if (uiListener)
            {
                return PlaySoundEffect(soundEffectEvent, uiListener);
            }
            else
                return 0;
            
            
        }

        /// <summary>
        /// Waits for the end of frame the given number of times before posting. With 0 frames the
        /// event is posted right away when StartCoroutine runs.
        /// </summary>
        IEnumerator _DelayPlayEffect(int frame,string soundEffectEvent, GameObject soundSource)
        {
            for(int i = 0; i < frame; i++)
                yield return endOfFrame;
            PlaySoundEffect(soundEffectEvent, soundSource);
        }

        //delay use frame count
        public void PlaySoundEffect(string soundEffectEvent, GameObject soundSource, int delay)
        {
            StartCoroutine(_DelayPlayEffect(delay, soundEffectEvent, soundSource));
        }
        public uint PlaySoundEffect(string soundEffectEvent, GameObject soundSource)
        {
            return DoPlaySound(soundEffectEvent, soundSource); 
        }

        /// <summary>
        /// The playing ID is discarded, so background music cannot be stopped through
        /// StopPlayingID.
        /// </summary>
        public void PlayBgm(string bgmEvent, GameObject soundSource)
        {
            DoPlaySound(bgmEvent, soundSource); 
        }

        /// <summary>
        /// This overload sets the RTPC globally; the next one scopes it to a single game object.
        /// </summary>
        public AKRESULT SetSoundRTPC(string rtpcName, float value)
        {
            return AkSoundEngine.SetRTPCValue(rtpcName, value); 
        }
        public AKRESULT SetSoundRTPC(string rtpcName, float value, GameObject obj)
        {
            return AkSoundEngine.SetRTPCValue(rtpcName, value, obj); 
        }
        public void PlaySwitch(string groupName, string switchValue, GameObject soundSource)
        {
           AkSoundEngine.SetSwitch(groupName, switchValue, soundSource);
        }

        public void StopPlayingID(uint soundID)
        {
            AkSoundEngine.StopPlayingID(soundID);
        }
        public void StopAll(GameObject soundSource)
        {
             AkSoundEngine.StopAll(soundSource);
        }
        public void StopAll()
        {
            AkSoundEngine.StopAll();
        }
        
    }
}
