/*
 * Plays a video from the streaming assets folder into a RenderTexture shown by a RawImage, with
 * DefaultVideoPlayer doing the playback. The field seq holds the handle that DoPlayURLLoop
 * returns. A value above zero means this component started the current playback. It goes back to
 * zero when the end callback fires, when Update sees cancel input, or in StopPlay. The texture is
 * created lazily on enable or on play, and only StopPlay releases and destroys it.
 */
using UnityEngine;
using System.IO;
using UnityEngine.UI;

namespace Biped
{
    public class AutoPlayVideo : MonoBehaviour {

        public RawImage image;
        public string video;
        public int width = 1920;
        public int height = 1080;
        public int depth = 3;
        /// <summary>
        /// Built from width, height and depth on first use; null after StopPlay until the next
        /// OnEnable or PlayVideo.
        /// </summary>
        RenderTexture texture = null;
        float playTime = 0;
        int seq = 0;

        public void OnEnable()
        {
            if (texture == null)
            {
                texture = new RenderTexture(width, height, depth);
                image.texture = texture;
            }
        }

        public void PlayVideo(string url, int loopCnt)
        {
            playTime = Time.realtimeSinceStartup;

            if (texture == null)
            {
                texture = new RenderTexture(width, height, depth);
            }
            image.texture = texture;
            image.material = null;
            Logger.LogInfo("auto play video " + url + " loop:" + loopCnt, null);
            video = Path.Combine(Application.streamingAssetsPath, url);
            // If the player is already busy, only the texture and the video path are updated and
            // seq keeps its old value.
            if (!DefaultVideoPlayer.Instance.IsPlaying())
            {
                seq = DefaultVideoPlayer.Instance.DoPlayURLLoop(video, texture, PlayEnd, loopCnt);
            }
        }

        public void StopPlay()
        {
            if (seq > 0 && DefaultVideoPlayer.isInited)
            {
                DefaultVideoPlayer.Instance.Stop(seq);
                seq = 0;
            }
            image.texture = null;
            if (texture)
            {
                texture.Release();
                Destroy(texture);
            }
            texture = null;
        }

        public int LeftLoopCnt
        {
            get
            {
                if (DefaultVideoPlayer.Instance.playSeq == seq)
                    return DefaultVideoPlayer.Instance.leftLoop;
                return 0;
            }
        }

        public void PlayEnd (GameObject player, EndReason reason)
        {
            seq = 0;
        }

        public void Update()
        {
            if (BipedInputControl.isCancel && seq > 0 && DefaultVideoPlayer.isInited)
            {
                DefaultVideoPlayer.Instance.Stop(seq);
                seq = 0;
            }
        }

        public bool isPlaying
        {
            get { return seq > 0; }
        }

        public void OnDisable()
        {
            if (seq > 0 && DefaultVideoPlayer.isInited)
            {
                DefaultVideoPlayer.Instance.Stop(seq);
            }
        }
    }
}
