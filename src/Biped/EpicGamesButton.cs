using Code.EOS;
using Epic.OnlineServices.Auth;

namespace Biped
{
    /// <summary>
    /// Options button that signs in to Epic Online Services with the Steam account; an account not
    /// linked yet is linked on the way (EOSSDK.Login).
    /// </summary>
    public class EpicGamesButton : GameUIChildNode
    {
        public override ChildMenuType menuType
        {
            get
            {
                return ChildMenuType.ChildMenu_EpicGamesButton;
            }
        }

        public void OnClick()
        {
            EOSSDK.Login(LoginCredentialType.ExternalAuth);
        }
    }
}
