/*
 * Sparepart entity logic that holds the part's physics references, recycles idle parts by killing
 * them, and moves a part kinematically to a target over a fixed number of ticks. Tick first caches
 * the live type from EntityStatus. It then runs recycling and attach-material updates only on the
 * authority, while collider toggling and target moves run on every peer. When a part dies, OnDie
 * clears the recycle state and stops any move; for a generator-owned part it also locks the body
 * and returns the part to the generator's free list.
 */
using UnityEngine;
using System;

namespace Biped
{
	public class Sparepart : EntityLogicComponent
	{
		#region Const
		public static Vector3 SIZE = new Vector3(0.6f, 0.6f, 0.6f);
		public static string[] TAGS = new string[]{"Sparepart/Raw", "Sparepart/Red", "Sparepart/Yellow", "Sparepart/Orange" };
		#endregion

		#region Const Member
		/// <summary>
		/// Display colours indexed by (int)colorType, which is how SparepartEffect reads them.
		/// </summary>
		public static Color[] COLORS = new Color[]{new Color(0.953125f,0.77254903f,0.6901961f,1f),new Color(0.99609375f,0.69803923f,0.69803923f,1f),new Color(0.99609375f,0.81960785f,0.54509807f,1f),new Color(0.99609375f,0.63529414f,0.47058824f,1f) };
		#endregion

		#region Members
		[Header("Basic")]
		public SparepartColorType colorType = SparepartColorType.RAW;

		[NonSerialized]
		public HistoryProperty<Vector3> hisotryVelocityProp = new HistoryProperty<Vector3>(3, Vector3.zero);

		[NonSerialized]
		public EntityStatus status;
		[NonSerialized]
		public EntityRespawn respawn;
		[NonSerialized]
		public Rigidbody rig;
		[NonSerialized]
		public BoxCollider boxCol;
		[NonSerialized]
		public CreatureAttachMaterial attachMat;
		[NonSerialized]
		public SparepartGenerator generator;

		public EntityLiveType liveType;

		[NonSerialized]
		private int lastMoveTick;

		#region Recycle
		[Header("Recycle")]
		public int AttachDelayRecycleFrame = 60;
		public int StaticRecyleFrame = 500;
		public int DeattachRecycleFrame = 500;

		[ReadOnly]
		public bool DeAttachDelayRecycle = false;

		private int waitRecyleFrame = 0;
		#endregion


		#region MoveTargetState
		public Vector3 targetPos;
		private Vector3 targetMoveSpeed;
		private int moveFrame;
		#endregion

		public override EntityComponentType ComponentType { get { return EntityComponentType.ECT_Sparepart; } }
		#endregion

		#region Lifecycle
		public void Awake()
		{
			status = GetComponent<EntityStatus>();
			respawn = GetComponent<EntityRespawn>();
			rig = GetComponentInChildren<Rigidbody>();
			// Only the authority simulates physics; other peers keep the body kinematic.
			rig.isKinematic = !Game.hasAuthority;
			boxCol = rig.GetComponentInChildren<BoxCollider>();
			attachMat = rig.GetComponent<CreatureAttachMaterial>();
		}
		#endregion

		#region API
		public void StartDynmaicRecycle()
		{
			DeAttachDelayRecycle = true;
		}

		public bool CanBeRecyle()
		{
			// && binds tighter than ||, so this is true for a generator part with a dynamic body,
			// or for any part flagged by StartDynmaicRecycle.
			return (generator && !rig.isKinematic || DeAttachDelayRecycle);
		}
		#endregion

		#region Recycle
		public void StaticRecyleUpdate()
		{
			if (status.liveType != EntityLiveType.NORMAL)
				return;


			if (!CanBeRecyle())
				return;

			if (generator && !rig.isKinematic)
			{
				// Any recent attach, or a speed above 0.05, restarts the idle count.
				if (attachMat.IsRecentAttached(AttachDelayRecycleFrame) || rig.velocity.magnitude > 0.05f)
				{
					waitRecyleFrame = 0;
				}
				else
				{

					waitRecyleFrame++;
				}

				// With StaticRecyleFrame at 500, the part dies on the 501st consecutive idle tick,
				// provided it can die and the generator's dead list holds fewer than segmentCount
				// + 1 parts.
				if (waitRecyleFrame > StaticRecyleFrame && status.CanDie() && generator.deadSparepartList.Count < generator.segmentCount + 1)
				{
					waitRecyleFrame = 0;
					status.Die();
				}
			}
			else if (DeAttachDelayRecycle)
			{
				// Flagged parts only need to stay unattached; velocity is not checked in this
				// branch.
				if (attachMat.IsRecentAttached(AttachDelayRecycleFrame))
				{
					waitRecyleFrame = 0;
				}
				else
				{

					waitRecyleFrame++;
				}


				if (waitRecyleFrame > DeattachRecycleFrame)
				{
					waitRecyleFrame = 0;
					status.Die();
				}
			}
		}

		public void OnDie()
		{
			waitRecyleFrame = 0;
			DeAttachDelayRecycle = false;

			if(moveFrame > 0)
			{
				StopTargetMove();
			}


			if (generator)
			{
				Lock();
				generator.freeSparepartList.Add(this);
			}
				
		}
		#endregion

		#region Tick
		public override void Tick(int tickID)
		{
			liveType = status.liveType;

			if (gameAuthority)
			{
				StaticRecyleUpdate();
				MaterialFixedUpdate();
			}

			ColliderFixedUpdate();
			TargetMoveUpdate();

		}
		#endregion

		#region MoveTargetCommand
		public void StartTargetMove(Vector3 target, int frame)
		{
			rig.isKinematic = true;
			targetPos = target;
			moveFrame = frame;
			// Per-tick step, so frame must be positive; for a target 3 units away and frame 10,
			// each tick moves the part 0.3 units.
			targetMoveSpeed = (target - rig.position) / frame;
			Lock();
		}

		public void StopTargetMove()
		{
			Unlock();
			moveFrame = 0;
			rig.velocity = Vector3.zero;
			rig.angularVelocity = Vector3.zero;
			targetPos = Vector3.zero;
		}

		public void TargetMoveUpdate()
		{
			// Moves pause while the part is not NORMAL; OnDie ends them outright.
			if (liveType != EntityLiveType.NORMAL)
				return;

			if(moveFrame > 0)
			{
				// After the last step, StopTargetMove restores the authority-dependent kinematic
				// flag and zeroes both velocities.
				rig.MovePosition(rig.position + targetMoveSpeed);
				moveFrame--;

				if(moveFrame == 0)
				{
					StopTargetMove();
				}
			}
				

		}

		#endregion

		#region SparepartFixedUpdate
		void MaterialFixedUpdate()
		{
			if (liveType == EntityLiveType.DEAD)
			{
				attachMat.type = CreatureAttachMaterialType.NONE;
				return;
			}

			// Locked or target-moving parts are kinematic and get NONE; only living dynamic parts
			// get REACH.
			if (rig.isKinematic)
			{
				attachMat.type = CreatureAttachMaterialType.NONE;
				return;
			}

			attachMat.type = CreatureAttachMaterialType.REACH;
		}

		void ColliderFixedUpdate()
		{
			boxCol.enabled = (liveType == EntityLiveType.NORMAL);
		}
		#endregion

		#region API
		public void Lock()
		{
			// Acts only on a dynamic body; a body that is already kinematic is left as it is.
			if (!rig.isKinematic)
			{
				rig.velocity = Vector3.zero;
				rig.angularVelocity = Vector3.zero;
				rig.isKinematic = true;
			}
		}

		public void Unlock()
		{
			rig.velocity = Vector3.zero;
			rig.angularVelocity = Vector3.zero;
			// Returns to dynamic only on the authority, matching Awake.
			rig.isKinematic = !Game.hasAuthority;
		}

		public void Dye(int colorIndex)
		{
		}
		#endregion
	}
}
