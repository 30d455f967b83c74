/*
 * Reports ChildMenu_FaceBook_Credit as this child node's menu type and adds nothing else.
 */
namespace Biped
{
	public class FaceBookCreditNode : GameUIChildNode
	{
		public override ChildMenuType menuType
		{
			get
			{
				return ChildMenuType.ChildMenu_FaceBook_Credit;
			}
		}
	}
}
