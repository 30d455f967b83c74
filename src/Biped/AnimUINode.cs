/*
 * Plays a full-screen video with subtitles into a RawImage through a RenderTexture, then moves the
 * game on. InitShowMenu hides the world-space UI object found by Refresh3DWorldObj, picks one of
 * three clips from level progress, and starts DefaultVideoPlayer and SubtitleManager with the same
 * index. UpdateMenu ticks the subtitles each frame. When the player calls EndPlayVideo, the
 * subtitles close, the flow advances according to the game state and the texture is freed.
 * DisposeMenu stops a video that is still running.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using TMPro;

namespace Biped
{
    public class AnimUINode : GameUIBaseNode
    {
        /// <summary>
        /// Cached root object that carries a WorldSpaceObjUINode; it is hidden while the video
        /// plays.
        /// </summary>
        private GameObject obj3dWorld;
        public Camera target;
        public GameObject bg;
        public TextMeshProUGUI subtitle;
        public GameObject player;
        public RawImage image;
        public VideoClip clip;
        bool allowSkip;

        /// <summary>
        /// Handle returned by DoPlayURL. 0 means no video is running, which DisposeMenu checks
        /// before calling Stop.
        /// </summary>
        int videoSeq;
        RenderTexture texture;
        #region override

        public override GameMenuType menuType { get { return GameMenuType.Game_Menu_Anim; } }

        public override void InitShowMenu()
        {
            base.InitShowMenu();
            Refresh3DWorldObj();
            if (obj3dWorld != null)
            {
                obj3dWorld.SetActive(false);
            }

            // Index 0 by default, 2 when the main level was just completed, 1 when the training
            // level was first completed. The training check runs last, so it wins when both hold.
            // The same index also selects the subtitle track.
            string[] res = { "OP01.mp4", "OP02.mp4", "ED01.mp4" };
            int index = GameUIDataUtil.GetInstance().IsMainLevelJustComplete() ? 2 : 0;
            index = GameUIDataUtil.GetInstance().IsTrainingLevelFirstComplete() ? 1 : index;

            string url = System.IO.Path.Combine(Application.streamingAssetsPath, $"Video/{res[index]}");
            player.SetActive(true);

            //https://docs.unity3d.com/ScriptReference/Video.VideoPlayer-url.html
            if (texture == null)
            {
                // The 1920x1080 texture is created once and reused on later shows until
                // EndPlayVideo destroys it.
                texture = new RenderTexture(1920, 1080, 3);
            }
            image.texture = texture;
            image.material = null;
            // EndPlayVideo is passed as the end callback, and the returned handle is kept for
            // DisposeMenu.
            videoSeq = DefaultVideoPlayer.Instance.DoPlayURL(url, texture, EndPlayVideo);
            SubtitleManager.GetInstance().Play(index, subtitle);
        }

        protected override void UpdateMenu()
        {
            SubtitleManager.GetInstance().Tick();
        }

        public void EndPlayVideo(GameObject ob, EndReason reason)
        {
            SubtitleManager.GetInstance().Close();
            player.gameObject.SetActive(false);

            // From the main menu (idle), the store or local room the flow goes to the Facebook menu;
            // anywhere else it raises a level-finish leave event.
            if (GameState.CurState() == EGameState.Idle || GameState.CurState() == EGameState.Store || GameState.CurState() == EGameState.LocalRoom)
            {
                GameMenuManager.GetInstance().SetNodeState(MenuUINodeState.Game_NodeState_Facebook);
            }
            else
            {
                SimpleSingleton<EventManager>.Instance.SendEvent(EEvent.ELeaveGameOp, ELeaveReason.LevelFinish);
            }

            // The texture is released and destroyed, then the references and the handle are
            // cleared. The next InitShowMenu therefore creates a fresh texture, and DisposeMenu
            // does not stop a video that has already finished.
            if (texture)
            {
                texture.Release();
                Destroy(texture);
            }
            image.texture = null;
            texture = null;
            videoSeq = 0;
        }

        #endregion

        #region input

        protected override bool FireInputEvent()
        {
            // Submit is consumed here so it never reaches the base handling while the video plays;
            // other input falls through.
            if (BipedInputControl.isSubmit)
            {
                return true;
            }
            return base.FireInputEvent();
        }
        #endregion

        public override void DisposeMenu()
        {
            base.DisposeMenu();
            if (obj3dWorld != null)
            {
                obj3dWorld.SetActive(false);
            }
            if (videoSeq > 0)
            {
                DefaultVideoPlayer.Instance.Stop(videoSeq);
            }
        }

        /// <summary>
        /// Scans the root objects of every loaded scene, but only while nothing is cached. If
        /// several roots carry WorldSpaceObjUINode, the last one found is kept; child objects are
        /// not searched.
        /// </summary>
        public void Refresh3DWorldObj()
        {

            if (obj3dWorld == null)
            {
                for (int i = 0; i < UnityEngine.SceneManagement.SceneManager.sceneCount; i++)
                {
                    var scene = UnityEngine.SceneManagement.SceneManager.GetSceneAt(i);
                    var roots = scene.GetRootGameObjects();
                    foreach (var v in roots)
                    {
                        var result = v.GetComponent<WorldSpaceObjUINode>();
                        if (result != null)
                        {
                            obj3dWorld = result.gameObject;
                        }
                    }
                }
            }
        }
    }
}
