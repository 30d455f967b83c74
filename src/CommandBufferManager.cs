/*
 * Keeps one command buffer on the main camera that runs before forward transparent rendering. It
 * clears a temporary float render target bound to _BackDepth and draws every registered renderer
 * into it with the Hidden/BackDepth2Buffer material. Renderers join and leave through the static
 * register methods, and each change re-records the whole buffer from the list. The shared instance
 * is found or created on first use, persists across scene loads in play mode, and rebuilds after
 * every scene load so a new main camera also gets the buffer.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;


    [ExecuteInEditMode]
    public class CommandBufferManager : MonoBehaviour
    {
        private Material drawBackDepth;

        private CommandBuffer mPostEffectMaskBuffer;

        /// <summary>
        /// Renderers drawn into the back-depth target in list order; duplicates are kept, so a
        /// renderer registered twice is drawn twice and one removal drops only its first entry.
        /// </summary>
        private List<Renderer> mIgnoreRenders = new List<Renderer>();


        private int mBackDepthID;
       
        private string bufferName = "SSS Buffer";
        private static CommandBufferManager instance;
        public static CommandBufferManager Instance
        {
            get
            {
                // Destroyed Unity objects compare equal to null, so a destroyed instance leads to
                // a fresh scene search or a new GameObject.
                if (instance == null)
                {
                    CommandBufferManager manager = FindObjectOfType(typeof(CommandBufferManager)) as CommandBufferManager;

                    if (manager == null)
                    {
                        GameObject obj = new GameObject("CommandBufferManager");
                        instance = obj.AddComponent<CommandBufferManager>();
                    }
                    else
                    {
                        instance = manager;
                    }
                }

                return instance;
            }
        }

      

        private void Awake()
        {
            if (Application.isPlaying)
            {
                DontDestroyOnLoad(gameObject);
            }
            BuildBuffer();
        }

        void OnEnable()
        {
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnSceneLoaded;
        }

        void OnDisable()
        {
            UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnSceneLoaded;
        }

        void OnSceneLoaded(UnityEngine.SceneManagement.Scene arg0, UnityEngine.SceneManagement.LoadSceneMode arg1)
        {
            BuildBuffer();
        }

        private void BuildBuffer()
        {
            //shader
            drawBackDepth = new Material(Shader.Find("Hidden/BackDepth2Buffer"));

            //id
            mBackDepthID = Shader.PropertyToID("_BackDepth");

            // The buffer object is created once and re-recorded in place, so a camera that already
            // holds it picks up new contents without being re-added.
            if (mPostEffectMaskBuffer == null)
            {
                mPostEffectMaskBuffer = new CommandBuffer();
                mPostEffectMaskBuffer.name = bufferName;
            }

            //add command buffer
            if (!HasCommandBuffer(Camera.main, CameraEvent.BeforeForwardAlpha, bufferName))
            {
                Camera.main.AddCommandBuffer(CameraEvent.BeforeForwardAlpha, mPostEffectMaskBuffer);
            }

            //build mask buffer
            mPostEffectMaskBuffer.Clear();
            // Target size is read from the screen at recording time, so it follows a resolution
            // change only on the next rebuild.
            mPostEffectMaskBuffer.GetTemporaryRT(mBackDepthID, Screen.width, Screen.height, 16, FilterMode.Bilinear, RenderTextureFormat.RFloat, RenderTextureReadWrite.Default);
            mPostEffectMaskBuffer.SetRenderTarget(mBackDepthID);
            mPostEffectMaskBuffer.ClearRenderTarget(true, true, Color.clear);

            for (int i = 0; i < mIgnoreRenders.Count; i++)
            {
                mPostEffectMaskBuffer.DrawRenderer(mIgnoreRenders[i],drawBackDepth);
            }
        }

        private bool HasCommandBuffer(Camera camera, CameraEvent cEvent, string bufferName)
        {
            // Reporting true for a null camera makes BuildBuffer skip AddCommandBuffer when there
            // is no main camera.
            if (camera == null) return true;

            CommandBuffer[] infosArray = camera.GetCommandBuffers(cEvent);
            foreach (var item in infosArray)
            {
                if (item.name == bufferName)
                {
                    return true;
                }
            }
            return false;
        }

        public static void RegisterRender(Renderer renderer)
        {
            Instance.mIgnoreRenders.Add(renderer);
            Instance.BuildBuffer();
        }
        /// <summary>
        /// Removing an unregistered renderer leaves the list as it was but still rebuilds the
        /// buffer.
        /// </summary>
        public static void DegisterRender(Renderer renderer)
        {
            Instance.mIgnoreRenders.Remove(renderer);
            Instance.BuildBuffer();
        }
    }
