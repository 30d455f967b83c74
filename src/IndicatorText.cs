/*
 * Adds a text label to this target's indicator for each viewer in IndicatorViewer.Viewers and
 * shows the string in value. Start runs a coroutine that goes through the viewers in order. For
 * each one it waits until the target has a panel, then builds a Text object under that panel.
 * LateUpdate then moves each label between the panel's OnScreen and OffScreen children when
 * visibility changes, and refreshes its text, scale and rotation. OnEnable and OnDisable show or
 * hide every label created so far.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(IndicatorTarget))]
public class IndicatorText : MonoBehaviour
{
	[Header("User-Assigned Variables")]
	[Tooltip("The custom font used for the distance indicator. If left empty, the default Arial font will be used instead.")]
	public Font CustomFont;

	[Header("Settings")]
	[Tooltip("Does the text show on the On-Screen indicator?")]
	public bool ShowOnScreen = true;
	
	[Tooltip("Does the text show on the Off-Screen indicator?")]
	public bool ShowOffScreen = true;

	[Tooltip("Offset position for the on-screen indicator.")]
	public Vector2 OnScreenPosOffset = new Vector2(0, 65f);

	[Tooltip("Offset position for the off-screen indicator.")]
	public Vector2 OffScreenPosOffset = new Vector2(0, -50f);
	
	[Tooltip("The font size of text.")]
	public int FontSize = 24;

	public string value = "";


	private IndicatorTarget ITarget;
	/// <summary>
	/// These three per-viewer maps are filled together in CreateDistanceTracker. LateUpdate skips
	/// any viewer missing from this map, so it can index the other two directly.
	/// </summary>
	private Dictionary<IndicatorViewer, GameObject> distanceIndicatorDict;
	private Dictionary<IndicatorViewer, Text> distanceTextDict;
	/// <summary>
	/// Holds the side each label was last switched to. A move happens only when panel visibility
	/// disagrees with this flag, so reparenting runs once per change rather than every frame.
	/// </summary>
	private Dictionary<IndicatorViewer, bool> isOnScreenDict;

	
	//Grab the Indicator Target component and create dictionaries.
	protected void Awake ()
	{
		ITarget = GetComponent<IndicatorTarget> ();
		distanceIndicatorDict = new Dictionary<IndicatorViewer, GameObject>();
		distanceTextDict = new Dictionary<IndicatorViewer, Text> ();
		isOnScreenDict = new Dictionary<IndicatorViewer, bool> ();
	}

	
	//Wait for the Indicator Panel to be active before creating the distance tracker GameObject.
	protected void Start ()
	{
		StartCoroutine (CoCreateDistanceTracker ());
	}

	protected void OnEnable()
	{
		// Awake has already created the dictionary, but on the first enable it is still empty, so
		// this loop only acts on later re-enables.
		foreach (KeyValuePair<IndicatorViewer, GameObject> distanceIndicator in distanceIndicatorDict)
		{
			if (distanceIndicator.Value) 
				distanceIndicator.Value.SetActive (true);	
		}
	}
	protected void OnDisable()
	{
		foreach (KeyValuePair<IndicatorViewer, GameObject> distanceIndicator in distanceIndicatorDict)
		{
			if (distanceIndicator.Value) 
				distanceIndicator.Value.SetActive(false);	
		}
	}
	//Each frame, update the values of the distance indicator, and localize its position if the IndicatorPanel switches between the On-Screen and Off-Screen parents.
	protected void LateUpdate ()
	{
		for (int i = 0; i < IndicatorViewer.Viewers.Count; i++) 
		{
			IndicatorViewer viewer = IndicatorViewer.Viewers [i];
			GameObject distanceIndicator;
			if (!distanceIndicatorDict.TryGetValue (viewer, out distanceIndicator))
				continue;
			IndicatorPanel panel = ITarget.IndicatorPanel (viewer);

			if (ShowOnScreen || ShowOffScreen) 
			{
				if (panel != null && distanceIndicator != null) 
				{
					// Example: the flag is true and the panel stops being visible while OffScreen
					// is set. The second branch then moves the label under OffScreen at
					// OffScreenPosOffset (0, -50) and sets the flag to false. On later frames
					// neither branch matches until the panel is visible again.
					if (panel.isVisable && panel.OnScreen != null && !isOnScreenDict[viewer]) 
					{
						if (ShowOnScreen) 
						{
							distanceIndicator.SetActive(true);
							distanceIndicator.transform.SetParent (panel.OnScreen.transform);
							distanceIndicator.transform.localPosition = OnScreenPosOffset;
						} 
						else 
						{
							// The label is hidden, but the flag still flips so that a later change
							// back to off-screen is still detected.
							distanceIndicator.SetActive(false);
						}
						
						isOnScreenDict[viewer] = true;
					}
					else if (!panel.isVisable && panel.OffScreen != null && isOnScreenDict[viewer]) 
					{
						if (ShowOffScreen) 
						{
							distanceIndicator.SetActive(true);
							distanceIndicator.transform.SetParent (panel.OffScreen.transform);
							distanceIndicator.transform.localPosition = OffScreenPosOffset;
						} 
						else 
						{
							distanceIndicator.SetActive(false);
						}

						isOnScreenDict[viewer] = false;
					}
					
					// This runs every frame whether or not a switch happened, so a new value
					// appears on the next LateUpdate.
					distanceTextDict[viewer].text = value;
					// Resets scale and world rotation after reparenting, so the text is not skewed
					// by the parent's transform.
					distanceIndicator.transform.localScale = Vector3.one;
					distanceIndicator.transform.rotation = Quaternion.identity;
				}
			}
		}
	}

	IEnumerator CoCreateDistanceTracker ()
	{
		for (int i = 0; i < IndicatorViewer.Viewers.Count; i++) 
		{
			IndicatorViewer viewer = IndicatorViewer.Viewers[i];
			IndicatorPanel IPanel = ITarget.IndicatorPanel(viewer);

			// A single coroutine handles all viewers in turn, so a viewer without a panel holds up
			// label creation for every viewer after it.
			while (IPanel == null)
			{
				IPanel = ITarget.IndicatorPanel(viewer);
				yield return null;
			}

			CreateDistanceTracker(viewer);
		}
	}
	
	void CreateDistanceTracker (IndicatorViewer viewer)
	{
		IndicatorPanel panel = ITarget.IndicatorPanel (viewer);

		GameObject distanceTracker = new GameObject ("DistanceTrackerIndicator");
		distanceTracker.layer = 16;

		// The label is parented to whichever child matches the current visibility; if that child
		// is missing, it falls back to the panel itself.
		if (panel.isVisable && panel.OnScreen != null) 
		{
			distanceTracker.transform.SetParent (panel.OnScreen.transform);
		}
		else if (!panel.isVisable && panel.OffScreen != null) 
		{
			distanceTracker.transform.SetParent (panel.OffScreen.transform);
		}
		else 
		{
			distanceTracker.transform.SetParent (panel.transform);
		}
		
		// The label starts at the on-screen offset and is flagged on-screen below. If the panel is
		// off-screen with an OffScreen child, the next LateUpdate's second branch moves it there.
		distanceTracker.transform.localPosition = OnScreenPosOffset;
		distanceTracker.transform.localScale = Vector3.one;
			
		Text distanceText = distanceTracker.AddComponent<Text> ();
		distanceText.alignment = TextAnchor.MiddleCenter;
		distanceText.horizontalOverflow = HorizontalWrapMode.Overflow;
		distanceText.verticalOverflow = VerticalWrapMode.Overflow;
		distanceText.fontSize = FontSize;
		
		// If no font is assigned, the built-in Arial resource is used.
		distanceText.font = CustomFont != null ? CustomFont : Resources.GetBuiltinResource<Font> ("Arial.ttf");
											
		distanceTracker.AddComponent<Shadow>();

		distanceIndicatorDict [viewer] = distanceTracker;
		distanceTextDict [viewer] = distanceText;
		isOnScreenDict [viewer] = true;		
	}
	
}
