/*
 * Reports Game_Menu_FaceBook_Confirm_Panel as this node's menu type and adds nothing else.
 */
namespace Biped
{
	public class FaceBookConfirmPanelNode : GameUIBaseNode
	{
		public override GameMenuType menuType
		{
			get
			{
				return GameMenuType.Game_Menu_FaceBook_Confirm_Panel;
			}
		}
	}
}
