/*
 * Stores a serialized list of Vector3 offsets on a component that does no per-frame work itself.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Biped
{
	public class SimpleDisplayTranslate : MonoBehaviour
	{
		public List<Vector3> offsetList = new List<Vector3>();

		void Start()
		{

		}

		void Update()
		{

		}
	}
}
