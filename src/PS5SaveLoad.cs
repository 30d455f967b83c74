/*
 * Empty component that declares no fields or methods.
 */
using Biped;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine;

public class PS5SaveLoad : MonoBehaviour
{
}
