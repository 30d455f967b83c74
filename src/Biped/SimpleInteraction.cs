/*
 * Base logic component for simple interactive entities. Init stores the world position and
 * rotation, and DoReset puts them back. DoInteract and the public state field are hooks for
 * subclasses.
 */
namespace Biped
{
	using UnityEngine;

	public class SimpleInteraction : EntityLogicComponent
	{
		public int state;

		private Vector3 InitPos;

		private Quaternion InitRot;

		public override EntityComponentType ComponentType
		{
			get
			{
				return EntityComponentType.ECT_SimpleInteraction;
			}
		}

		/// <summary>
		/// DoReset depends on this having run first; before Init the stored pose is just default
		/// values.
		/// </summary>
		public override void Init(EntityID id, int tickID)
		{
			base.Init(id, tickID);
			InitPos = gameObject.transform.position;
			InitRot = gameObject.transform.rotation;
		}

		public virtual void DoInteract()
		{
		}

		public virtual void DoReset()
		{
			gameObject.transform.position = InitPos;
			gameObject.transform.rotation = InitRot;
		}
	}

}
