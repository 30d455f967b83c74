/*
 * Drives the in-world prompt for one interactable object through the states NONE, ATTRACTION,
 * INTERACTION, ATTACH and DONE. InteractiveUISystem calls DoRangeTick on the object nearest a
 * player and DoOutRangeTick on the others, once per tick. Transitions come from the limb counts on
 * the attraction and interaction attach materials and, while attached, from an IProgress found on
 * progressTrans. A pooled IconBubbleDialog from DialogSystem shows the text and icon for the
 * current state. A rim highlight is pulsed through per-renderer property blocks.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
	public class InteractiveUI : EntityLogicComponent
	{
		public Transform graphicsRoot;

		public Gradient rimGradient;

		public AnimationCurve rimPowerCurve;

		/// <summary>
		/// Length in seconds of one highlight cycle; ShowHightLight divides elapsed time by it to
		/// sample rimGradient and rimPowerCurve.
		/// </summary>
		public float time;

		[Header("Basic")]
		public float distance = 3f;

		[Header("Highlight")]
		public bool highLightTag = true;

		/// <summary>
		/// Seconds accumulated while highlighting; HideHighLight resets it so the next cycle starts
		/// at the beginning of the gradient.
		/// </summary>
		private float timer;

		[Header("Attract")]
		public IconBubbleDialogImage attractionIcon;

		public string attractionTxt = "";

		public Transform attractionTrans;

		public IconBubbleAlignment attractAlignment;

		public Vector2 attractOffset = Vector2.zero;

		public CreatureAttachMaterial attractionMat;

		/// <summary>
		/// Consulted only when attractionMat is null; any entry with a limb attached counts as
		/// attracted.
		/// </summary>
		public List<CreatureAttachMaterial> attractionMatList = new List<CreatureAttachMaterial>();

		[Header("Interact")]
		public IconBubbleDialogImage interactIcon;

		public string interactTxt = "";

		public Transform interactTrans;

		public IconBubbleAlignment interactAlignment;

		public Vector2 interactOffset = Vector2.zero;

		public CreatureAttachMaterial interactMat;

		public List<CreatureAttachMaterial> interactMatList = new List<CreatureAttachMaterial>();

		[Header("Attached")]
		public Transform progressTrans;

		public IconBubbleDialogImage attachedIcon;

		public string attachedTxt = "";

		public IconBubbleAlignment attachedAlignment;

		[Header("Done")]
		public bool interactAfterDone;

		/// <summary>
		/// Only used together with interactAfterDone: it clears the done latch so the progress
		/// provider can complete the interaction again.
		/// </summary>
		public bool progressAfterDone;

		public string resetAttractionTxt = "";

		public string resetInteractTxt = "";

		public string resetAttachTxt = "";

		private IProgress progressProvider;

		private Renderer[] renderers;

		/// <summary>
		/// Parallel to renderers: entry i is the block written to renderers[i].
		/// </summary>
		private List<MaterialPropertyBlock> propertyBlocks = new List<MaterialPropertyBlock>();

		private InteractiveUIState state;

		private static int RimColorID = Shader.PropertyToID("_RimColor");

		private static int RimPowerID = Shader.PropertyToID("_RimPower");

		/// <summary>
		/// Starts as transparent black, which differs from Color.black, and prevPower starts at 0
		/// rather than 1, so the first reset in SetRimParameter is written rather than skipped.
		/// </summary>
		private Color prevColor = new Color(0f, 0f, 0f, 0f);

		[System.NonSerialized]
		public IconBubbleDialog dialog;

		private float prevPower;

		/// <summary>
		/// Latch set on the first finish; while it is set, a finished provider cannot move ATTACH
		/// into DONE again.
		/// </summary>
		private bool done;

		public override EntityComponentType ComponentType
		{
			get
			{
				return EntityComponentType.ECT_InteractiveUI;
			}
		}

		/// <summary>
		/// Returns the dialog to the pool as soon as the object leaves the area of interest, so
		/// DoRangeTick must request a new one later.
		/// </summary>
		public override void UpdateAOIFlag(bool flag)
		{
			base.UpdateAOIFlag(flag);
			if (!aoiActive && (bool)dialog)
			{
				DialogSystem.Instance.Reclaim(dialog);
				dialog = null;
			}
		}

		private void OnDisable()
		{
			EnableRimLight(false);
			if ((bool)dialog)
			{
				DialogSystem.Instance.Reclaim(dialog);
				dialog = null;
			}
		}

		/// <summary>
		/// Missing references are only logged and Awake carries on. interactTrans falls back to
		/// attractionTrans, so interaction anchors on the attraction point unless it is set.
		/// </summary>
		private void Awake()
		{
			if (graphicsRoot == null)
			{
				graphicsRoot = base.transform;
			}
			if (interactTrans == null)
			{
				interactTrans = attractionTrans;
			}
			if (attractionTrans == null)
			{
				Logger.LogError("Attraction Trans could not be null " + base.gameObject, base.gameObject);
			}
			if (attractionMat == null && attractionMatList.Count == 0)
			{
				Logger.LogError("CreatureAttachMaterial missing on InteractiveUI " + base.gameObject, base.gameObject);
			}
			if (interactMat == null && interactMatList.Count == 0)
			{
				Logger.LogError("CreatureAttachMaterial missing on InteractiveUI " + base.gameObject, base.gameObject);
			}
			if (progressTrans != null)
			{
				progressProvider = progressTrans.GetComponent<IProgress>();
				if (progressProvider == null)
				{
					Logger.LogError("Can not find IProgress on " + progressTrans, base.gameObject);
				}
			}
			// Every renderer under graphicsRoot gets its own property block, so rim values apply
			// per object. The keyword is enabled on the shared material, which affects all
			// renderers that use that material.
			renderers = graphicsRoot.GetComponentsInChildren<Renderer>();
			for (int i = 0; i < renderers.Length; i++)
			{
				MaterialPropertyBlock materialPropertyBlock = new MaterialPropertyBlock();
				renderers[i].SetPropertyBlock(materialPropertyBlock);
				propertyBlocks.Add(materialPropertyBlock);
				renderers[i].sharedMaterial.EnableKeyword("_RIMLIGHT");
			}
		}

		private void ShowHightLight()
		{
			timer += Time.deltaTime;
			// Example: time 2 and timer 5 give Repeat 1 and t 0.5, the middle of the gradient and
			// the curve.
			float t = Mathf.Repeat(timer, time) / time;
			Color rimColor = rimGradient.Evaluate(t);
			float rimPower = rimPowerCurve.Evaluate(t);
			SetRimParameter(rimColor, rimPower);
		}

		private void SetRimParameter(Color rimColor, float rimPower)
		{
			// Skips the renderer writes when neither value has changed since the last call.
			if (!(prevColor == rimColor) || prevPower != rimPower)
			{
				prevColor = rimColor;
				prevPower = rimPower;
				for (int i = 0; i < renderers.Length; i++)
				{
					propertyBlocks[i].SetVector(RimColorID, rimColor);
					propertyBlocks[i].SetFloat(RimPowerID, rimPower);
					renderers[i].SetPropertyBlock(propertyBlocks[i]);
				}
			}
		}

		private void EnableRimLight(bool enable)
		{
			// Only the disable path acts, writing black with power 1; the pulsing highlight comes
			// from ShowHightLight.
			if (!enable)
			{
				SetRimParameter(Color.black, 1f);
			}
		}

		private void HideHighLight()
		{
			EnableRimLight(false);
			timer = 0f;
		}

		private bool IsInteracted()
		{
			// A single material takes precedence over the list; with neither, the object never
			// counts as interacted.
			if (interactMat != null)
			{
				return interactMat.limbCount > 0;
			}
			if (interactMatList.Count > 0)
			{
				bool result = false;
				for (int i = 0; i < interactMatList.Count; i++)
				{
					if (interactMatList[i].limbCount > 0)
					{
						result = true;
						break;
					}
				}
				return result;
			}
			return false;
		}

		private bool IsAttracted()
		{
			if (attractionMat != null)
			{
				return attractionMat.limbCount > 0;
			}
			if (attractionMatList.Count > 0)
			{
				bool result = false;
				for (int i = 0; i < attractionMatList.Count; i++)
				{
					if (attractionMatList[i].limbCount > 0)
					{
						result = true;
						break;
					}
				}
				return result;
			}
			return false;
		}

		/// <summary>
		/// A finished interaction keeps DONE when the player leaves range, and every other state
		/// falls back to NONE. The dialog is reclaimed in every case.
		/// </summary>
		public void DoOutRangeTick()
		{
			if (state != InteractiveUIState.DONE)
			{
				state = InteractiveUIState.NONE;
				if (highLightTag)
				{
					HideHighLight();
				}
			}
			if ((bool)dialog)
			{
				DialogSystem.Instance.Reclaim(dialog);
				dialog = null;
			}
		}

		private void UpdateAttractDialog()
		{
			if ((bool)dialog)
			{
				dialog.SetAnchorTransform(attractionTrans);
				dialog.SetOffset(attractOffset);
				dialog.SetImage(attractionIcon);
				dialog.SetText(attractionTxt);
				dialog.SetAlignment(attractAlignment);
				// Sets progress to -1; the interact and attach views leave progress as it was.
				dialog.SetProgress(-1f);
			}
		}

		private void UpdateInteractDialog()
		{
			if ((bool)dialog)
			{
				dialog.SetAnchorTransform(interactTrans);
				dialog.SetOffset(interactOffset);
				dialog.SetImage(interactIcon);
				dialog.SetText(interactTxt);
				dialog.SetAlignment(interactAlignment);
			}
		}

		private void UpdateDoneDialog()
		{
			if ((bool)dialog)
			{
				// Blanks the text only; the anchor, icon and alignment stay as they were.
				dialog.SetText("");
			}
		}

		private void UpdateAttachDialog()
		{
			if ((bool)dialog)
			{
				// Shares the interaction anchor and offset, swapping only the icon, text and
				// alignment.
				dialog.SetAnchorTransform(interactTrans);
				dialog.SetOffset(interactOffset);
				dialog.SetImage(attachedIcon);
				dialog.SetText(attachedTxt);
				dialog.SetAlignment(attachedAlignment);
			}
		}

		/// <summary>
		/// NONE always becomes ATTRACTION on the first range tick and requests a dialog from the
		/// pool if none is held.
		/// </summary>
		public void DoRangeTick()
		{
			switch (state)
			{
			case InteractiveUIState.NONE:
				if (highLightTag)
				{
					HideHighLight();
				}
				state = InteractiveUIState.ATTRACTION;
				if (!dialog)
				{
					dialog = DialogSystem.Instance.Require<IconBubbleDialog>();
				}
				if ((bool)dialog)
				{
					UpdateAttractDialog();
					dialog.Show();
				}
				break;
			case InteractiveUIState.ATTRACTION:
				if (highLightTag)
				{
					HideHighLight();
				}
				// The dialog can be missing here after a reclaim, such as one from UpdateAOIFlag,
				// or when Require returned none.
				if (!dialog)
				{
					dialog = DialogSystem.Instance.Require<IconBubbleDialog>();
					UpdateAttractDialog();
					if ((bool)dialog)
					{
						dialog.Show();
					}
				}
				if (IsAttracted())
				{
					state = InteractiveUIState.INTERACTION;
					UpdateInteractDialog();
				}
				break;
			case InteractiveUIState.INTERACTION:
				if (highLightTag)
				{
					ShowHightLight();
				}
				if (IsInteracted())
				{
					state = InteractiveUIState.ATTACH;
					UpdateAttachDialog();
				}
				// Both checks run in order. If a limb leaves the attraction material in the same
				// tick that interaction starts, the state ends up in ATTRACTION.
				if (!IsAttracted())
				{
					state = InteractiveUIState.ATTRACTION;
					UpdateAttractDialog();
				}
				break;
			case InteractiveUIState.ATTACH:
				if (highLightTag)
				{
					ShowHightLight();
				}
				if (!IsInteracted())
				{
					state = InteractiveUIState.INTERACTION;
					UpdateInteractDialog();
				}
				// Progress is pushed only while attached. Because this runs after the check above,
				// a finish seen in the same tick that a limb lets go still moves to DONE.
				if (progressProvider != null)
				{
					dialog.SetProgress(progressProvider.GetProgress());
					if (progressProvider.IsFinished() && !done)
					{
						state = InteractiveUIState.DONE;
						done = true;
					}
				}
				break;
			case InteractiveUIState.DONE:
				if (highLightTag)
				{
					HideHighLight();
				}
				// Example: with interactAfterDone and progressAfterDone both true, the next range
				// tick starts again at NONE and the provider can trigger DONE once more.
				if (interactAfterDone)
				{
					state = InteractiveUIState.NONE;
					attractionTxt = resetAttractionTxt;
					interactTxt = resetInteractTxt;
					attachedTxt = resetAttachTxt;
					UpdateDoneDialog();
					if (progressAfterDone)
					{
						done = false;
					}
				}
				else if ((bool)dialog)
				{
					DialogSystem.Instance.Reclaim(dialog);
					dialog = null;
				}
				break;
			}
		}
	}
}
