using UnityEngine;

namespace Biped
{
    /// <summary>
    /// Implements IParser: holds the Hot value and handles no match.
    /// </summary>
    public class HrefParser : IParser
    {
        #region Parsers
        public int Hot
        {
            get;
            set;
        }

        // Nothing calls the parsers, so no link format is known: the match is left unhandled.
        public bool ParsetContent(InlineText text, System.Text.StringBuilder textfiller, System.Text.RegularExpressions.Match data, int matchindex)
        {
            return false;
        }
        #endregion
    }
}
