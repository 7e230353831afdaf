/*
 * Builds a UTF-8 encoding whose preamble is emitted only when isAvecBOM is true.
 */
using System.Text;

namespace GalroVik.FW.Helper
{
    public static class EncodingHelper
    {
        #region Methods

        public static Encoding GetUTF8(bool isAvecBOM)
        {
            return new UTF8Encoding(isAvecBOM);
        }
        #endregion Methods
    }
}
