using UnityEngine;

namespace Biped {
	/// <summary>
	/// This class has no behaviour yet.
	/// </summary>
	public class CoinBotEffect : MonoBehaviour {
		
		// Use this for initialization
		void Start () {
			
		}
		
		// Update is called once per frame
		void Update () {
			
		}
	}
}
