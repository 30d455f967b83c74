using UnityEngine;

namespace PelbeRa.Decals
{

	public class RayPrinter : Printer
	{

		public LayerMask layers;

		public void PrintOnRay(Ray Ray, float RayLength, Vector3 DecalUp = new Vector3())
		{

			// If no up vector passed in, use world up
			if (DecalUp == Vector3.zero)
			{
				DecalUp = Vector3.up;
			}

			RaycastHit RaycastHit;
			// Only colliders on the masked layers count; a miss prints nothing.
			if (Physics.Raycast(Ray, out RaycastHit, RayLength, layers.value))
			{

				// The decal's forward points into the surface, opposite the hit normal, and
				// DecalUp sets its roll around that axis.
				Print(RaycastHit.point, Quaternion.LookRotation(-RaycastHit.normal, DecalUp), RaycastHit.transform, RaycastHit.collider.gameObject.layer);

			} // if Physics.Raycast( Ray,		out RaycastHit 
		  
		} // PrintOnRay()

	} // class RayPrinter

} // namespace
