/*
 * Caches an entity's Rigidbody and graphics transforms and holds current and next position,
 * rotation and scale fields that this code only declares. Init looks for a child named Graphics
 * and creates a new object when none exists. It then collects the Graphics child of each direct
 * child.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Biped
{
	[RequireComponent(typeof(Rigidbody))]
	public class InterpolateComponent : EntityComponent
	{
		[System.NonSerialized]
		public Vector3 curPos;

		[System.NonSerialized]
		public Vector3 nextPos;

		[System.NonSerialized]
		public Quaternion curQuaternion;

		[System.NonSerialized]
		public Quaternion nextQuaternion;

		[System.NonSerialized]
		public Vector3 curScale;

		[System.NonSerialized]
		public Vector3 nextScale;

		[System.NonSerialized]
		public Transform graphicRoot;

		[System.NonSerialized]
		public List<Transform> graphicsTransList;

		[System.NonSerialized]
		public Rigidbody rb;

		public override EntityComponentType ComponentType
		{
			get
			{
				return EntityComponentType.ECT_InterplateComponent;
			}
		}

		public override void Init(EntityID id, int tickID)
		{
			base.Init(id, tickID);
			rb = GetComponent<Rigidbody>();
			graphicRoot = base.transform.Find("Graphics");
			if (graphicRoot == null)
			{
				// The new object is not parented, so it sits at the scene root.
				GameObject graphicsObject = new GameObject(base.transform.name + "Graphics");
				graphicRoot = graphicsObject.transform;
			}
			graphicsTransList = new List<Transform>();
			int i = 0;
			// Only direct children are searched; Graphics objects nested deeper are ignored.
			for (int childCount = base.transform.childCount; i < childCount; i++)
			{
				Transform childGraphics = base.transform.GetChild(i).Find("Graphics");
				if ((bool)childGraphics)
				{
					graphicsTransList.Add(childGraphics);
				}
			}
		}
	}
}
