namespace Biped
{
    /// <summary>
    /// A panel of the social screen that takes the input while it has the focus.
    /// </summary>
    public interface IManageInput
    {
        void SetAsSelected();
        void SetAsUnselected();
        /// <summary>
        /// Returns true when the input was used.
        /// </summary>
        bool FireInputEvent();
    }

    public static class MenuEventsHandler
    {
        /// <summary>
        /// True while a level started from the level editor is played, so its end goes back to
        /// the editor.
        /// </summary>
        public static bool m_isComingBackFromGame;
    }

    /// <summary>
    /// Why a video stopped; passed to the video-end callbacks (PlayDelegate).
    /// </summary>
    public enum EndReason
    {
        Finish,
    }

    /// <summary>
    /// Sound groups; a UI sound passes its value as the delay argument of
    /// SoundManager.PlaySoundEffect, as the other UI confirm sounds pass 2.
    /// </summary>
    public enum ESOUND_LAYERMASK
    {
        UI = 2,
    }
}
