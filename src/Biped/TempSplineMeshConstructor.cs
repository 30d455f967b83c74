/*
 * Splits a spline into equal pieces and builds one bent mesh object per piece, both in the editor
 * and at runtime. ConstructMesh first destroys the objects from its previous run. It then creates
 * new children under meshParentTrans and records them in meshModelObjList for the next rebuild.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
	public class TempSplineMeshConstructor : MonoBehaviour 
	{
		#region Members
		[Header("Reference")]
		public Spline spline;
		[Header("Mesh")]
		public Mesh mesh;
		public Material[] meshMaterials = new Material[1];
		public bool meshScaleUVFlag;
		public Vector3 meshEulerAngles = Vector3.zero;
		public float meshScale = 1f;
		public float meshLength = 4f;
		public Transform meshParentTrans;
		public List<GameObject> meshModelObjList = new List<GameObject>();
		#endregion

		private void OnEnable () 
		{
		}

		public void ConstructCollider()
		{
		}

		public void ConstructMesh()
		{
			if (!spline || !mesh || meshMaterials == null || !meshParentTrans)
				return;

			//Destruct Prev Mesh Obj List
			foreach(var meshModelObj in meshModelObjList)
			{
				if(gameObject)
				{
					// Destroy is used in play mode; outside play mode DestroyImmediate is used,
					// since Destroy is not allowed in edit mode.
					if (Application.isPlaying)
						Destroy(meshModelObj);
					else
						DestroyImmediate(meshModelObj);
				}

			}
			meshModelObjList.Clear();

			//Construct Current Mesh Model
			int splineMeshCount = 0;

			// The piece count rounds up: a spline 10 long with meshLength 4 gives 3 pieces, each
			// covering a third of the spline (0 to 0.333, 0.333 to 0.667, 0.667 to 1). A
			// zero-length spline gives no pieces.
			int meshModelTotalCount = Mathf.CeilToInt(spline.length / meshLength);
			float rootAmountPerMesh = 1f / meshModelTotalCount;
			for (int i=0;i<meshModelTotalCount;++i)
			{
				var meshModelObj = new GameObject("SplineMesh" + splineMeshCount.ToString(), typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshBender));
				meshModelObj.layer = LayerMask.NameToLayer("StaticScene");
				meshModelObj.transform.parent = meshParentTrans;

				meshModelObj.transform.localRotation = Quaternion.identity;
				meshModelObj.transform.localPosition = Vector3.zero;
				meshModelObj.transform.localScale = Vector3.one;
				meshModelObj.GetComponent<MeshRenderer>().materials = meshMaterials;

				MeshBender meshBender = meshModelObj.GetComponent<MeshBender>();

				// Passes this piece's index and the spline's curve count for UV scaling along Y.
				meshBender.SetScaleUVAlongY(meshScaleUVFlag, splineMeshCount, spline.GetCurves().Count);

				meshBender.SetSourceMesh(mesh, false);
				meshBender.SetRotation(Quaternion.Euler(meshEulerAngles), false);
				meshBender.SetComputeMode(MeshBender.MeshBenderComputeMode.LENGTH, false);
				meshBender.SetSpline(spline, rootAmountPerMesh * i, rootAmountPerMesh * (i + 1), false);
				meshBender.SetStartScale(meshScale, false);
				meshBender.SetEndScale(meshScale, false);
				meshBender.Compute();

				meshModelObjList.Add(meshModelObj);
				splineMeshCount++;

			}
		}
	}
}
