/*
 * Holds one tutorial step's text plus two string fields named pivot and frame.
 */
namespace Biped
{
    public struct TutorialStep
    {
        public string tutorialTxt;
        public string pivot;
        public string frame;
    }
}
