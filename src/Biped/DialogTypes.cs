/*
 * Declares enums for bubble and overlay dialog alignment, bubble images and fade phases, plus two
 * interfaces. IParser answers with a bool for one regex match inside an InlineText, and IFillData
 * carries position and UV arrays and a Fill(start, end) call that returns an int.
 */
namespace Biped
{
    public enum IconBubbleAlignment
    {
        Right = 0,
        Left
    }

    public enum IconBubbleDialogImage
    {
        Attraction = 0,
        Interaction,
        Arrow,
        None
    }

    public enum OverlayBubbleDialogAlignment
    {
        NONE,
        LEFT,
        MIDDLE,
        RIGHT,
        /// <summary>
        /// COUNT is 4, the number of members before it, NONE included.
        /// </summary>
        COUNT
    }

    public enum SimpleDisplayFadeState
    {
        FADEIN,
        SUSTAIN,
        FADEOUT,
        SLEEP
    }

    public interface IParser
    {
        int Hot { get; set; }

        bool ParsetContent(InlineText text, System.Text.StringBuilder textfiller, System.Text.RegularExpressions.Match data, int matchindex);
    }

    public interface IFillData
    {
        string Tag { get; }
        int ID { get; }
        UnityEngine.Vector3[] pos { get; set; }
        UnityEngine.Vector2[] uv { get; set; }
        bool ignore { get; set; }

        int Fill(UnityEngine.Vector3 start, UnityEngine.Vector3 end);
        int GetFillCnt();
        int GetPositionIdx();
        int GetTagIndex();
    }
}
