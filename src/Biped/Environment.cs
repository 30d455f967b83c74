/*
 * Holds a list of named fog and rain presets and blends the active fog and rain toward a newly
 * chosen preset over that preset's blendTime. ActiveFogConfig, ActiveRainConfig, their by-name
 * variants and RestoreFogConfig each pick a target and start a timer. Update then advances the
 * blends and pushes the fog into RenderSettings and into each listed camera's post-processing fog.
 * It also hands the rain settings to the rain system and swaps the skybox. Awake sets up shadow
 * quality variables whose change callbacks write straight to QualitySettings, and the live
 * instance is reachable through the static I.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.PostProcessing;


namespace Biped
{
	/// <summary>
	/// A fog preset. Colour, start, end, mode and density go to RenderSettings, and the rest go to
	/// the post-processing fog model. blendTime is the number of seconds a switch to this preset
	/// takes.
	/// </summary>
	[System.Serializable]
	public struct FogConfig
	{
		public bool distanceFog;
		public bool excludeFarPixels;
		public bool useRadialDistance;
		public bool heightFog;
		public Color fogColor;
		public float fogHeight;
		public bool autoFogHeight;
		public float cameraFogHeightOffset;
		public float fogStart;
		public float fogEnd;
		public float fogDensity;
		public FogMode fogMode;
		public float heightDensity;
		public float startDistance;
		public float blendTime;

		/// <summary>
		/// Booleans and fogMode snap to the target at once, while colours, distances and densities
		/// are blended. blendTime is not copied here.
		/// </summary>
		public void Lerp(FogConfig source, FogConfig target, float mix)
		{
			distanceFog = target.distanceFog;
			excludeFarPixels = target.excludeFarPixels;
			useRadialDistance = target.useRadialDistance;
			heightFog = target.heightFog;
			fogColor = Color.Lerp(source.fogColor, target.fogColor, mix);
			fogHeight = Mathf.Lerp(source.fogHeight, target.fogHeight, mix);
			autoFogHeight = target.autoFogHeight;
			cameraFogHeightOffset = Mathf.Lerp(source.cameraFogHeightOffset, target.cameraFogHeightOffset, mix);
			startDistance = Mathf.Lerp(source.startDistance, target.startDistance, mix);
			fogStart = Mathf.Lerp(source.fogStart, target.fogStart, mix);
			fogEnd = Mathf.Lerp(source.fogEnd, target.fogEnd, mix);
			fogDensity = Mathf.Lerp(source.fogDensity, target.fogDensity, mix);
			heightDensity = Mathf.Lerp(source.heightDensity, target.heightDensity, mix);
			fogMode = target.fogMode;
		}
	}

	[System.Serializable]
	public class EnvironmentConfig
	{
		public string name;
		public FogConfig fogConfig;
		public RainConfig rainConfig;
	}
	
	public class Environment : MonoBehaviour
	{
		public static Environment I; 
	
		public ShadowConfig shadowConfig;

		/// <summary>
		/// The far clip the virtual camera blends toward, or -1 while no override is set.
		/// </summary>
		public float CameraFarClipPlaneOverride = -1f;

		public Material skybox;
		public RainConfig rainConfig;
	
		/// <summary>
		/// Holds -1 until a rain preset is activated, so the first activation of any index counts
		/// as a change.
		/// </summary>
		private int currentActiveRainIndex = -1;
		private float rainBlendTimer;

		private RainConfig sourceRainConfig;
		private RainConfig targetRainConfig;
		public int initEnvironment;

		[Header("Override Fog Low Settings")]
		public bool overrideFog;
		/// <summary>
		/// The fog applied every frame. Blends write into it, and it can also be edited in the
		/// Inspector.
		/// </summary>
		public FogConfig currentFogConfig;
		public bool customShadowConfig = true;
		/// <summary>
		/// Seconds left in the fog blend. It can end slightly below zero after the last frame, and
		/// that remainder is added to the next blend's length.
		/// </summary>
		private float blendTimer;
		/// <summary>
		/// Holds -1 until a fog preset is activated. OnEnable doesn't set it, so activating
		/// initEnvironment after OnEnable still starts a blend.
		/// </summary>
		private int currentActiveIndex = -1;
		/// <summary>
		/// The virtual camera's far clip at the moment an override began, used as the start of the
		/// far clip blend.
		/// </summary>
		private float cameraPrevFarClip;
		private FogConfig sourceFogConfig;
		private FogConfig targetFogConfig;
		private LightProbes lightProbes;
		public bool updateGI = true;
		public float overrideFogStart = 30f;
		public float overrideFogEnd = 100f;
		public List<EnvironmentConfig> environmentConfigs;

		#region
		Cinemachine.CinemachineBrain m_CinemachineBrain;
		Cinemachine.CinemachineVirtualCamera vCamera;

		#endregion


		void Awake()
		{
			I = this;
			if (customShadowConfig)
			{
				InitShadowQuality();
			}
			
			m_CinemachineBrain = FindObjectOfType<Cinemachine.CinemachineBrain>();
		}

		void OnDestroy()
		{
			I = null;
		}
	
		/// <summary>
		/// Each of these callbacks copies the changed variable's value into shadowConfig and then
		/// into QualitySettings.
		/// </summary>
		void shadowCascadeDelegate(ConfigVar var)
		{
			shadowConfig.shadowCascades = shadowConfig.shadowCascadeVar.IntValue;
			QualitySettings.shadowCascades = shadowConfig.shadowCascades;
		}

		void shadowDistanceDelegate(ConfigVar var)
		{
			shadowConfig.shadowDistance = shadowConfig.shadowDistanceVar.FloatValue;
			QualitySettings.shadowDistance = shadowConfig.shadowDistance;
		}

		void shadowResolutionDelegate(ConfigVar var)
		{
			var val = shadowConfig.shadowResolutionVar.IntValue;
			// The integer is cast back to the ShadowResolution enum, mirroring the int cast used
			// when the variable is created.
			shadowConfig.shadowResolution = (ShadowResolution) val;
			QualitySettings.shadowResolution = shadowConfig.shadowResolution;
		}
	
		void InitShadowQuality()
		{
			// Each variable starts from the value already in shadowConfig and points at the
			// matching callback, which applies later changes.
			shadowConfig.shadowCascadeVar = new ConfigVar("shadow.cascade", shadowConfig.shadowCascades, "shadowCascade", ConfigVar.Flags.None, shadowCascadeDelegate);
			shadowConfig.shadowDistanceVar = new ConfigVar("shadow.distance", shadowConfig.shadowDistance, "shadowDistance", ConfigVar.Flags.None, shadowDistanceDelegate);
			shadowConfig.shadowResolutionVar = new ConfigVar("shadow.resolution", (int)shadowConfig.shadowResolution, "shadowResolution", ConfigVar.Flags.None, shadowResolutionDelegate);
		}

		public void SetShadowQuality()
		{
			// Zero cascades is read as unset. In that case shadowConfig adopts the current
			// QualitySettings values, so the writes below leave them unchanged.
			if (shadowConfig.shadowCascades == 0)
			{
				shadowConfig.shadowCascades = QualitySettings.shadowCascades;
				shadowConfig.shadowDistance = QualitySettings.shadowDistance;
				shadowConfig.shadowResolution = QualitySettings.shadowResolution;
				
			}
			QualitySettings.shadowCascades = shadowConfig.shadowCascades;
			QualitySettings.shadowDistance = shadowConfig.shadowDistance;
			QualitySettings.shadowResolution = shadowConfig.shadowResolution;
		}
		
		public void Start()
		{
			// Captured once so that UpdateSkybox can restore these probes after a skybox swap.
			lightProbes = LightmapSettings.lightProbes;
		}
		
		public void ActiveFogConfig(int index, float cameraFarPlane = 0f)
		{
			// An index at or past the list's length is ignored, and so is the preset already
			// active.
			if (environmentConfigs.Count <= index)
			{
				return;
			}
			if (currentActiveIndex == index)
			{
				return;
			}
			sourceFogConfig = currentFogConfig;
			var config = environmentConfigs[index];
			targetFogConfig = config.fogConfig;
			currentActiveIndex = index;
			// With no blend running, the timer becomes the new blendTime. Mid-blend, the time left
			// is subtracted: with 0.5 s left and a new blendTime of 2, the timer becomes 1.5, so
			// mix starts at 0.25 from the partly blended source. A result of zero or less applies
			// the target at once.
			blendTimer = targetFogConfig.blendTime - blendTimer;
			if (blendTimer <= 0)
			{
				currentFogConfig = targetFogConfig;
			}

			// A positive far plane records the active virtual camera's current far clip, so
			// UpdateEnvironment can ease it toward the override using the same mix as the fog.
			// Otherwise vCamera is cleared and the far clip isn't touched.
			if (cameraFarPlane > 0)
			{
				CameraFarClipPlaneOverride = cameraFarPlane;
				vCamera = (Cinemachine.CinemachineVirtualCamera)m_CinemachineBrain.ActiveVirtualCamera.VirtualCameraGameObject.GetComponent(typeof(Cinemachine.CinemachineVirtualCamera));
				cameraPrevFarClip = vCamera.m_Lens.FarClipPlane;
			}
			else
				vCamera = null;
		}

		public void RestoreFogConfig()
		{
			if (environmentConfigs.Count <= initEnvironment)
			{
				return;
			}
			if (currentActiveIndex == initEnvironment)
			{
				return;
			}
			sourceFogConfig = currentFogConfig;
			var config = environmentConfigs[initEnvironment];
			targetFogConfig = config.fogConfig;
			currentActiveIndex = initEnvironment;
			blendTimer = targetFogConfig.blendTime - blendTimer;
			if (blendTimer <= 0)
			{
				currentFogConfig = targetFogConfig;
			}
			// Returns to initEnvironment with the same timer rule as ActiveFogConfig, then drops
			// the far clip override and resets the active virtual camera. vCamera is then cleared
			// so UpdateEnvironment leaves the far clip alone.
			CameraFarClipPlaneOverride = -1;
			
			vCamera = (Cinemachine.CinemachineVirtualCamera)m_CinemachineBrain.ActiveVirtualCamera.VirtualCameraGameObject.GetComponent(typeof(Cinemachine.CinemachineVirtualCamera));
			vCamera.ResetCameraSettings();
			vCamera = null;
		}
	
		void UpdateEnvironment()
		{
			if (blendTimer > 0)
			{
				blendTimer -= Time.deltaTime;
				// mix rises from 0 to 1 over blendTime: with blendTime 2 and 0.5 s elapsed, the
				// timer is 1.5 and mix is 0.25. On the last frame the timer can go negative and
				// push mix past 1, but Mathf.Lerp and Color.Lerp clamp it, so the blend lands
				// exactly on the target.
				float mix = 1.0f - blendTimer / environmentConfigs[currentActiveIndex].fogConfig.blendTime;

				currentFogConfig.Lerp(sourceFogConfig, targetFogConfig, mix);
				
				if (vCamera != null)
				{
					vCamera.m_Lens.FarClipPlane = Mathf.Lerp(cameraPrevFarClip, CameraFarClipPlaneOverride,mix);
				}
			}

			if (rainBlendTimer > 0)
			{
				rainBlendTimer -= Time.deltaTime;
				// Follows the same timing rule as the fog blend, using the active rain preset's
				// blendTime.
				float mix = 1.0f - rainBlendTimer / environmentConfigs[currentActiveRainIndex].rainConfig.blendTime;

				rainConfig.Lerp(sourceRainConfig, targetRainConfig, mix);
			}
		}
	
		public void ActiveFogConfigByName(string name)
		{
			for (int i = 0; i < environmentConfigs.Count; i++)
			{
				// The first preset with a matching name wins, and no match does nothing. The far
				// plane argument stays 0, so no far clip blend starts.
				if (environmentConfigs[i].name == name)
				{
					ActiveFogConfig(i);
					return;
				}
			}
		}
	
		public void ActiveRainConfig(int index)
		{
			if (environmentConfigs.Count <= index)
			{
				return;
			}
			if (currentActiveRainIndex == index)
			{
				return;
			}
			sourceRainConfig = rainConfig;
			var config = environmentConfigs[index];
			targetRainConfig = config.rainConfig;
			currentActiveRainIndex = index;
			// Uses the same timer rule as ActiveFogConfig: the time left in a running rain blend
			// is subtracted from the new blendTime.
			rainBlendTimer = targetRainConfig.blendTime - rainBlendTimer;
			if (rainBlendTimer <= 0)
			{
				rainConfig = targetRainConfig;
			}
		}
	
		public void ActiveRainConfigByName(string name)
		{
			for (int i = 0; i < environmentConfigs.Count; i++)
			{
				if (environmentConfigs[i].name == name)
				{
					ActiveRainConfig(i);
					return;
				}
			}
		}
	
		void OnEnable()
		{
			if (environmentConfigs.Count <= initEnvironment)
			{
				return;
			}
			
			// EnvironmentConfig is a class, so this writes the override into the stored preset
			// itself. Later switches back to initEnvironment also use these start and end values.
			if (overrideFog)
			{
				var config = environmentConfigs[initEnvironment];
				config.fogConfig.fogStart = overrideFogStart;
				config.fogConfig.fogEnd = overrideFogEnd;
			}
			// The starting preset is applied at once, with no blend.
			currentFogConfig = environmentConfigs[initEnvironment].fogConfig;
			rainConfig = environmentConfigs[initEnvironment].rainConfig;
		}
	
		void SetFog(Camera c, ref FogConfig fogConfig)
		{
			float currentHeight = fogConfig.fogHeight;
		
			var postProcessingBehaviour = c.GetComponent<PostProcessingBehaviour>();
			if (postProcessingBehaviour == null || postProcessingBehaviour.profile == null)
			{
				return;
			}
			var fog = postProcessingBehaviour.profile.fog;
		
			if (fog == null)
			{
				return;
			}
		
			// Built fresh on each call, so any fog model settings not set here take their default
			// values.
			var settings = new FogModel.Settings
			{
				distanceFog = fogConfig.distanceFog,
				excludeSkybox = fogConfig.excludeFarPixels,
				useRadialDistance = fogConfig.useRadialDistance,
				heightFog = fogConfig.heightFog,
			};

			if (fogConfig.autoFogHeight)
			{
				// The height follows the camera: at y 12 with an offset of -5, the fog height is
				// 7.
				currentHeight = c.transform.position.y + fogConfig.cameraFogHeightOffset;
			}
		
			if (fog != null)
			{
				settings.height = currentHeight;
			}
			settings.heightDensity = fogConfig.heightDensity;
			settings.startDistance = fogConfig.startDistance;
			fog.settings = settings;
		}

		public void ApplyFogConfig(FogConfig fogConfig)
		{
			// fill the unity default fog settings
			RenderSettings.fogColor = fogConfig.fogColor;
			RenderSettings.fogStartDistance = fogConfig.fogStart;
			RenderSettings.fogEndDistance = fogConfig.fogEnd;
			RenderSettings.fogMode = fogConfig.fogMode;
			RenderSettings.fogDensity = fogConfig.fogDensity;
			// RenderSettings fog is always set. The per-camera post fog is set only when a level
			// is loaded and a camera config exists.
			if (Level.CurLevel == null)
			{
				return;
			}

			var cameraConfig = ECS.Current.GetGlobalComponent(GlobalComponentType.GCT_CameraConfig) as CameraConfig;
			if (cameraConfig == null)
			{
				return;
			}
		
			foreach (var cam in cameraConfig.cameras)
			{
				SetFog(cam.thisCamera, ref fogConfig);
			}
		}

		/// <summary>
		/// The blend advances first, so the values applied below are this frame's.
		/// </summary>
		public void Update()
		{
			UpdateEnvironment();	
			ApplyFogConfig(currentFogConfig);
			ApplyRainConfig(rainConfig);
			UpdateSkybox();
		}

		public void UpdateSkybox()
		{
			// The skybox is swapped only by the instance in the active scene and only when it
			// differs. The GI update and probe restore therefore run once per change rather than
			// every frame.
			if (RenderSettings.skybox != skybox && gameObject.scene == UnityEngine.SceneManagement.SceneManager.GetActiveScene())
			{
				RenderSettings.skybox = skybox;
				if(updateGI)
					DynamicGI.UpdateEnvironment();
				if(lightProbes != null)
					LightmapSettings.lightProbes = lightProbes;
			}
		}
	
		public void ApplyRainConfig(RainConfig currentRainConfig)
		{
			// Nothing is applied when no rain system instance exists.
			RainSystem rainSystem = RainSystem.Instance;
			if (rainSystem)
			{
				rainSystem.SetRainConfig(currentRainConfig);
			}
		}
	}
}
