/*
 * Binds this UI node to the first coop finish menu type.
 */
namespace Biped
{
	public class CoopModeFinishUINode1 : GameUIBaseNode
	{
		public override GameMenuType menuType
		{
			get
			{
				return GameMenuType.Game_Menu_Gaming_Finish_Coop_Node_1;
			}
		}
	}
}
