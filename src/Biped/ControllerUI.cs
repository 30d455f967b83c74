/*
 * Each frame, moves two stick images away from their resting positions by the current left and
 * right stick input. The stick vector is scaled by range.
 */
using UnityEngine;
using UnityEngine.UI;
using Biped;

namespace Biped {
public class ControllerUI : MonoBehaviour {
    public Image LStick;
    public Image RStick;
    public float range;
    public CreatureInput input;

    Vector3 lstickPos;
    Vector3 rstickPos;

    // Use this for initialization
    void Start () {
        // The resting positions are captured once, so later offsets never accumulate.
        lstickPos = LStick.rectTransform.localPosition;
        rstickPos = RStick.rectTransform.localPosition;

    }
	
	// Update is called once per frame
	void Update () {
        // For example, a stick at (1, 0) with a range of 20 puts the image 20 units right of its
        // starting position.
        LStick.rectTransform.localPosition = lstickPos + new Vector3(input.LeftStick.x, input.LeftStick.y, 0) * range;
        RStick.rectTransform.localPosition = rstickPos + new Vector3(input.RightStick.x, input.RightStick.y, 0) * range;
    }
}
}
