/*
 * Keeps a single selection over the active child Buttons of this object, ignoring any that carry a
 * SimpleLobbyRoomItem. Init gathers the active buttons and all buttons, inactive ones included,
 * and hooks mouse enter and exit handlers so hovering moves the selection. Refresh re-reads the
 * active buttons and marks only the one at selectNum as selected. MarkDirty defers the next Init
 * until a GetButton, select or hover call. The group also refreshes on enable and, while enabled,
 * on every ENavChange event.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Biped
{
	public class ButtonGroup : MonoBehaviour
	{
		private void Start()
		{
			this.Init();
		}

		/// <summary>
		/// Returns null when no buttons have been gathered, or when index is at or past the number
		/// of active buttons.
		/// </summary>
		public Button GetButton(int index)
		{
			if (this.dirty)
			{
				this.Init();
				this.dirty = false;
			}
			if (this.buttons == null)
			{
				return null;
			}
			if (index < this.buttons.Length)
			{
				return this.buttons[index];
			}
			return null;
		}

		/// <summary>
		/// Maps a position among the active buttons to the same button's position in buttonAll,
		/// which also counts inactive ones. For example, with B0 and B2 active out of B0, B1, B2,
		/// index 1 yields 2. The result is 0 when index is out of range or no match is found.
		/// </summary>
		public int GetButtonIndex(int index)
		{
			if (index < this.buttons.Length)
			{
				for (int i = 0; i < this.buttonAll.Length; i++)
				{
					if (this.buttonAll[i] == this.buttons[index])
					{
						return i;
					}
				}
			}
			return 0;
		}

		public void SetSelectIndex(int index)
		{
			// The index is stored without clamping; if it is out of range, Refresh deselects every
			// button.
			this.selectNum = index;
			if (this.dirty)
			{
				this.Init();
				this.dirty = false;
			}
			this.Refresh();
		}

		public void SelectUp()
		{
			if (this.dirty)
			{
				this.Init();
				this.dirty = false;
			}
			// The sound plays only when moving up is still possible. At the top, the decrement
			// below is undone by the clamp, so 0 becomes -1 and then 0 again.
			if (this.selectNum > 0)
			{
				MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Select_Vertical", base.gameObject);
			}
			this.selectNum--;
			this.selectNum = Mathf.Clamp(this.selectNum, 0, this.buttons.Length - 1);
			this.Refresh();
		}

		public void SyncSelect(int index)
		{
			if (this.dirty)
			{
				this.Init();
				this.dirty = false;
			}
			if (this.buttons == null)
			{
				return;
			}
			int clampedIndex = Mathf.Clamp(index, 0, this.buttons.Length - 1);
			// Unlike SelectUp and SelectDown, a refresh happens only when the selection really
			// changes. No sound plays when the new index is the last button.
			if (clampedIndex != this.selectNum)
			{
				if (clampedIndex < this.buttons.Length - 1)
				{
					MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Select_Vertical", base.gameObject);
				}
				this.selectNum = clampedIndex;
				this.Refresh();
			}
		}

		public void SelectDown()
		{
			if (this.dirty)
			{
				this.Init();
				this.dirty = false;
			}
			// This mirrors SelectUp: the sound plays only when there is a button below. At the
			// bottom, the clamp pulls selectNum back to the last index.
			if (this.selectNum < this.buttons.Length - 1)
			{
				MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Select_Vertical", base.gameObject);
			}
			this.selectNum++;
			this.selectNum = Mathf.Clamp(this.selectNum, 0, this.buttons.Length - 1);
			this.Refresh();
		}

		public void Refresh()
		{
			// Re-reading the children here picks up buttons that were activated or hidden since
			// Init, so selectNum always indexes the current active list.
			this.buttons = base.GetComponentsInChildren<Button>(false);
			this.buttons = (from x in this.buttons
			where x != null && x.GetComponent<SimpleLobbyRoomItem>() == null
			select x).ToArray<Button>();
			if (this.buttons == null || this.buttons.Length <= 0)
			{
				return;
			}
			for (int i = 0; i < this.buttons.Length; i++)
			{
				if (!(this.buttons[i] == null))
				{
					if (i == this.selectNum)
					{
						this.buttons[i].Select();
						this.buttons[i].OnSelect(null);
					}
					else
					{
						// Calling the handlers directly puts every other button into its
						// deselected state, whether or not the event system had it selected.
						this.buttons[i].OnDeselect(null);
					}
				}
			}
		}

		public void Init()
		{
			this.buttons = base.GetComponentsInChildren<Button>(false);
			this.buttons = (from x in this.buttons
			where x != null && x.GetComponent<SimpleLobbyRoomItem>() == null
			select x).ToArray<Button>();
			// buttonAll includes inactive children, so buttons that become visible later already
			// have hover listeners.
			this.buttonAll = base.GetComponentsInChildren<Button>(true);
			this.buttonAll = (from x in this.buttonAll
			where x != null && x.GetComponent<SimpleLobbyRoomItem>() == null
			select x).ToArray<Button>();
			// Buttons that already carry a UIEventListener are skipped, so repeated Init calls do
			// not subscribe twice.
			this.RegisterEvents();
			this.hasInit = true;
		}

		/// <summary>
		/// This only unsubscribes the handlers and leaves the listener components in place. Before
		/// any Init it does nothing.
		/// </summary>
		public void RemoveEvents()
		{
			if (this.hasInit)
			{
				for (int i = 0; i < this.buttonAll.Length; i++)
				{
					if (this.buttonAll[i].GetComponent<UIEventListener>() != null)
					{
						UIEventListener listener = this.buttonAll[i].gameObject.GetComponent<UIEventListener>();
						listener.OnMouseEnter -= this.OnMouseEnter;
						listener.OnMouseExit -= this.OnMouseExit;
					}
				}
			}
		}

		private void RegisterEvents()
		{
			for (int i = 0; i < this.buttonAll.Length; i++)
			{
				if (this.buttonAll[i].GetComponent<UIEventListener>() == null)
				{
					UIEventListener listener = this.buttonAll[i].gameObject.AddComponent<UIEventListener>();
					if (listener)
					{
						listener.OnMouseEnter += this.OnMouseEnter;
						listener.OnMouseExit += this.OnMouseExit;
					}
				}
			}
		}

		private void OnMouseExit(object sender)
		{
			GameObject buttonObject = (GameObject)sender;
			if (buttonObject)
			{
				// Leaving any button clears the shared interactButton, even when another button
				// was the one stored there.
				BipedInputControl.interactButton = null;
			}
		}

		private void OnMouseEnter(object sender)
		{
			if (this.dirty)
			{
				this.Init();
				this.dirty = false;
			}
			GameObject buttonObject = (GameObject)sender;
			if (buttonObject)
			{
				if (buttonObject.activeInHierarchy)
				{
					MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Select_Vertical", buttonObject);
				}
				Button button = buttonObject.GetComponent<Button>();
				// A hovered button that is not in the active list leaves selectNum unchanged, but
				// Refresh still runs.
				for (int i = 0; i < this.buttons.Length; i++)
				{
					if (button == this.buttons[i])
					{
						BipedInputControl.interactButton = button.gameObject;
						this.selectNum = i;
						break;
					}
				}
			}
			this.Refresh();
		}

		public void MarkDirty()
		{
			this.dirty = true;
		}

		private void OnEnable()
		{
			SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ENavChange, new OnEventDelegate(this.OnChangeNav), false);
			// Init must come before Refresh so the button arrays exist before selection is
			// applied.
			this.Init();
			this.Refresh();
		}

		private void OnDisable()
		{
			SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.ENavChange, new OnEventDelegate(this.OnChangeNav));
		}

		public void OnChangeNav(object sender)
		{
			this.Refresh();
		}

		/// <summary>
		/// Counts buttonAll, inactive buttons included, rather than the active list used for
		/// selection. The count is 0 before Init.
		/// </summary>
		public int GetButtonsLength()
		{
			int result = 0;
			if (this.buttonAll != null)
			{
				result = this.buttonAll.Length;
			}
			return result;
		}

		private Button[] buttons;

		private Button[] buttonAll;

		/// <summary>
		/// This is a position in the active buttons array, not in buttonAll.
		/// </summary>
		public int selectNum;

		private bool hasInit;

		private bool dirty;
	}
}
