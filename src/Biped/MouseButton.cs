/*
 * Shows the child Button only while display is true and the last active controller is not a
 * joystick. It re-checks on enable, on each display change and on every controller-type change
 * event.
 */
using Rewired;
using UnityEngine;
using UnityEngine.UI;

namespace Biped;

public class MouseButton : MonoBehaviour
{
  private Button button;
  private bool _display = true;

  public bool display
  {
    get => this._display;
    set
    {
      this._display = value;
      this.Refresh();
    }
  }

  private void Awake() => this.button = this.GetComponentInChildren<Button>();

  private void OnEnable()
  {
    // Registered here and removed in OnDisable, so a disabled button ignores controller changes.
    SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.EControllerTypeChange, new OnEventDelegate(this.ChangeMode), false);
    this.Refresh();
  }

  private void OnDisable()
  {
    SimpleSingleton<EventManager>.Instance.RemoveEvent(EEvent.EControllerTypeChange, new OnEventDelegate(this.ChangeMode));
  }

  private void ChangeMode(object ev) => this.Refresh();

  private void Refresh()
  {
    if (!(this.button != null))
      return;
    this.button.gameObject.SetActive(this.display && MonoSingleton<BipedInputControl>.GetInstance().lastActiveControllerType != ControllerType.Joystick);
  }
}
