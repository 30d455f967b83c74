/*
 * Keeps the camera's depth-of-field focus on the average position of a static list of target
 * transforms, easing the focus distance toward it every frame. Targets are added and removed
 * through static methods, and the list is cleared when any adapter is destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.PostProcessing;

namespace Biped
{
	[RequireComponent(typeof(Camera))]
	public class DOFAdapter : MonoBehaviour
	{
		PostProcessingBehaviour postProcessing;
		PostProcessingProfile profile;

		Camera cam;
		float targetDistance;
	
		public static DOFAdapter Instance = null;
	
		private static List<Transform> targetList = new List<Transform>();
		public float damp = 10f;
	
		public static void AddTarget(Transform tran)
		{ 
			// Duplicates are ignored, so each transform counts once in the average.
			if(!targetList.Contains(tran))
			{
				targetList.Add(tran);
			}
		}
	
		public static void RemoveTarget(Transform tran)
		{
			targetList.Remove(tran);
		}

		void Awake()
		{
			Instance = this;
		}
	
		void OnDestroy()
		{
			targetList.Clear();
		}
	
		void Start()
		{
			cam = GetComponent<Camera>();
			postProcessing = GetComponent<PostProcessingBehaviour>();
			if (postProcessing != null)
			{
				profile = postProcessing.profile;
				targetDistance = profile.depthOfField.settings.focusDistance;
			}
		}
	
	
		/// <summary>
		/// Averages the positions of the non-null targets. When every entry is null, centerPos
		/// stays at the world origin.
		/// </summary>
		void GetTargetParameters(ref Vector3 centerPos, ref float range)
		{
			centerPos = Vector3.zero;
		
			int count = 0;
			for(int i = 0;i < targetList.Count;++ i)
			{
				if(targetList[i] != null)
				{
					centerPos = centerPos + targetList[i].position;
					count++;
				}
			}
		
			if(count > 0)
			{
				centerPos = centerPos / count;
			}
		}
	
		// Update is called once per frame
		void Update ()
		{
			if(targetList.Count == 0 || postProcessing == null)
			{
				return;
			}

			Vector3 targetCenterPt = Vector3.zero;
			float range = 0f;
			GetTargetParameters(ref targetCenterPt, ref range);

			var settings = profile.depthOfField.settings;
		
			// This is depth along the camera's forward axis, not straight-line distance: a target
			// 10 units ahead and 5 to the side gives 10.
			float distance = Vector3.Dot(cam.transform.forward, targetCenterPt - cam.transform.position);
			targetDistance = distance;

			// With damp 10 and a 0.016 s frame, t is 0.16, so the focus closes 16% of the
			// remaining gap each frame. Mathf.Lerp clamps t at 1 when damp times deltaTime is
			// larger.
			settings.focusDistance = Mathf.Lerp(settings.focusDistance, targetDistance, damp * Time.deltaTime);
		
			// Assigned back to the profile so the new focus distance takes effect there.
			profile.depthOfField.settings = settings;
		
		}
	}

}
