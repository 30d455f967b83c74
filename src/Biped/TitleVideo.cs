/*
 * Plays a randomly chosen looping attract video once the welcome menu has stayed up for more than
 * idleTitlePlay seconds without a cancel press. seq holds the handle returned by
 * DefaultVideoPlayer, with 0 meaning nothing is playing. Cancel, leaving the welcome menu and the
 * VideoEnd callback all reset the timer and seq and hide the image. Leaving the menu and VideoEnd
 * also free the render texture.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Biped{
	public class TitleVideo : MonoBehaviour
	{
		public float idleTitlePlay = 120f;

		public string url;
		private int seq = 0;
		public List<string> titleVideoList;
		private RenderTexture texture;
		public RawImage image;
		private float idleTime = 0;

		public void Awake()
		{
			image.gameObject.SetActive(false);
		}

		public void Update()
		{
			if(BipedInputControl.isCancel)
			{
				idleTime = 0;
				// Cancel stops playback but keeps the texture for the next play.
				if(seq>0)
				{
					MonoSingleton<DefaultVideoPlayer>.GetInstance().Stop(seq);
					seq = 0;
				}
				image.gameObject.SetActive(false);
				return;
			}

			if(GameMenuManager.GetInstance().IsMenuShow(GameMenuType.Game_Menu_Welcome))
			{
				idleTime += Time.deltaTime;
				if(idleTime > idleTitlePlay)
				{
					if(seq==0 && titleVideoList.Count > 0)
					{
						image.gameObject.SetActive(true);
						if (texture == null)
						{
							texture = new RenderTexture(1920, 1080, 3);
						}

						image.texture = texture;
						image.material = null;

						url = GetRandomVideoUrl();

						seq = MonoSingleton<DefaultVideoPlayer>.GetInstance().DoPlayURLLoop(url, texture, this.VideoEnd,-1);
					}
				}

			}
			else
			{
				idleTime = 0;
				if(seq>0)
				{
					MonoSingleton<DefaultVideoPlayer>.GetInstance().Stop(seq);
					seq = 0;
				}
				image.texture = null;

				if (texture)
				{
					texture.Release();
					Destroy(texture);
				}
				texture = null;
				image.gameObject.SetActive(false);
			}

		}

		private void VideoEnd(GameObject ob, EndReason reason)
		{
			seq = 0;
			idleTime = 0;
			image.gameObject.SetActive(false);
			image.texture = null;
			if (texture)
			{
				texture.Release();
				Destroy(texture);
			}
			texture = null;
		}

		/// <summary>
		/// Random.Range with int arguments excludes its upper bound, so 3 names yield index 0, 1 or
		/// 2. Update calls this only when the list is not empty.
		/// </summary>
		private string GetRandomVideoUrl()
		{
			int length = titleVideoList.Count;
			int nVideoIndex = UnityEngine.Random.Range(0, length);
			string url=Path.Combine(Application.streamingAssetsPath, "Video/"+ titleVideoList[nVideoIndex]);
			return url;
		}
	}
}
