using UnityEngine;

namespace Biped
{
    /// <summary>
    /// In-game HUD part that is shown while a challenge runs.
    /// </summary>
    public class ChallengeModeUI : MonoBehaviour
    {
        public GameObject panel;

        public void StartUI()
        {
            if (panel)
                panel.SetActive(false);
        }

        public void UpdateMenu()
        {
            if (panel)
                panel.SetActive(ChallengeAreaSystem.currentChallenge != null);
        }
    }
}
