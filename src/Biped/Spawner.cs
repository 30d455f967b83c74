/*
 * Spawns the prefab at a random pending spawn point, under parentTrans or else this object. When
 * exclude is set, each point is used only once. When restore is set, an emptied list refills from
 * spawnPoints. With maxCount above 0 it keeps a list of the most recent instances.
 */
namespace Biped
{
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.SceneManagement;

	public class Spawner : MonoBehaviour
	{
		public List<Transform> spawnPoints = new List<Transform>();

		public Transform parentTrans;
		public GameObject prefab;

		public int maxCount = -1;
		public bool exclude;
		public bool restore;

		public string spawnSoundEvtName = string.Empty;

		private List<Transform> penddingSpawnPoint;
		private List<GameObject> spawnedObj;

		public void Awake()
		{
			penddingSpawnPoint = new List<Transform>(spawnPoints.ToArray());
			spawnedObj = new List<GameObject>();
		}

		private void OnDestroy()
		{
			penddingSpawnPoint.Clear();
			spawnedObj.Clear();
		}

		public void Spawn()
		{
			// The integer Random.Range excludes its upper bound. An empty list gives 0, which
			// fails the next check, so nothing spawns.
			int index = Random.Range(0, penddingSpawnPoint.Count);
			if (index < penddingSpawnPoint.Count)
			{
				Transform trans = penddingSpawnPoint[index];

				if (exclude)
				{
					penddingSpawnPoint.RemoveAt(index);
				}

				// The instance is created under the parent first and then moved to the point in
				// world space.
				GameObject obj = UnityEngine.Object.Instantiate(prefab, parentTrans == null ? this.transform : parentTrans);

				if (!string.IsNullOrEmpty(spawnSoundEvtName) && spawnSoundEvtName.Trim() != null)
				{
					MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect(spawnSoundEvtName, obj);
				}
				obj.transform.position = trans.position;
				obj.transform.rotation = trans.rotation;

				if(maxCount>0)
					spawnedObj.Add(obj);

				// Example: with maxCount 3, the fourth spawn makes the count 4 and drops the
				// oldest list entry. Only the entry is removed; the object itself is left alone.
				if (spawnedObj.Count > maxCount && maxCount>0)
				{
					spawnedObj.RemoveAt(0);
				}
			}
			// The refill is checked after spawning, so the call that uses up the last point also
			// restores the list.
			if (penddingSpawnPoint.Count == 0 && restore)
			{
				penddingSpawnPoint = new List<Transform>(spawnPoints.ToArray());
			}
		}
	}
}
