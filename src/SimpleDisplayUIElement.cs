/*
 * Animates a screen-space UI marker that follows a world transform through four states: FADEIN,
 * SUSTAIN, FADEOUT and SLEEP. Each frame, Update runs the state transitions, enables or hides the
 * graphics, moves the anchor toward the parent's screen position, eases scale and color toward
 * targets taken from the state, and then advances the per-state timers. Display and Disappear jump
 * straight to FADEIN or FADEOUT, and elapsed time does the rest; SUSTAIN ends on its own only when
 * sustainAutoTag is set. The O and P keys also call Display and Disappear.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using TMPro;

public class SimpleDisplayUIElement : MonoBehaviour
{
	public enum SimpleDisplayUIImageState
	{
		FADEIN,
		SUSTAIN,
		FADEOUT,
		SLEEP
	}
	[Header("Reference")]
	public List<Image> imageList=new List<Image>();
	public List<Text> textList=new List<Text>();
	public RectTransform anchorTrans;
	public Transform parentTrans;
	/// <summary>
	/// Not serialized, so it must be set from code. PositionUpdate uses it whenever the state is
	/// not SLEEP and both anchorTrans and parentTrans are set.
	/// </summary>
	[NonSerialized]
	public Camera cam;
	[Header("State")]
	public bool sustainAutoTag=true;
	public float sustainTime=1;
	public float fadeInTime=0.2f;
	public float fadeOutTime=0.2f;
	[Header("Scale: Fade")]
	public AnimationCurve scaleFadeInCurve=new AnimationCurve();
	public AnimationCurve scaleFadeOutCurve=new AnimationCurve();
	public float scaleCamMultiplierMin=0.5f;
	public float scaleCamMultiplierMax=1;
	public float scaleCamDistMin=4;
	public float scaleCamDistMax=8;
	[Header("Scale: Tremble")]
	public AnimationCurve scaleTrembleCurve=new AnimationCurve();
	public float scaleTrembleTime=0.12f;
	public float scaleTrembleMultiplier=1.25f;
	[NonSerialized]
	public float scaleLerp=0.5f;
	[NonSerialized]
	public float scaleSnap=0.002f;

	[NonSerialized]
	[Header("Color: Base")]
	public float colorLerp=0.2f;
	[Header("Color: Alpha")]
	public AnimationCurve alphaFadeInCurve=new AnimationCurve();
	public AnimationCurve alphaFadeOutCurve=new AnimationCurve();
	[NonSerialized]
	public float alphaLerp=0.5f;
	[NonSerialized]
	public float alphaSnap=0.01f;

	[Header("Scale: Camera")]
	public bool scaleCamTag=false;

	[Header("Position")]
	public Vector2 positionPixelOffset=Vector2.zero;
	[NonSerialized]
	public float positionLerp=0.2f;

	[NonSerialized]
	public HistoryProperty<SimpleDisplayUIImageState> stateProperty=new HistoryProperty<SimpleDisplayUIImageState>(3);
	/// <summary>
	/// Indexed by the enum's integer value. stateActiveTimes holds seconds spent in the current
	/// state and zero for the others; stateInactiveTimes holds seconds since each state was last
	/// current.
	/// </summary>
	[NonSerialized]
	public float[] stateActiveTimes=new float[4];
	[NonSerialized]
	public float[] stateInactiveTimes=new float[4];

	/// <summary>
	/// Starts at 0, so the tremble pulse plays once as soon as ScaleUpdate first runs. Tremble
	/// resets it to replay the pulse.
	/// </summary>
	[NonSerialized]
	float scaleTrembleTimeRuntime;
	[NonSerialized]
	Color colorTarget=Color.white;
	[NonSerialized]
	Color colorRuntime=Color.white;
	public SimpleDisplayUIImageState state
	{
		get
		{
			return stateProperty.Value;
		}
	}
	void Update()
	{
		OnUpdate();
	}
	void OnUpdate()
	{
		// TimeUpdate runs last, so a newly entered state's timer is still zero when the scale and
		// color steps read it on that frame.
		StateUpdate();
		ImageUpdate();
		PositionUpdate();
		ScaleUpdate();
		ColorUpdate();
		TimeUpdate();
		// Keys are checked after all updates, so the resulting state change shows from the next
		// frame.
		if(Input.GetKeyDown(KeyCode.O))
		{
			Display();
			return;
		}
		if(Input.GetKeyDown(KeyCode.P))
		{
			Disappear();
			return;
		}		
	}

	/// <summary>
	/// FADEIN moves to SUSTAIN after fadeInTime, SUSTAIN moves to FADEOUT after sustainTime when
	/// sustainAutoTag is true, and FADEOUT moves to SLEEP after fadeOutTime. SLEEP stays until
	/// Display is called.
	/// </summary>
	void StateUpdate()
	{	
		// State Machine
		if( state == (int)SimpleDisplayUIImageState.FADEIN)
		{
			if(stateActiveTimes[(int)SimpleDisplayUIImageState.FADEIN]>=fadeInTime)
			{
				stateProperty.Value=SimpleDisplayUIImageState.SUSTAIN;
			}
		}
		else if(state == SimpleDisplayUIImageState.SUSTAIN)
		{
			if(sustainAutoTag && stateActiveTimes[(int)SimpleDisplayUIImageState.SUSTAIN]>=sustainTime)
			{
				stateProperty.Value=SimpleDisplayUIImageState.FADEOUT;
			}
		}
		else if(state == SimpleDisplayUIImageState.FADEOUT)
		{
			if(stateActiveTimes[(int)SimpleDisplayUIImageState.FADEOUT]>=fadeOutTime)
			{
				stateProperty.Value=SimpleDisplayUIImageState.SLEEP;
			}
		}	
	}
	void PositionUpdate()
	{
		if(state==SimpleDisplayUIImageState.SLEEP)
			return ;

		if(!anchorTrans || !parentTrans)
			return ;
		Vector3 parentScreenPos=cam.WorldToScreenPoint(parentTrans.position);
		Vector3 targetScreenPos=new Vector3(parentScreenPos.x+positionPixelOffset.x,parentScreenPos.y+positionPixelOffset.y,0);
		// The target is the parent's screen position plus positionPixelOffset, with z set to 0.
		// The anchor covers positionLerp of the remaining distance each frame (0.2 by default), so
		// it trails instead of snapping.
		Vector3 newPos=Vector3.Lerp(anchorTrans.position,targetScreenPos,positionLerp);
		anchorTrans.position=newPos;
	}
	void ScaleUpdate()
	{
		if(state==SimpleDisplayUIImageState.SLEEP)
			return ;
		if(!anchorTrans)
			return ;

		// scale depends on state
		float scaleState=0;
		if(state==(int)SimpleDisplayUIImageState.FADEIN)
		{
			// Progress is clamped to 0..1 before the curve lookup. With fadeInTime 0.2 and 0.1 s
			// elapsed, the curve is read at 0.5.
			scaleState=scaleFadeInCurve.Evaluate(Mathf.Clamp01(stateActiveTimes[(int)SimpleDisplayUIImageState.FADEIN]/fadeInTime));
		}
		else if(state==SimpleDisplayUIImageState.SUSTAIN)
		{
			scaleState=1;
		}
		else if(state==SimpleDisplayUIImageState.FADEOUT)
		{
			scaleState=scaleFadeOutCurve.Evaluate(Mathf.Clamp01(stateActiveTimes[(int)SimpleDisplayUIImageState.FADEOUT]/fadeOutTime));
		}
		else
		{
			scaleState=0;
		}

		// scale depends on camera position
		float scaleCamMultiffier=1;
		if((bool)cam && scaleCamTag)
		{
			// Distance is measured along the camera's forward axis. With the defaults, 6 units
			// gives camState 1-(6-4)/(8-4) = 0.5 and a multiplier of 0.75. At 4 or closer the
			// multiplier is 1, and at 8 or farther it is 0.5.
			float dist=Vector3.Dot(parentTrans.position-cam.transform.position,cam.transform.forward);
			float camState=1-Mathf.Clamp01((dist-scaleCamDistMin)/(scaleCamDistMax-scaleCamDistMin));
			scaleCamMultiffier=Mathf.Lerp(scaleCamMultiplierMin,scaleCamMultiplierMax,camState);
		}

		// scale depends on tremble related to time
		float scaleTremblePositiveOffset=1;
		// Over scaleTrembleTime seconds the offset follows the curve between 1 and
		// scaleTrembleMultiplier, then it stays at 1 until the next Tremble.
		if(scaleTrembleTimeRuntime<scaleTrembleTime)
		{
			scaleTrembleTimeRuntime+=Time.deltaTime;
			float x=(float)scaleTrembleTimeRuntime/(float)scaleTrembleTime;
			scaleTremblePositiveOffset=Mathf.Lerp(1,scaleTrembleMultiplier,scaleTrembleCurve.Evaluate(x));
		}

		// linear combination
		float scaleTarget=scaleState*scaleCamMultiffier*scaleTremblePositiveOffset;
		float scaleRuntime=0;
		// Only x is compared because this method always writes x and y equally. Within scaleSnap
		// the scale jumps to the target, so the easing ends instead of creeping toward it forever.
		if(Mathf.Abs(anchorTrans.localScale.x-scaleTarget)<scaleSnap)
		{
			scaleRuntime=scaleTarget;
		}
		else
		{
			scaleRuntime=Mathf.Lerp(anchorTrans.localScale.x,scaleTarget,scaleLerp);
		}
		anchorTrans.localScale=new Vector3(scaleRuntime,scaleRuntime,1);
	}
	void ColorUpdate()
	{
		if(state==SimpleDisplayUIImageState.SLEEP)
			return ;
		if (imageList.Count == 0 && textList.Count == 0)
		{
			return;
		}

		// RGB moves colorLerp of the way toward colorTarget each frame, so SetColor fades to the
		// new color instead of switching at once.
		Color colorBaseTmp=Color.Lerp(colorRuntime,colorTarget,colorLerp);

		float alphaState=0;
		if(state==(int)SimpleDisplayUIImageState.FADEIN)
		{
			alphaState=alphaFadeInCurve.Evaluate(Mathf.Clamp01(stateActiveTimes[(int)SimpleDisplayUIImageState.FADEIN]/fadeInTime));
		}
		else if(state==SimpleDisplayUIImageState.SUSTAIN)
		{
			alphaState=1;
		}
		else if(state==SimpleDisplayUIImageState.FADEOUT)
		{
			alphaState=alphaFadeOutCurve.Evaluate(Mathf.Clamp01(stateActiveTimes[(int)SimpleDisplayUIImageState.FADEOUT]/fadeOutTime));
		}
		else
		{
			alphaState=0;
		}
		float alphaTarget=alphaState;

		float alphaRuntime=0;
		// Alpha is eased and snapped on its own, the same way as scale, with the state curves
		// setting its target.
		if(Mathf.Abs(colorRuntime.a-alphaTarget)<alphaSnap)
		{
			alphaRuntime=alphaTarget;
		}
		else
		{
			alphaRuntime=Mathf.Lerp(colorRuntime.a,alphaTarget,alphaLerp);
		}

		// colorRuntime carries the eased value across frames, and every image and text is given
		// the same color.
		colorRuntime=new Color(colorBaseTmp.r,colorBaseTmp.g,colorBaseTmp.b,alphaRuntime);
		
		for (int i = 0; i < imageList.Count; i++)
		{
			imageList[i].color = colorRuntime;
		}

		for (int i = 0; i < textList.Count; i++)
		{
			textList[i].color = colorRuntime;
		}
	}

	public void Display()
	{
		stateProperty.Value=SimpleDisplayUIImageState.FADEIN;
	}
	public void Disappear()
	{
		stateProperty.Value=SimpleDisplayUIImageState.FADEOUT;
	}

	public void SetColor(Color c)
	{
		colorTarget=c;
	}
	public void SetText(string s, int i)
	{
		// Out-of-range indices are ignored rather than throwing.
		if(i<0 || i>textList.Count-1)
			return;
		textList[i].text=s;
	}
	public void SetSprite(Sprite s, int i)
	{
		if(i<0 || i>imageList.Count-1)
			return;
		imageList[i].sprite = s;
	}
	
	public void Tremble()
	{
		scaleTrembleTimeRuntime=0;
	}
	
	void ImageUpdate()
	{
	    // Graphics stay enabled in every state except SLEEP, where the scale and color steps stop
	    // running. Checking enabled first skips the write when the state already matches.
	    if (state != SimpleDisplayUIImageState.SLEEP)
	    {
	        for (int i = 0; i < imageList.Count; i++)
	        {
	            if (!imageList[i].enabled)
	            {
	                imageList[i].enabled = true;
	            }
	        }

	        for (int i = 0; i < textList.Count; i++)
	        {
	            if (!textList[i].enabled)
	            {
	                textList[i].enabled = true;
	            }
	        }
	    }
	    else
	    {
	        for (int i = 0; i < imageList.Count; i++)
	        {
	            if(imageList[i].enabled)
	            {
	                imageList[i].enabled = false;
	            }
	        }

	        for (int i = 0; i < textList.Count; i++)
	        {
	            if (textList[i].enabled)
	            {
	                textList[i].enabled = false;
	            }
	        }
	    }
	}

	void TimeUpdate()
	{
		for(int i=0;i<stateInactiveTimes.Length;i++)
		{
			// Example: in SUSTAIN, stateActiveTimes[1] grows by deltaTime while the other three
			// are zeroed, and stateInactiveTimes does the reverse.
			stateInactiveTimes[i]=(int)state==i?0:stateInactiveTimes[i]+Time.deltaTime;
		}
		for(int i=0;i<stateActiveTimes.Length;i++)
		{
			stateActiveTimes[i]=(int)state==i?stateActiveTimes[i]+Time.deltaTime:0;
		}
	}
}
