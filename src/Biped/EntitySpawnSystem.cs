/*
 * Spawns one player object per room creature when a level initializes. It picks a prefab and a
 * position index for each creature and places the player at a save point or a born point. It then
 * attaches the input devices and network component and registers the player and its child entities
 * with the current ECS. The static helpers instantiate prefabs and make sure the result carries an
 * Entity component.
 */
using UnityEngine;
using System;

namespace Biped
{
[GameMessageSink]
public class EntitySpawnSystem : EntityLogicSystem
{
	public override void Init(ECS eCS)
	{
		base.Init(eCS);
	}

	public override void LevelInit(Level level)
	{
		// With two or more creatures, the prefab and position index wrap around the prefab count.
		// For example, with 2 prefabs, creature 2 reuses index 0. With no creatures, nothing is
		// spawned.
		if(SimpleSingleton<GameRoomInfo>.Instance.creatureInfos.Count > 1)
		{
			for(int i=0; i<SimpleSingleton<GameRoomInfo>.Instance.creatureInfos.Count; i++)
			{
				var info = SimpleSingleton<GameRoomInfo>.Instance.creatureInfos[i];
                
                int postionIndex = i % (Level.CurLevel.playerPrefab.Count);
                SpawnPlayer(info, postionIndex, Level.CurLevel.playerPrefab[postionIndex]);
			}
		}
        else if(SimpleSingleton<GameRoomInfo>.Instance.creatureInfos.Count == 1)
        {
            // this is dev cheat, just spawn one of the players, the iterator doesnt work here
            int i = UnityEngine.Random.Range(0, Level.CurLevel.playerPrefab.Count);
            // A single creature always takes position index 0 but gets a random prefab; the
            // integer Random.Range excludes its upper bound, so every prefab index is possible.
            SpawnPlayer(SimpleSingleton<GameRoomInfo>.Instance.creatureInfos[0], 0, Level.CurLevel.playerPrefab[i]);
        }
    }

    public override void LevelDestory(Level level)
    {
        base.LevelDestory(level);
    }

    /// <summary>
    /// The position index selects both the save-point load slot and the born point, wrapped by the
    /// born-point count.
    /// </summary>
    public void SpawnPlayer(CreatureInfo info, int postionIndex, GameObject prefab)
    {
        PlayerGender gender = prefab.GetComponent<Creature>().playerGender;
        GameObject go = GameObject.Instantiate(prefab);

        /// instantiate the entity containing the creature-script
        Entity entity = go.GetComponent<Entity>();

        Creature creature = entity.GetComponent<Creature>();
        // creatureIdx is copied only when the instance's Entity object carries a Creature
        // component.
        if (creature != null)
        {
            creature.creatureIdx = info.creatureIdx;
        }
        // The local player reads device input. A remote player gets network input only on the
        // server, so on a client a remote player has no input device attached.
        if (info.isLocal)
        {
            // Device
            entity.gameObject.AddComponent<EntityInputDevice>().creature = creature;
        }
        else
        {
            if (Game.isServer)
            {
                entity.gameObject.AddComponent<EntityNetInputDevice>().creature = creature;
            }
        }
        entity.gameObject.AddComponent<NetPlayerComponent>().info = info;

        // A positive TargetLoadIndx places the player at the save point with that uniqueIdx. If no
        // save point matches, the instance keeps the transform it was instantiated with.
        if (SaveLoadSystem.TargetLoadIndx > 0)
        {
            var all = Level.CurLevel.GetComponentsInChildren<SavePointArea>();
            for (int j = 0; j < all.Length; j++)
            {
                if (all[j].uniqueIdx == SaveLoadSystem.TargetLoadIndx)
                {
                    entity.gameObject.transform.position = all[j].GetCreatureLoadPoint(creature, postionIndex);
                    // Rotation comes from bornPoint with the index wrapped by the bornPoint count.
                    entity.gameObject.transform.rotation = Level.CurLevel.bornPoint[postionIndex % Level.CurLevel.bornPoint.Count].rotation;
                    if (all[j].loadcamera != null)
                    {
                        all[j].loadcamera.ActiveCamera(all[j].loadcamera.time);
                    }
                    break;
                }
            }
        }
        else
        {
            // Wraps the index over the born points. For example, with 4 born points, index 5 uses
            // born point 1.
            int j = postionIndex % Level.CurLevel.bornPoint.Count;
            entity.gameObject.transform.position = Level.CurLevel.bornPoint[j].position;
            entity.gameObject.transform.rotation = Level.CurLevel.bornPoint[j].rotation;
        }

        // The root entity uses the creature index as its ID, so peers address the same player by
        // the same ID.
        ECS.Current.RegisterEntity(new EntityID(info.creatureIdx), entity);

        //collection creature entitys
        Entity[] subEntitys = go.GetComponentsInChildren<Entity>();
        // GetComponentsInChildren also returns the root's own Entity; it is skipped so that only
        // nested entities get fresh dynamic IDs.
        for (int i = 0; i < subEntitys.Length; i++)
        {
            if (subEntitys[i] != entity)
            {
                ECS.Current.RegisterEntity(new EntityID(IDGeneratorSystem.NextDynamicID()), subEntitys[i]);
            }
        }
    }

    public override void Tick(int tickID)
    {

    }

    public override EntitySystemType GetEntitySystemType()
    {
        return EntitySystemType.EST_SpawnSystem;
    }

	public static Entity CreateEntity(GameObject prefab, Vector3 pos, Quaternion rot)
    {
        Entity res = CreateEntity(prefab);
        res.gameObject.transform.position = pos;
        res.gameObject.transform.rotation = rot;
        return res;
    }

    /// <summary>
    /// Adds an Entity when the prefab lacks one, so callers always get a non-null Entity; the
    /// entity is not registered with the ECS here.
    /// </summary>
    public static Entity CreateEntity(GameObject prefab)
    {
        GameObject go = UnityEngine.Object.Instantiate(prefab);
        Entity entity = go.GetComponent<Entity>();
        if (entity == null)
        {
            entity = go.AddComponent<Entity>();
        }
        return entity;
    }
	

    /// <summary>
    /// Returns null when prefabIndex is outside the current level's entity prefab list.
    /// </summary>
    public static Entity _CreateEntity(int prefabIndex, uint id)
    {
        if (prefabIndex >= 0 && prefabIndex < Level.CurLevel.entityPrefab.Count)
        {
            GameObject go = GameObject.Instantiate(Level.CurLevel.entityPrefab[prefabIndex]);
            Entity entity = go.GetComponent<Entity>();
            if (entity == null)
            {
                entity = go.AddComponent<Entity>();
            }
            return entity;
        }
        return null;
    }

    public static Entity CreateEntity(GameObject prefab, Transform transform)
    {
        // Instantiates the prefab as a child of the given transform.
        GameObject go = UnityEngine.Object.Instantiate(prefab, transform);
        Entity entity = go.GetComponent<Entity>();
        if (entity == null)
        {
            entity = go.AddComponent<Entity>();
        }
        return entity;
    }
	
}
}
