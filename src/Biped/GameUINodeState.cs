/*
 * An abstract base for UI node states: subclasses report their node and main menu type, receive
 * the owning menu state, and override the enter, update and exit hooks.
 */
namespace Biped
{
	public abstract class GameUINodeState
	{
		protected GameMenuState curMenuState;

		public virtual bool IsValidate()
		{
			return menuNodeState != MenuUINodeState.Game_NodeState_None && menuNodeState != MenuUINodeState.Game_NodeState_Num;
		}

		public abstract MenuUINodeState menuNodeState { get; }

		public abstract GameMenuType mainMenuType {get;}

		public virtual void SetGameMenuState(GameMenuState state)
		{
			curMenuState = state;
		}

		public virtual void Update(){}

		public virtual void EnterState(){}

		public virtual void ExitState(){}
	}
}
