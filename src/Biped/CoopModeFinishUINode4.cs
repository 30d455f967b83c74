/*
 * Binds this UI node to the fourth coop finish menu type.
 */
namespace Biped
{
	public class CoopModeFinishUINode4 : GameUIBaseNode
	{
		public override GameMenuType menuType
		{
			get
			{
				return GameMenuType.Game_Menu_Gaming_Finish_Coop_Node_4;
			}
		}
	}
}
