/*
 * Binds this UI node to the third coop finish menu type.
 */
namespace Biped
{
	public class CoopModeFinishUINode3 : GameUIBaseNode
	{
		public override GameMenuType menuType
		{
			get
			{
				return GameMenuType.Game_Menu_Gaming_Finish_Coop_Node_3;
			}
		}
	}
}
