/*
 * Singleton that loads outfit prefabs named in the outfit data table into a hidden pool, attaches
 * them to a creature's sockets, and keeps the saved list of equipped outfits in
 * ArchiveManager.data.EquipedOutfitList. Prepare must run before outfits are put on creatures,
 * because EquipOutfit only places prefabs found in the cache. Saved entries are keyed by socket
 * ID, and gender 1 adds GENDER_WRAP to the socket, so both genders share one list. Without
 * ECS.Current the pooled instances are moved onto sockets and later returned to the pool; with it,
 * copies are instantiated and destroyed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Biped
{
	public class OutfitManager : SimpleSingleton<OutfitManager>
	{
		/// <summary>
		/// Keyed by the full resource path "Prefab/Outfit/" plus the file name, with one inactive
		/// instance per table row.
		/// </summary>
		Dictionary<string, GameObject> cached = new Dictionary<string, GameObject>();
		GameObject pool;

		const int GENDER_WRAP = 200;

		public void Prepare()
		{
			OutfitDataTableReader reader = ExcelDataManager.GetInstance().GetOutfitDataTableReader();

			pool = new GameObject("Outfit Pool");
			for (int i = 0; i < reader.GetSheetDataLength(); i++)
			{
				OutfitDataTableItem info = reader.GetSheetRecord(i);
				string path = "Prefab/Outfit/" + info.strFileName;
				// Rows with a blank file name get no pooled instance; two rows naming the same
				// file would make Dictionary.Add throw.
				if (info.strFileName.Trim() == "")
					continue;

				GameObject go = GameObject.Instantiate(Resources.Load<GameObject>(path));
				go.transform.parent = pool.transform;
				go.gameObject.SetActive(false);

				cached.Add(path, go);
			}
		}

		public void AssembleCreature(CreatureOutfit creatureOutfit, int gender)
		{            
            // In a net game the gender argument is used as the creature index, and nothing is
            // equipped when the room has no such creature.
            if (Game.isNetGame)
            {
                var roomInfo = SimpleSingleton<GameRoomInfo>.GetInstance();
                var creatInfo = roomInfo.GetCreatureByCreatureIdx((uint)gender);
                if (creatInfo != null)
                {
                    EquipOutfit(creatureOutfit, creatInfo.suitID, gender, false);
                    return;
                }
            }
            else            
            {
                // Offline, only the first socket that has a saved outfit is equipped, then the
                // method returns.
                for (int i = 0; i < creatureOutfit.sockets.Count; i++)
                {
                    int outfitID = GetOutfitBySocket(gender, i);
                    if (outfitID >= 0)
                    {
                        EquipOutfit(creatureOutfit, outfitID, gender, false);
                        return;
                    }
                }
            }
        }

		public void EquipOutfit(CreatureOutfit creatureOutfit, int outfitID, int gender, bool record)
		{
			// -1 is the "none" value that GetOutfitBySocket returns.
			if (!creatureOutfit || outfitID == -1)
				return;

			OutfitDataTableItem info = ExcelDataManager.GetInstance().GetOutfitDataTableReader().GetSheetRecord(outfitID);

			// unequip before
			UnEquipOutfit(creatureOutfit, gender, info.nSocket, record);
			if (info.nSecondSocket > 0)
			{
				UnEquipOutfit(creatureOutfit, gender, info.nSecondSocket, record);
			}

			// A row with a blank file name therefore acts as a pure unequip.
			if (info.strFileName.Trim() == "")
				return;


			string finalPath = "Prefab/Outfit/" + info.strFileName;
			GameObject cachedOutfit;
			cached.TryGetValue(finalPath, out cachedOutfit);
			// Outfits not cached by Prepare are silently skipped.
			if (!cachedOutfit)
				return;

            GameObject newOutfit;

            // Without ECS.Current the single pooled instance is reused, so equipping the same
            // outfit on a second creature moves it off the first.
            if (ECS.Current == null)
            {
                newOutfit = cachedOutfit;
            }
            else
            {
                newOutfit = GameObject.Instantiate(cachedOutfit);
            }

            // equip for temporary mode
            newOutfit.transform.parent = creatureOutfit.sockets[info.nSocket];
            newOutfit.gameObject.SetActive(true);

			if (creatureOutfit.wireless != null)
			{
				// The wireless object is hidden only when the outfit goes to socket 1;
				// UnEquipOutfit shows it again.
				creatureOutfit.wireless.gameObject.SetActive(info.nSocket != 1);
			}

			// Gender 1 uses the male columns, any other value the female ones; each must be
			// "x|y|z", e.g. "0|0.1|0" gives (0,0.1,0), parsed with invariant culture so '.' is the
			// decimal mark.
			string[] offset = gender == 1 ? info.strMaleOffset.Split('|') : info.strFemaleOffset.Split('|');
			string[] rotation = gender == 1 ? info.strMaleRot.Split('|') : info.strFemaleRot.Split('|');

			// With any other part count the outfit keeps the rotation and position it already had.
			if (offset.Length == 3 && rotation.Length == 3)
			{
				newOutfit.transform.localEulerAngles = new Vector3(
					float.Parse(rotation[0], CultureInfo.InvariantCulture),
					float.Parse(rotation[1], CultureInfo.InvariantCulture),
					float.Parse(rotation[2], CultureInfo.InvariantCulture));

				newOutfit.transform.localPosition = new Vector3(
					float.Parse(offset[0], CultureInfo.InvariantCulture),
					float.Parse(offset[1], CultureInfo.InvariantCulture),
					float.Parse(offset[2], CultureInfo.InvariantCulture));
			}


			newOutfit.transform.localScale = Vector3.one;

			MeshRenderer[] rnds = newOutfit.GetComponentsInChildren<MeshRenderer>();
			for (int i = 0; i < rnds.Length; i++)
			{
				if (rnds[i].gameObject.GetComponent<OutlineRenderer>() == null)
				{
					rnds[i].gameObject.AddComponent<OutlineRenderer>();
				}

			}

			if (info.nSecondSocket > 0)
			{
				// The second-socket copy is loaded fresh from Resources and instantiated each
				// time, never taken from the pool, and gets the same offset and rotation.
				newOutfit = GameObject.Instantiate(Resources.Load<GameObject>("Prefab/Outfit/" + info.strFileName));
				newOutfit.transform.parent = creatureOutfit.sockets[info.nSecondSocket];

				if (offset.Length == 3 && rotation.Length == 3)
				{
					newOutfit.transform.localEulerAngles = new Vector3(
						float.Parse(rotation[0], CultureInfo.InvariantCulture),
						float.Parse(rotation[1], CultureInfo.InvariantCulture),
						float.Parse(rotation[2], CultureInfo.InvariantCulture));

					newOutfit.transform.localPosition = new Vector3(
						float.Parse(offset[0], CultureInfo.InvariantCulture),
						float.Parse(offset[1], CultureInfo.InvariantCulture),
						float.Parse(offset[2], CultureInfo.InvariantCulture));
				}
				newOutfit.transform.localScale = Vector3.one;
			}

			// record with player play data
			if (record)
			{
				// Saving goes through the two-argument overload, which checks unlock state and
				// duplicates.
				EquipOutfit(outfitID, gender);
			}
		}

		public void UnEquipOutfitByID(CreatureOutfit creatureOutfit, int outfitID, int gender, bool record)
		{
			OutfitDataTableItem info = ExcelDataManager.GetInstance().GetOutfitDataTableReader().GetSheetRecord(outfitID);
			UnEquipOutfit(creatureOutfit, gender, info.nSocket, record);
		}

		public void UnEquipOutfitByID(int outfitID, int gender)
		{
			OutfitDataTableItem info = ExcelDataManager.GetInstance().GetOutfitDataTableReader().GetSheetRecord(outfitID);
			UnEquipOutfit(gender, info.nSocket);
		}

		public void UnEquipOutfit(CreatureOutfit creatureOutfit, int gender, int rawSocket, bool record)
		{
			if (!creatureOutfit)
				return;


			if (creatureOutfit.wireless != null)
			{
				creatureOutfit.wireless.gameObject.SetActive(true);
			}




			// GetComponentsInChildren includes the socket itself and nested objects; pool mode
			// returns only direct children to the pool, while ECS mode destroys every object under
			// the socket except the socket.
			for (int i = 0; i < creatureOutfit.sockets.Count; i++)
			{
				Transform socket = creatureOutfit.sockets[i];
				var transforms = socket.GetComponentsInChildren<Transform>();
				for (int k = 0; k < transforms.Length; k++)
				{
					if (ECS.Current == null)
					{
						if (transforms[k].transform.parent == socket)
						{
							transforms[k].gameObject.SetActive(false);
							transforms[k].transform.parent = pool.transform;
						}
					}
					else
					{
						if (transforms[k] != socket)
						{
                            GameObject.Destroy(transforms[k].gameObject);
						}
					}
				}
				if (record)
				{
					// This runs once per socket, and each call removes at most one matching saved
					// entry.
					UnEquipOutfit(gender, rawSocket);
				}
			}

		}

		public void UnEquipOutfit(int gender, int rawSocket)
		{
			// Only the first saved entry with this socket ID is removed.
			int socketID = GetValidSocketID(gender, rawSocket);
			int count = ArchiveManager.data.EquipedOutfitList.Count;
			int removeIndex = -1;
			for (int ii = 0; ii < count; ii++)
			{
				if (ArchiveManager.data.EquipedOutfitList[ii].SocketID == socketID)
				{
					removeIndex = ii;
					break;
				}
			}
			if (removeIndex >= 0)
			{
				ArchiveManager.data.EquipedOutfitList.RemoveAt(removeIndex);
			}
		}

		public void EquipOutfit(int outfitID, int gender)
		{
			// Only unlocked outfits are saved, and an outfit already saved for this gender is left
			// as is.
			if (SimpleSingleton<ArchiveManager>.GetInstance().isOutfitUnlock(outfitID))
			{
				if (isOutfitEquiped(outfitID, gender))
					return;

				OutfitDataTableItem info = ExcelDataManager.GetInstance().GetOutfitDataTableReader().GetSheetRecord(outfitID);
				int socketID = GetValidSocketID(gender, info.nSocket);

				// The gender's ID range is [200, int.MaxValue) for gender 1 and [0, 200)
				// otherwise; every saved entry in that range is removed, so one saved outfit per
				// gender remains whatever its socket.
				int major = gender == 1 ? GENDER_WRAP : 0;
				int minor = gender == 1 ? int.MaxValue : GENDER_WRAP;
				int count = ArchiveManager.data.EquipedOutfitList.Count;
				OutfitEnquipInfo ei = new OutfitEnquipInfo() { OutfitID = outfitID, SocketID = socketID };
				for (int i = 0; i < count; i++)
				{
					if (ArchiveManager.data.EquipedOutfitList[i].SocketID >= major && ArchiveManager.data.EquipedOutfitList[i].SocketID < minor)
					{
						ArchiveManager.data.EquipedOutfitList.RemoveAt(i);
						// Stepping i and count back after RemoveAt keeps the loop from skipping
						// the entry that moved into slot i.
						i--;
						count--;
					}
				}

				ArchiveManager.data.EquipedOutfitList.Add(ei);
			}
		}

		public OutfitDataTableItem GetOutfitInfoByID(int id)
		{
			return ExcelDataManager.GetInstance().GetOutfitDataTableReader().GetSheetRecord(id);
		}

		public int GetOutfitBySocket(int gender, int rawSocket)
		{
			// Returns the first saved outfit for the socket, or -1 when none is saved.
			int socketID = GetValidSocketID(gender, rawSocket);
			foreach (var ei in ArchiveManager.data.EquipedOutfitList)
			{
				if (ei.SocketID == socketID)
				{
					return ei.OutfitID;
				}
			}

			return -1;
		}

		public bool isOutfitEquiped(int outfitID, int gender)
		{

			int major = gender == 1 ? GENDER_WRAP : 0;
			int minor = gender == 1 ? int.MaxValue : GENDER_WRAP;
			foreach (var ei in ArchiveManager.data.EquipedOutfitList)
			{
				if (ei.OutfitID == outfitID && ei.SocketID >= major && ei.SocketID < minor)
				{
					return true;
				}
			}
			return false;
		}

		int GetValidSocketID(int gender, int rawSocket)
		{
			// E.g. gender 1 with raw socket 2 gives 202; other genders keep 2, so raw sockets must
			// stay below 200 for the ranges not to overlap.
			if (gender == 1)
				return GENDER_WRAP + rawSocket;

			return rawSocket;
		}
	}
}
