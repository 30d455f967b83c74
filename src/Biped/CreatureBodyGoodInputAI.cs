using UnityEngine;

namespace Biped {

///<summary>
///creature ai behaviour body part
///</summary>
public class CreatureBodyGoodInputAI {
	/// <summary>
	/// Four slots per counter, one for each value of the state.
	/// </summary>
	public int[] stateActivateFrames = new int[4];
	public int[] stateInactivateFrames = new int[4];
	public HistoryProperty<CreatureGoodInputAIState> stateHistoryProperty = new HistoryProperty<CreatureGoodInputAIState>(3, CreatureGoodInputAIState.IDLE);
	//camera to world transform matrix
	public Quaternion cameraToWorldRotation = Quaternion.identity;
	//world to camera transform matrix
	public Quaternion worldToCameraRotation = Quaternion.identity;
	public CreatureGoodInputAI ai;
	/// <summary>
	/// Two stick inputs, both zero at start.
	/// </summary>
	public Vector2[] sticks = new Vector2[2] {Vector2.zero, Vector2.zero};
	public CreatureGoodInputAIState state {
		get { 
			return this.stateHistoryProperty.Value;
		}
		set { 
			this.stateHistoryProperty.Value  = value;
		}
	}
	public CreatureBodyGoodInputAI(CreatureGoodInputAI cGIAI) {
		ai = cGIAI;
	}
}

}
