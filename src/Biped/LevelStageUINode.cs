/*
 * Runs a frame timer for the gameplay stage-info label. StartStageInfoFade resets the elapsed time
 * and starts counting, and Update stops once the time passes fFadeTime seconds. While the label
 * exists, Update writes an empty string to it in either branch; during the fade it does so only
 * when the current sub-level number is above zero.
 */
using UnityEngine;
using UnityEngine.UI;
using Biped.Multiplayer.Photon;
using UnityEngine.SceneManagement;

namespace Biped
{
	public class LevelStageUINode : GameUIBaseNode
	{
		public Text txStageInfo;
		private bool bStartFade;
		/// <summary>
		/// Fade length in seconds; with the default of 5, the fade ends on the first frame whose
		/// accumulated deltaTime exceeds 5.
		/// </summary>
		public float fFadeTime = 5.0f;
		private float fEscTime;
		public override GameMenuType menuType
		{
			get
			{
				return GameMenuType.Game_Menu_Gaming_LevelStage;
			}
		}

		public override void InitMenu()
		{
			base.InitMenu();
		}

		public void Update()
		{
			int nSubLevelNo = GameUIDataUtil.GetInstance().GetCurrentSubLevelNo();
			if (bStartFade)
			{
				fEscTime += Time.deltaTime;
				if (fEscTime > fFadeTime)
				{
					bStartFade = false;
				}
				if (txStageInfo != null && nSubLevelNo > 0)
				{
					txStageInfo.text = "";
				}
			}
			else
			{
				if (txStageInfo != null)
				{
					txStageInfo.text = "";
				}
			}
		}

		protected override void UpdateMenu()
		{
			base.UpdateMenu();
		}

		public void StartStageInfoFade()
		{
			bStartFade = true;
			fEscTime = 0;
		}
	}
}
