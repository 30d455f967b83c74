/*
 * Drives a level's background music and reverb environment through SoundManager. ChangeBGM and
 * SetSwitch only store the new value and raise a flag. Update, on both authority and client,
 * applies pending changes and re-registers reverb environments when the local creature count
 * changes. Start flags the music so the first Update plays bgmEvent, and registers with the
 * sub-level system; OnDestroy undoes both. CaptureState snapshots the names for replication, while
 * the receive methods leave local state unchanged.
 */
using System;
using System.Linq;
using Biped.Ak;
using UnityEngine;

namespace Biped
{
	[EnsureGlobalComponent(GlobalComponentType.GCT_BGMController), StatusComponent(GlobalComponentType.GCT_BGMController, StatusType.BGMController)]
	public class LevelBackgroundMusicController : GlobalComponent, INetComponent
	{
		public string bgmEvent = "";

		public string bgmSwitchName = "";

		/// <summary>
		/// Pending flags, consumed and cleared by BGMUpdate and BGMSwitchUpdate; setting the same
		/// value again does not raise them.
		/// </summary>
		private bool bgmChanged;

		private bool bgmSwitchChanged;

		/// <summary>
		/// Starts at 0, so the environment setup runs on the first Update that sees at least one
		/// local creature.
		/// </summary>
		private int creatureCount;

		public override GlobalComponentType ComponentType
		{
			get
			{
				return GlobalComponentType.GCT_BGMController;
			}
		}

		private void Start()
		{
			this.OnStart();
			if (ECS.Current != null)
			{
				SubLevelSystem subLevelSystem = ECS.Current.GetEntitySystem(EntitySystemType.EST_SubLevelSystem) as SubLevelSystem;
				if (subLevelSystem != null)
				{
					subLevelSystem.SetLevelBgmController(this);
				}
			}
		}

		private void OnDestroy()
		{
			// The environment is unregistered only while a current level and a SoundManager both
			// exist.
			if (Level.CurLevel && MonoSingleton<SoundManager>.GetInstance())
			{
				MonoSingleton<SoundManager>.GetInstance().UnRegisterEnviorment();
			}
			if (ECS.Current != null)
			{
				SubLevelSystem subLevelSystem = ECS.Current.GetEntitySystem(EntitySystemType.EST_SubLevelSystem) as SubLevelSystem;
				if (subLevelSystem != null)
				{
					subLevelSystem.ClearLevelBgmController(this);
				}
			}
		}

		/// <summary>
		/// Both branches run the same steps.
		/// </summary>
		private void Update()
		{
			if (Game.hasAuthority)
			{
				this.ServerUpdate();
			}
			else
			{
				this.ClientUpdate();
			}
		}

		private void ServerUpdate()
		{
			this.InitializeUpdate();
			this.BGMSwitchUpdate();
			this.BGMUpdate();
		}

		private void ClientUpdate()
		{
			this.InitializeUpdate();
			this.BGMSwitchUpdate();
			this.BGMUpdate();
		}

		/// <summary>
		/// Only children whose name contains "REV" are used. The first such environment is
		/// registered with SoundManager if none is registered yet. Every such environment then gets
		/// the AkGameObj components of each local creature. Any count change, e.g. from 1 to 2,
		/// repeats this for all creatures, including ones registered before.
		/// </summary>
		private void InitializeUpdate()
		{
			if (this.creatureCount != Level.CurLevel.localCreatures.Count)
			{
				this.creatureCount = Level.CurLevel.localCreatures.Count;
				AkEnvironment[] componentsInChildren = base.GetComponentsInChildren<AkEnvironment>();
				if (componentsInChildren != null)
				{
					componentsInChildren = (from e in componentsInChildren
					where e != null
					select e).ToArray<AkEnvironment>();
					for (int i = 0; i < componentsInChildren.Length; i++)
					{
						AkEnvironment environment = componentsInChildren[i];
						if (environment.name.Contains("REV"))
						{
							SoundManager instance = MonoSingleton<SoundManager>.GetInstance();
							if (instance != null)
							{
								if (!instance.HasEnviorment())
								{
									instance.RegisterEnviorment(environment);
								}
								foreach (Creature creature in Level.CurLevel.localCreatures)
								{
									AkGameObj[] components = creature.GetComponentsInChildren<AkGameObj>();
									if (components != null)
									{
										components = (from o in components
										where o != null
										select o).ToArray<AkGameObj>();
										for (int j = 0; j < components.Length; j++)
										{
											AkGameObj akGameObj = components[j];
											if (akGameObj != null)
											{
												akGameObj.RegisterToEnvironment(environment);
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}

		private void BGMSwitchUpdate()
		{
			if (this.bgmSwitchChanged)
			{
				// Expects "Group/Switch": "Music/Calm" gives group Music and switch Calm, and text
				// after a second slash is ignored. A name with no slash only logs an error. The
				// flag is cleared either way, so a bad name is not retried every frame.
				string[] switchParts = this.bgmSwitchName.Split('/', StringSplitOptions.None);
				if (switchParts != null && switchParts.Length > 1)
				{
					MonoSingleton<SoundManager>.GetInstance().PlaySwitch(switchParts[0], switchParts[1], base.gameObject);
				}
				else
				{
					Debug.LogError("Group/Switch name not valid:" + this.bgmSwitchName);
				}
				this.bgmSwitchChanged = false;
			}
		}

		private void BGMUpdate()
		{
			if (this.bgmChanged)
			{
				MonoSingleton<SoundManager>.GetInstance().PlayBgm(this.bgmEvent, Level.CurLevel.gameObject);
				this.bgmChanged = false;
			}
		}

		private void OnStart()
		{
			this.bgmChanged = true;
		}

		public void ChangeBGM(string bgmevent)
		{
			if (this.bgmEvent != bgmevent)
			{
				this.bgmChanged = true;
				this.bgmEvent = bgmevent;
			}
		}

		public string GetCurrentBGM()
		{
			return this.bgmEvent;
		}

		public void SetSwitch(string groupAndSwitch)
		{
			if (this.bgmSwitchName != groupAndSwitch)
			{
				this.bgmSwitchChanged = true;
				this.bgmSwitchName = groupAndSwitch;
			}
		}

		/// <summary>
		/// Plays immediately without touching bgmEvent, so GetCurrentBGM still reports the earlier
		/// event, and a ChangeBGM back to that same name will not replay it.
		/// </summary>
		public void PlaySpecialMusic(string specialMusicEvent)
		{
			if (Level.CurLevel)
			{
				MonoSingleton<SoundManager>.GetInstance().PlayBgm(specialMusicEvent, Level.CurLevel.gameObject);
			}
		}

		/// <summary>
		/// Empty names are skipped; the sound is played without a game object.
		/// </summary>
		public void PlaySoundEffect(string strEffect)
		{
			if (strEffect != "")
			{
				MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect(strEffect);
			}
		}

		/// <summary>
		/// Only the two names are captured; the pending flags are not sent.
		/// </summary>
		public INetState CaptureState(SnapShot frameSnap)
		{
			LevelBackgroundMusicControllerNetState levelBackgroundMusicControllerNetState = frameSnap.AllocStatus(StatusType.BGMController) as LevelBackgroundMusicControllerNetState;
			levelBackgroundMusicControllerNetState.bgmSwitchName = this.bgmSwitchName;
			levelBackgroundMusicControllerNetState.bgmName = this.bgmEvent;
			return levelBackgroundMusicControllerNetState;
		}

		/// <summary>
		/// Both receive methods are empty, so a peer's music changes only through its own calls.
		/// </summary>
		public override void RecvState(INetState targetNetState, int targetRemoteTick)
		{
		}

		public void ApplyState(INetState targetNetState, int targetRemoteTick)
		{
		}
	}
}
