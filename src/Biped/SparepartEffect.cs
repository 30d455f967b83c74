/*
 * Drives a sparepart's visuals from its state: a scale fade when its live type changes, and a
 * colour transition when its colorType changes. RecordUpdate runs last each frame, so both checks
 * compare against the previous frame's values and fire only on a change.
 */
using System;
using UnityEngine;

namespace Biped
{
    public class SparepartEffect : AOIBehaviour
    {
		#region Members
		[NonSerialized]
		public Sparepart sparepart;

		[NonSerialized]
		public SimpleDisplayColorTransition colorTransition;
		[NonSerialized]
		public SimpleDisplayScaleFade scaleFade;
		#endregion

		#region Record
		[NonSerialized]
		public EntityLiveType LiveType;
		[NonSerialized]
		public SparepartColorType colorTypeRecord;
		#endregion


		void Awake()
		{
			sparepart = GetComponent<Sparepart>();

			colorTransition = GetComponentInChildren<SimpleDisplayColorTransition>();
			scaleFade = GetComponentInChildren<SimpleDisplayScaleFade>();
		}

        void Update()
        {
			ScaleUpdate();
			ColorUpdate();
			RecordUpdate();
		}

		void ScaleUpdate()
		{
			if (!scaleFade)
				return;

			if (LiveType == sparepart.status.liveType)
				return;

			// Entering a dead state plays Disappear; any other change of live type plays Appear.
			if (sparepart.status.isDead)
				scaleFade.Disappear();
			else
				scaleFade.Appear();
		}

		void ColorUpdate()
		{
			if (!colorTransition)
				return;

			if (colorTypeRecord == sparepart.colorType)
				return;

			colorTransition.SetColor(Sparepart.COLORS[(int)sparepart.colorType]);
		}

		void RecordUpdate()
		{
			LiveType = sparepart.status.liveType;
			colorTypeRecord = sparepart.colorType;
		}
	}
}
