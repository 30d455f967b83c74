/*
 * Shows the add-player slot of an online room. On each show, its button image uses the
 * circle-confirm sprite when Game.UseCircleToConfirm is set and the default sprite otherwise.
 * AddOnlinePlayer opens the friend list in the Facebook menu.
 */
using Rewired;
using UnityEngine;
using UnityEngine.UI;

namespace Biped
{
    public class OnlineModelPanelAddPlayer : GameUIChildNode
    {
        [SerializeField] private Image m_buttonImage;
        [SerializeField] private Sprite m_defaultSprite;
        [SerializeField] private Sprite m_asiaSprite;

        public override ChildMenuType menuType
        {
            get
            {
                return ChildMenuType.ChildMenu_AddPlayer;
            }
        }

        public override void InitShowMenu()
        {
            base.InitShowMenu();

            if(MonoSingleton<Game>.Instance.UseCircleToConfirm )
            {
                m_buttonImage.sprite = m_asiaSprite;
            }
            else
            {
                m_buttonImage.sprite = m_defaultSprite;
            }
        }

        public void AddOnlinePlayer()
        {
            GameMenuManager.GetInstance().ShowChildMenuByChildType(GameMenuType.Game_Menu_Facebook, ChildMenuType.ChildMenu_FriendList);
        }
    }
}
