/*
 * Keeps the player's save record in a static UserSaveData shared by every caller, and persists it
 * through a BipedSaveLoad created in Init. Init starts a load whose callback commits collected
 * data and fills an empty UUID. It then hooks level events: level awake and level UI finish
 * trigger saves, while level finish commits collected data. The unlock, achievement, trophy and
 * save-point methods edit lists inside the static record, and most of them skip duplicates with a
 * linear scan before saving. Update must be called regularly to drive the saver, and Clear closes
 * it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
	public class ArchiveManager : SimpleSingleton<ArchiveManager>
	{
		/// <summary>
		/// Static, so all methods here and any outside reader share one record; NewGame replaces
		/// the whole object, so references to the old record held elsewhere no longer see later
		/// changes.
		/// </summary>
		public static UserSaveData data = new UserSaveData();
		public BipedSaveLoad saveLoad;

		public override void Init()
		{
			this.saveLoad = new BipedSaveLoad();
			// The callback modifies the record passed to it; its parameter name hides this static
			// field.
			this.saveLoad.Load(new SaveLoadDelegate(this._LoadCB));
			SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ELevelFinish, new OnEventDelegate(this.OnLevelFinish), false);
			SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ELevelUIFinish, new OnEventDelegate(this.OnLevelUIFinish), false);
			SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ELevelAwake, new OnEventDelegate(this.OnLevelAwake), false);
		}

		public void Load()
		{
			global::UnityEngine.Debug.Log("ArchiveManager :: Load");
			this.saveLoad.Load(new SaveLoadDelegate(this._LoadCB));
		}

		public void OnLevelAwake(object ev)
		{
			this.Save();
		}

		public override void Clear()
		{
			base.Clear();
			this.saveLoad.Close();
		}

		public void Update()
		{
			this.saveLoad.Update();
		}

		/// <summary>
		/// Collected data is committed only on a successful load, but a missing UUID is filled
		/// either way: platform name, an underscore, then a new GUID, e.g. "WindowsPlayer_"
		/// followed by the GUID text.
		/// </summary>
		private void _LoadCB(bool success, UserSaveData data)
		{
			if (success)
			{
				global::UnityEngine.Debug.Log("ArchiveManager :: Load User Data");
				data.collectData.Commit();
			}
			if (string.IsNullOrEmpty(data.UUID))
			{
				data.UUID = global::UnityEngine.Application.platform.ToString() + "_" + global::System.Guid.NewGuid().ToString();
			}
		}

		/// <summary>
		/// Starts a fresh record but carries over the UUID, the preference list (the same list
		/// object) and both acceptance flags, so identity and consent survive a reset. If the saver
		/// is busy, the reset stays in memory until a later Save.
		/// </summary>
		public void NewGame()
		{
			string uuid = ArchiveManager.data.UUID;
			bool bAcceptAgreement = ArchiveManager.data.bAcceptAgreement;
			bool bAcceptPrivacy = ArchiveManager.data.bAcceptPrivacy;
			List<UserPrefStat> userPref = ArchiveManager.data.UserPref;
			ArchiveManager.data = new UserSaveData();
			ArchiveManager.data.UUID = uuid;
			ArchiveManager.data.UserPref = userPref;
			ArchiveManager.data.bAcceptAgreement = bAcceptAgreement;
			ArchiveManager.data.bAcceptPrivacy = bAcceptPrivacy;
			if (!this.saveLoad.IsBusy)
			{
				this.saveLoad.Save(ArchiveManager.data, null);
			}
		}

		/// <summary>
		/// Returns at once while a save is in progress, so ESaveTrigger is sent only for saves that
		/// go ahead; the UUID fallback matches the one in _LoadCB.
		/// </summary>
		public void Save()
		{
			if (this.saveLoad.IsBusy)
			{
				return;
			}
			SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ESaveTrigger, null);
			if (string.IsNullOrEmpty(ArchiveManager.data.UUID))
			{
				ArchiveManager.data.UUID = global::UnityEngine.Application.platform.ToString() + "_" + global::System.Guid.NewGuid().ToString();
			}
			this.saveLoad.Save(ArchiveManager.data, null);
		}

		private void OnLevelUIFinish(object ev)
		{
			this.Save();
		}

		private void OnLevelFinish(object ev)
		{
			ArchiveManager.data.collectData.Commit();
		}

		/// <summary>
		/// Each level and achievement pair is stored once; a repeat returns unchanged. Unlike the
		/// unlock methods, nothing is saved here, so a new entry waits for the next Save.
		/// </summary>
		public void AddAchievement(int levelID, int AchievementID)
		{
			foreach (Achievement achievement in ArchiveManager.data.Achievements)
			{
				if (achievement.LevelID == levelID && AchievementID == achievement.AchievementID)
				{
					return;
				}
			}
			Achievement newAchievement = default(Achievement);
			newAchievement.AchievementID = AchievementID;
			newAchievement.LevelID = levelID;
			newAchievement.Time = Timestamp.Current;
			ArchiveManager.data.Achievements.Add(newAchievement);
		}

		public bool isLevelUnLock(int levelID)
		{
			foreach (LevelUnLock unlock in ArchiveManager.data.UnlockLevelList)
			{
				if (unlock.LevelID == levelID)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the count from the first stat matching the level, or 0 when the level has no
		/// stat yet.
		/// </summary>
		public int LevelEnterCount(int levelID)
		{
			foreach (LevelStat stat in ArchiveManager.data.levelFinishStat)
			{
				if (stat.LevelID == levelID)
				{
					return stat.EnterCount;
				}
			}
			return 0;
		}

		/// <summary>
		/// Returns false without saving when the level is already unlocked, and true after
		/// appending. Passing save=false lets callers unlock several levels and save once.
		/// </summary>
		public bool UnLockLevel(int levelID, bool save = true)
		{
			foreach (LevelUnLock unlock in ArchiveManager.data.UnlockLevelList)
			{
				if (unlock.LevelID == levelID)
				{
					return false;
				}
			}
			LevelUnLock newUnlock = default(LevelUnLock);
			newUnlock.LevelID = levelID;
			newUnlock.Time = Timestamp.Current;
			ArchiveManager.data.UnlockLevelList.Add(newUnlock);
			if (save)
			{
				this.Save();
			}
			return true;
		}

		/// <summary>
		/// Removes only the last matching entry, scanning from the end, and saves even when nothing
		/// matched.
		/// </summary>
		public void LockLevel(int levelID)
		{
			for (int i = ArchiveManager.data.UnlockLevelList.Count - 1; i >= 0; i--)
			{
				if (ArchiveManager.data.UnlockLevelList[i].LevelID == levelID)
				{
					ArchiveManager.data.UnlockLevelList.RemoveAt(i);
					break;
				}
			}
			this.Save();
		}

		public bool isOutfitUnlock(int outfitID)
		{
			foreach (OutfitUnLock unlock in ArchiveManager.data.UnlockOutfitList)
			{
				if (unlock.OutfitID == outfitID)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// EOutfitUnLock is sent only for a newly added outfit, before the save.
		/// </summary>
		public void UnlockOutfit(int outfitID)
		{
			foreach (OutfitUnLock unlock in ArchiveManager.data.UnlockOutfitList)
			{
				if (unlock.OutfitID == outfitID)
				{
					return;
				}
			}
			OutfitUnLock newUnlock = default(OutfitUnLock);
			newUnlock.OutfitID = outfitID;
			newUnlock.Time = Timestamp.Current;
			ArchiveManager.data.UnlockOutfitList.Add(newUnlock);
			SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.EOutfitUnLock, null);
			this.Save();
		}

		public bool isSuitUnlock(int suitID)
		{
			foreach (SuitUnLock unlock in ArchiveManager.data.UnlockSuitList)
			{
				if (unlock.SuitID == suitID)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Same pattern as UnlockOutfit, but no event is sent.
		/// </summary>
		public void UnlockSuit(int suitID)
		{
			foreach (SuitUnLock unlock in ArchiveManager.data.UnlockSuitList)
			{
				if (unlock.SuitID == suitID)
				{
					return;
				}
			}
			SuitUnLock newUnlock = default(SuitUnLock);
			newUnlock.SuitID = suitID;
			newUnlock.Time = Timestamp.Current;
			ArchiveManager.data.UnlockSuitList.Add(newUnlock);
			this.Save();
		}

		/// <summary>
		/// Duplicate trophies are ignored; a new one is timestamped and saved immediately.
		/// </summary>
		public void UnLockTrophy(int trophyID)
		{
			foreach (TrophyUnlock unlock in ArchiveManager.data.TrophyUnlockList)
			{
				if (unlock.trophyId == trophyID)
				{
					return;
				}
			}
			TrophyUnlock newUnlock = default(TrophyUnlock);
			newUnlock.trophyId = trophyID;
			newUnlock.Time = Timestamp.Current;
			ArchiveManager.data.TrophyUnlockList.Add(newUnlock);
			this.Save();
		}

		/// <summary>
		/// Scans from the end so the most recently added match wins; sp is left untouched when
		/// nothing matches, so callers must check the return value.
		/// </summary>
		public bool GetSavePoint(int levelID, int savePointIdx, ref LevelSavePoint sp)
		{
			for (int i = ArchiveManager.data.SavePoints.Count - 1; i >= 0; i--)
			{
				if (ArchiveManager.data.SavePoints[i].LevelID == levelID && ArchiveManager.data.SavePoints[i].SavePoint == savePointIdx)
				{
					sp = ArchiveManager.data.SavePoints[i];
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Replaces at most one entry with the same level and index (the last one) and appends the
		/// new one at the end. It does not save; the point reaches disk with the next Save.
		/// </summary>
		public void AddSavePoint(LevelSavePoint sp)
		{
			for (int i = ArchiveManager.data.SavePoints.Count - 1; i >= 0; i--)
			{
				if (ArchiveManager.data.SavePoints[i].LevelID == sp.LevelID && ArchiveManager.data.SavePoints[i].SavePoint == sp.SavePoint)
				{
					ArchiveManager.data.SavePoints.RemoveAt(i);
					break;
				}
			}
			ArchiveManager.data.SavePoints.Add(sp);
		}
	}
}
