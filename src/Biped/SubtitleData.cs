/*
 * Holds one subtitle line's text and its start and end times.
 */
namespace Biped
{
    public struct SubtitleData
    {
        public string txt;

        public float startSec;

        public float endSec;
    }
}
