/*
 * A stickee joins itself to a sticker's rigidbody at the point of collision. It does this straight
 * away in the collision callback, with a ConfigurableJoint that locks linear motion and limits or
 * locks rotation. The sticker keeps a set of its stickees. UnStick destroys the joint and clears
 * both sides. FixedUpdate calls it as soon as the stickee role is turned off.
 */
namespace Biped
{
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.SceneManagement;

	public class Stickable : PhysicsSurfaceMaterial
	{
		public bool lockRotation;
		/// <summary>
		/// These are fixed role bits. enableFlag starts as a copy of them, and EnableSticker and
		/// EnableStickee can clear or restore bits only inside them.
		/// </summary>
		[BitMask(typeof(StickableType))]
		public StickableType stickType;
		[TagSelector]
		public string tag;

		[Header("Stickee Info")]
		public LayerMask layerMask = ~(0);

		[Header("Runtime")]
		public Rigidbody rig;
		[BitMask(typeof(StickableType))]
		public StickableType enableFlag;

		public Stickable linkSticker;
		public Joint linkJointToSticker;
		public Vector3 contactPoint;
		public Vector3 contactNormal;

		public HashSet<Stickable> allStickees = new HashSet<Stickable>();

		void Awake()
		{
			rig = GetComponent<Rigidbody>();
			enableFlag = this.stickType;
		}

		void Update()
		{

		}

		void FixedUpdate()
		{
			if (linkSticker != null && !IsStickeeEnable)
			{
				UnStick();
			}
		}

		/// <summary>
		/// Both the link and the joint must exist; UnStick clears the two together.
		/// </summary>
		public bool InStick
		{
			get
			{
				return linkSticker != null && linkJointToSticker != null;
			}
		}

		public int StickCount()
		{
			return allStickees.Count;
		}

		void OnCollisionEnter(Collision c)
		{
			Stickable validSticker = ValidateSticker(c);
			if (validSticker == null)
			{
				return;
			}
			Stick(c.rigidbody, validSticker, c);
		}

		void OnCollisionStay(Collision c)
		{
			Stickable validSticker = ValidateSticker(c);
			if (validSticker == null)
			{
				return;
			}
			Stick(c.rigidbody, validSticker, c);
		}

		public bool IsSticker
		{
			get
			{
				return (stickType & StickableType.STICKER) != 0;
			}
		} 

		public bool IsStickerEnable
		{
			get
			{
				return IsSticker && (enableFlag & StickableType.STICKER) != 0 && enabled;
			}
		}

		public void EnableSticker(bool value)
		{
			if (IsSticker)
			{
				if (value)
				{
					enableFlag |= StickableType.STICKER;
				}
				else
				{
					enableFlag &= ~StickableType.STICKER;
				}
			}
		}

		public bool IsStickee
		{
			get
			{
				return (stickType & StickableType.STICKEE) != 0;
			}
		}

		public bool IsStickeeEnable
		{
			get
			{
				return IsStickee && (enableFlag & StickableType.STICKEE) != 0 && enabled;
			}
		}

		public void EnableStickee(bool value)
		{
			if (IsStickee)
			{
				if (value)
				{
					enableFlag |= StickableType.STICKEE;
				}
				else
				{
					enableFlag &= ~StickableType.STICKEE;
				}
			}
		}

		public bool ContainStickee(Stickable stickee)
		{
			return allStickees.Contains(stickee);
		}

		/// <summary>
		/// Stick checks the stickee role again because it is public and can be called without
		/// ValidateSticker's other filters.
		/// </summary>
		public void Stick(Rigidbody stickerBody, Stickable sticker, Collision c)
		{
			if (!IsStickeeEnable)
			{
				return;
			}

			Rigidbody stickerRb = stickerBody;
			ConfigurableJoint configurableJoint = this.gameObject.AddComponent<ConfigurableJoint>();
			configurableJoint.connectedBody = stickerRb;

			// The contact point is converted into this object's local space so that the joint
			// anchor sits where the bodies touched.
			configurableJoint.anchor = transform.worldToLocalMatrix.MultiplyPoint(c.contacts[0].point);

			configurableJoint.xMotion = ConfigurableJointMotion.Locked;
			configurableJoint.yMotion = ConfigurableJointMotion.Locked;
			configurableJoint.zMotion = ConfigurableJointMotion.Locked;

			ConfigurableJointMotion rotationMotion = ConfigurableJointMotion.Limited;
			if (lockRotation)
			{
				rotationMotion = ConfigurableJointMotion.Locked;
			}
			configurableJoint.angularXMotion = rotationMotion;
			configurableJoint.angularYMotion = rotationMotion;
			configurableJoint.angularZMotion = rotationMotion;

			SoftJointLimit negativeLimit = new SoftJointLimit();
			// Angular limits are in degrees: X runs from −177 to +177, and Y and Z use a symmetric
			// 177. They only matter when rotation is Limited, not when lockRotation locks it.
			negativeLimit.limit = -177;
			SoftJointLimit positiveLimit = new SoftJointLimit();
			positiveLimit.limit = +177;

			configurableJoint.lowAngularXLimit = negativeLimit;
			configurableJoint.highAngularXLimit = positiveLimit;
			configurableJoint.angularYLimit = positiveLimit;
			configurableJoint.angularZLimit = positiveLimit;

			configurableJoint.projectionMode = JointProjectionMode.None;
			configurableJoint.projectionDistance = 0.1f;

			// The joined bodies keep colliding, so OnCollisionStay goes on firing. The InStick
			// check in ValidateSticker is what stops a second joint from being made.
			configurableJoint.enableCollision = true;
			sticker.allStickees.Add(this);
			this.linkSticker = sticker;
			this.linkJointToSticker = configurableJoint;
			this.contactPoint = c.contacts[0].point;
			this.contactNormal = c.contacts[0].normal;
		}

		/// <summary>
		/// Does nothing unless both the link and the joint are set. The contact normal goes back to
		/// up.
		/// </summary>
		public void UnStick()
		{
			if (linkSticker == null || linkJointToSticker == null)
			{
				return;
			}
			linkSticker.allStickees.Remove(this);
			linkSticker = null;
			UnityEngine.Object.Destroy(linkJointToSticker);
			linkJointToSticker = null;
			contactPoint = Vector3.zero;
			contactNormal = Vector3.up;
		}

		public void Reset()
		{
			UnStick();
		}

		private Stickable ValidateSticker(Collision c)
		{
			// These filters match Snappable's: the stickee role must be enabled, the other body
			// must carry an enabled sticker that does not already hold this object, and the layer
			// and tag must pass.
			if (!IsStickeeEnable || c.rigidbody == null || InStick)
			{
				return null;
			}
			Stickable validSticker = c.rigidbody.GetComponent<Stickable>();
			if (validSticker == null)
			{
				return null;
			}
			if (!validSticker.IsStickerEnable)
			{
				return null;
			}

			if (validSticker.ContainStickee(this))
			{
				return null;
			}

			if (((1 << c.gameObject.layer) & layerMask) == 0)
			{
				return null;
			}

			if (tag != "" && !c.gameObject.CompareTag(tag))
			{
				return null;
			}

			return validSticker;
		}

		void OnCollisionExit(Collision collision)
		{
		}

		public override PhysicsSurfaceMaterialType MatType()
		{
			return PhysicsSurfaceMaterialType.STICK;
		}
	}
}
