using UnityEngine;

namespace Biped
{
    /// <summary>
    /// Implements IParser and holds only the Hot value.
    /// </summary>
    public class HrefParser : IParser
    {
        #region Parsers
        public int Hot
        {
            get;
            set;
        }
        #endregion
    }
}
