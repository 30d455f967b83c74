/*
 * Builds a column of toggle buttons for turning scene content and network behaviour on and off at
 * runtime, each bound to a handler that receives the toggle's bool. Init creates the fixed buttons
 * once, while RefreshButtonSections rebuilds one button per Section object on enable and on every
 * scene load. Several handlers search the scene once and cache what they find in the list and
 * component fields, and OnSceneLoaded clears those caches so the next toggle searches the new
 * scene. Some handlers ignore the bool and act on every press, such as the ones that disable one
 * object per click.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using TMPro;
using Biped;
using Biped.Multiplayer.Photon;
using System;
using System.Linq;
using Biped.GameCmd;
using UnityEngine.UI;
using UnityEngine.PostProcessing;

public class CheatOptimizer : MonoBehaviour
{
	[SerializeField]
	private ToggleButton m_ButtonPrefab;

	private PostProcessingBehaviour m_PostProcessingBehaviour;

	private RainSystem m_RainSystem;

	private OutlineSystem m_OutlineSystem;

	private GrassSystem m_GrassSystem;

	private List<Light> m_Ligts = new List<Light>();

	private List<GameObject> m_Trees = new List<GameObject>();

	private List<GameObject> m_Stones = new List<GameObject>();

	private List<ParticleSystem> m_ParticleSystem = new List<ParticleSystem>();

	private List<ToggleButton> buttons = new List<ToggleButton>();

	private List<Rigidbody> m_rbInGame = new List<Rigidbody>();

	/// <summary>
	/// Searched by name on every access; the toggles that use it keep the result in their own cache
	/// fields.
	/// </summary>
	private GameObject MainCamera => GameObject.Find("AllRoundCamera");

	/// <summary>
	/// OnEnable runs before Start, so section buttons are built once there and rebuilt when Init
	/// calls RefreshButtonSections again.
	/// </summary>
	private void Start()
	{
		SceneManager.sceneLoaded += OnSceneLoaded;
		Init();
	}

	private void OnEnable()
	{
		RefreshButtonSections();
	}

	private void OnDestroy()
	{
		SceneManager.sceneLoaded -= OnSceneLoaded;
	}

	private void Init()
	{
		// Return values are not kept, so these fixed buttons are not in the buttons list and
		// survive section refreshes.
		CreateButton(ReconnectPhoton);
		CreateButton(AwaitServicePhoton);
		CreateButton(ToggleTrees);
		CreateButton(ToggleGrass);
		CreateButton(ToggleLights);
		CreateButton(ToggleShadows);
		CreateButton(ToggleParticles);
		CreateButton(ToggleParticlesOne);
		CreateButton(ToggleStones);
		CreateButton(DisableRecPackets);
		CreateButton(ClearWaterShader);
		CreateButton(ClearWaterfall);
		CreateButton(RemoveNormalMaps);
		CreateButton(SendForFriends);
		CreateButton(DefferedJoinRoom);
		// Lambdas get an explicit label because their generated method name would otherwise become
		// the button text.
		CreateButton((bool isEnable) => DisableObjects(isEnable, "FX_Broken"), "FX_Broken");
		CreateButton((bool isEnable) => DisableObjects(isEnable, "FX_Coins_Appear"), "FX_Coins_Appear");
		CreateButton((bool isEnable) => DisableObjects(isEnable, "FX_LevelRiver_waterfall03"), "FX_LevelRiver_waterfall03");
		CreateButton((bool isEnable) => DisableObjects(isEnable, "doorBig_platform"), "doorBig_platform");
		CreateButton((bool isEnable) => DisableObjects(isEnable, "Rock_6_6"), "Rock_6_6");
		CreateButton(RainSys);
		CreateButton(PostEffects);
		CreateButton(RigidBody);
		CreateButton(RigidBodyOne);
		CreateButton(WaterFallOne);
		CreateButton(Joints);
		CreateButton(KickPlayer);
		RefreshButtonSections();
	}

	private void KickPlayer(bool arg0)
	{
		MonoSingleton<PhotonClient>.Instance.KickPlayer(PS5WebAPI.Kick.Game);
	}

	/// <summary>
	/// Kept in a field so the same delegate can later be unsubscribed.
	/// </summary>
	private Action joinLobbyHandler;

	private void DefferedJoinRoom(bool arg0)
	{
		// Removing the previous handler first keeps repeated presses from stacking several
		// subscriptions.
		PhotonClient.OnJoinLobby -= joinLobbyHandler;
		joinLobbyHandler = () =>
		{
			DefferedInvite("3143580511108591909");
		};
		PhotonClient.OnJoinLobby += joinLobbyHandler;
	}

	private void DefferedInvite(string roomName)
	{
		Logger.LogInfo($"qwe DefferedInvite");
		// The handler unsubscribes itself, so the join fires on the first lobby join only.
		PhotonClient.OnJoinLobby -= joinLobbyHandler;
		JoinRoom(roomName);
	}

	static void JoinRoom(string roomName)
	{
		Logger.LogInfo($"qwe Joing Room:" + roomName);
		// ulong.Parse throws if the room name is not a plain unsigned number.
		EventManager.Instance.SendEvent(EEvent.ELobbyJoinRequest, new LobbyJoinRequest() { m_LobbyID = ulong.Parse(roomName), m_IDFriend = 1L });
	}

	private void SendForFriends(bool arg0)
	{
		EventManager.Instance.SendEvent(EEvent.EForInviteFriends, null);
	}

	private void RainSys(bool arg0)
	{
		var rainSystems = GameObject.FindObjectsOfType<RainSystem>(true);
		foreach (var rs in rainSystems)
		{
			Destroy(rs);
		}
	}

	private void WaterFallOne(bool arg0)
	{
		// For each match, looks under its first child and deactivates only the first active
		// grandchild, so each press removes one more; GetChild(0) throws when a match has no
		// children.
		foreach (var obj in FindObjectsOfType<GameObject>(true).Where(obj => obj.name.IndexOf("FX_LevelRiver_waterfall03", StringComparison.OrdinalIgnoreCase) >= 0))
		{
			Transform perent = obj.transform.GetChild(0);
			for (int i = 0; i < perent.transform.childCount; i++)
			{
				Transform child = perent.transform.GetChild(i);
				if (child.gameObject.activeSelf == true)
				{
					child.gameObject.SetActive(false);
					Debug.Log("Disable Waterfall:" + child.gameObject.name);
					break;
				}
			}
		}
	}

	private void ReconnectPhoton(bool arg0)
	{
		MonoSingleton<PhotonClient>.GetInstance().Disconnect();
	}

	private void AwaitServicePhoton(bool arg0)
	{
	    MonoSingleton<PhotonClient>.GetInstance().AwaitServiceLoop = !arg0;
	}

	/// <summary>
	/// Only section buttons are in the list, so this clears and recreates them without touching the
	/// fixed buttons.
	/// </summary>
	private void RefreshButtonSections()
	{
		foreach (var button in buttons)
		{
			button.onValueChanged.RemoveAllListeners();
			Destroy(button.gameObject);
		}
		buttons.Clear();
		Section[] sections = GameObject.FindObjectsOfType<Section>(true);
		foreach (var section in sections)
		{
			// Each lambda captures its own section, so every button toggles the section it was
			// made for.
			var btn = CreateButton((bool isEnable) => section.gameObject.SetActive(isEnable), section.gameObject.name);
			if (section.isActive == false)
			{
				var Newcolors = btn.colors;
				Color newColor = new Color(100, 100, 100, 0.5f);
				Newcolors.selectedColor = newColor;
				Newcolors.normalColor = newColor;
				btn.colors = Newcolors;
			}
			if (section.gameObject.activeInHierarchy == false)
			{
				var Newcolors = btn.colors;
				Color newColor = new Color(50, 10, 50, 0.5f);
				Newcolors.selectedColor = newColor;
				Newcolors.normalColor = newColor;
				btn.colors = Newcolors;
			}
			buttons.Add(btn);
		}
	}


	private void RigidBody(bool isEnable)
	{
		// Bodies are collected only while the cache is empty; a true toggle clears isKinematic on
		// all cached bodies, and false sets it on them.
		if (m_rbInGame.Count == 0)
		{
			var rbs = GameObject.FindObjectsOfType<Rigidbody>(true);
			foreach (var rb in rbs)
			{
				if (rb.isKinematic == false)
				{
					m_rbInGame.Add(rb);
				}
			}
		}
		Debug.Log($"RB Analyze:{m_rbInGame.Count}{isEnable}");
		foreach (var rb in m_rbInGame)
		{
			rb.isKinematic = !isEnable;
		}
	}

	private void RigidBodyOne(bool isEnable)
	{
		// Makes the first non-kinematic body kinematic and returns, one body per press.
		var rbs = GameObject.FindObjectsOfType<Rigidbody>(true);
		foreach (var rb in rbs)
		{
			if (rb.isKinematic == false)
			{
				rb.isKinematic = true;
				Debug.Log("Info item RB disable:" + rb.gameObject.name);
				return;
			}
		}
	}

private void ToggleParticlesOne(bool isEnable)
{
    // Disables the first particle object active in the hierarchy and logs it with two levels of
    // parents, one per press.
    ParticleSystem[] particles = GameObject.FindObjectsOfType<ParticleSystem>(true);
    foreach (var particle in particles)
    {
        if (particle.gameObject.activeInHierarchy == true)
        {
            particle.gameObject.SetActive(false);

            Transform parent = particle.transform.parent;

            Transform parentParent = null;

            if (parent != null)
            {
                parentParent = parent.parent;
            }

            Debug.Log("Particles disable:" + particle.gameObject.name + " parent:" + parent?.name + " parent2:" + parentParent?.name);
            break;
        }
    }
}
			   
	public void ToggleParticles(bool show)
	{
		if (m_ParticleSystem.Count == 0)
		{
			// Without the include-inactive flag only active systems are found, but keeping them
			// cached lets a later true toggle show them again.
			m_ParticleSystem = GameObject.FindObjectsOfType<ParticleSystem>().ToList();
		}

		foreach (var ps in m_ParticleSystem)
	        {
            ps.gameObject.SetActive(show);
        }
	}

	private void Joints(bool isEnable)
    {
		ConfigurableJoint[] joints = GameObject.FindObjectsOfType<ConfigurableJoint>(true);
		foreach (var js in joints)
		{
			// Only joints on objects that also carry a Rigidbody are changed; true makes that body
			// non-kinematic.
			if (js.GetComponent<Rigidbody>() != null)
				js.GetComponent<Rigidbody>().isKinematic = !isEnable;
		}
	}

	private void PostEffects(bool arg0)
	{
		GameObject go = GameObject.Find("AllRoundCamera");
		if (go != null)
			go.GetComponent<PostProcessingBehaviour>().enabled = arg0;

	}

	private delegate UnityEngine.Event EventDelegate();

	private void DisableObjects(bool arg0, string findString)
	{
		// Case-insensitive substring match that includes inactive objects, so a true toggle can
		// reactivate what a false one hid.
		var goes = GameObject.FindObjectsOfType<GameObject>(true).Where(obj => obj.name.IndexOf(findString, StringComparison.OrdinalIgnoreCase) >= 0);

		foreach (var obj in goes)
		{
			obj.SetActive(arg0);
		}
	}

	private void RemoveNormalMaps(bool arg0)
	{
		var mrs = GameObject.FindObjectsOfType<MeshRenderer>();
		foreach (var mr in mrs)
		{
			// Reading material gives each renderer its own material instance, so the texture is
			// cleared only on that renderer.
			var mat = mr.material;
			if (mat.HasProperty("_BumpMap"))
			{
				mat.SetTexture("_BumpMap", null);
				Debug.Log("RemoveNormalMaps:" + mr.gameObject.name);
			}
		}
	}

	private void ClearWaterfall(bool arg0)
	{
		var transforms =
			GameObject.FindObjectsOfType<Transform>()
			.Where(obj => obj.name.IndexOf("fx", StringComparison.OrdinalIgnoreCase) >= 0 && obj.name.IndexOf("waterFall", StringComparison.OrdinalIgnoreCase) >= 0);

		// Count() runs the query once and the loop runs it again.
		Debug.Log(string.Format("Count WaterFall:{0}", transforms.Count()));
		foreach (var obj in transforms)
		{
			obj.gameObject.SetActive(false);
		}
	}

	private void ClearWaterShader(bool arg0)
	{
		var mrs = GameObject.FindObjectsOfType<MeshRenderer>();
		foreach (var mr in mrs)
		{
			var mat = mr.material;
			// Matches by shader name prefix and swaps in the built-in Standard shader.
			if (mat.shader.name.StartsWith("StylizedWater/Desktop") || mat.shader.name.StartsWith("Shader Forge/Water"))
			{
				mat.shader = Shader.Find("Standard");
			}
		}
	}

	/// <summary>
	/// Static so it can be read without a reference to this component; a toggle set to true makes
	/// it false.
	/// </summary>
	public static bool IsDisableRecPackets { get; private set; }
	private void DisableRecPackets(bool isEnableRecPackets)
	{
		IsDisableRecPackets = !isEnableRecPackets;
	}

	private ToggleButton CreateButton(UnityAction<bool> func, string addText = "")
	{
		var button = Instantiate(m_ButtonPrefab, transform);
		button.onValueChanged.AddListener(func);
		// A method group's label is its method name, for example "ToggleTrees".
		button.GetComponentInChildren<TMP_Text>().text = addText.Length > 0 ? addText : func.Method.Name;
		return button;
	}

	/// <summary>
	/// Resets every cache so the next toggle searches the newly loaded scene, then rebuilds the
	/// section buttons for it.
	/// </summary>
	private void OnSceneLoaded(Scene arg0, LoadSceneMode arg1)
	{
		m_PostProcessingBehaviour = null;
		m_RainSystem = null;
		m_OutlineSystem = null;
		m_GrassSystem = null;
		m_Ligts.Clear();
		m_Trees.Clear();
		m_Stones.Clear();
		m_ParticleSystem.Clear();
		m_rbInGame.Clear();

		RefreshButtonSections();
	}

	public void ToggleTrees(bool show)
	{
		// Names are matched case-sensitively against the lower and capitalised forms; the list is
		// filled only while empty.
		if (m_Trees.Count == 0)
		{
			foreach (GameObject go in (GameObject[])FindObjectsOfType(typeof(GameObject)))
			{
				if (go.name.Contains("tree") || go.name.Contains("leaf") || go.name.Contains("Tree") || go.name.Contains("Leaf"))
				{
					m_Trees.Add(go);
					go.SetActive(false);
				}
			}
		}
		else
		{
			foreach (GameObject tree in m_Trees)
			{
				tree.SetActive(show);
			}
		}
	}

	public void ToggleStones(bool show)
	{
		if (m_Stones.Count == 0)
		{
			foreach (GameObject go in (GameObject[])FindObjectsOfType(typeof(GameObject)))
			{
				if (go.name.Contains("stone") || go.name.Contains("Stone"))
				{
					m_Stones.Add(go);
					go.SetActive(false);
				}
			}
		}
		else
		{
			foreach (GameObject stone in m_Stones)
			{
				stone.SetActive(show);
			}
		}
	}

	public void ToggleGrass(bool show)
	{
		if (m_GrassSystem == null)
		{
			m_GrassSystem = FindObjectOfType<GrassSystem>();
		}
		m_GrassSystem.gameObject.SetActive(show);
	}

	public void ToggleLights(bool show)
	{
		// Shares the light cache with ToggleShadows; this one touches every light except
		// directional ones.
		if (m_Ligts.Count == 0)
		{
			m_Ligts = GameObject.FindObjectsOfType<Light>().ToList();
		}

		foreach (var light in m_Ligts)
		{
			if(light.type != LightType.Directional)
				light.enabled = show;
		}
	}

	 public void ToggleShadows(bool show)
	{
        if (m_Ligts.Count == 0)
        {
            m_Ligts = GameObject.FindObjectsOfType<Light>().ToList();
        }

        foreach (var light in m_Ligts)
        {
		    // Only directional lights change, switching between hard shadows and none.
		    if(light.type == LightType.Directional)
				light.shadows = show ? LightShadows.Hard : LightShadows.None;
        }
	}

	/// <summary>
	/// The component is fetched once and kept until the next scene load resets the field.
	/// </summary>
	public void TogglePostProccess(bool show)
	{
		if (m_PostProcessingBehaviour == null)
		{
			m_PostProcessingBehaviour = MainCamera.GetComponent<PostProcessingBehaviour>();
		}
		m_PostProcessingBehaviour.enabled = show;
	}

	public void ToggleOutline(bool show)
	{
		if (m_OutlineSystem == null)
		{
			m_OutlineSystem = MainCamera.GetComponent<OutlineSystem>();
		}
		m_OutlineSystem.enabled = show;
	}

	public void ToggleRain(bool show)
	{
		if (m_RainSystem == null)
		{
			m_RainSystem = MainCamera.GetComponent<RainSystem>();
		}
		m_RainSystem.enabled = show;
	}
}
