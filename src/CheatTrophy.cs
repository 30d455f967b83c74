/*
 * Holds a panel and a button prefab for the inspector.
 */
using Biped;
using UnityEngine;
using UnityEngine.UI;

public class CheatTrophy : MonoBehaviour
{
	[SerializeField]
	private GameObject m_Panel;

	[SerializeField]
	private Button m_ButtonPrefab;
}
