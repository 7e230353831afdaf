/*
 * Parses a double by trying a fixed list of culture names in order, en-US then fr-FR, and reports
 * the first success.
 */
using System.Collections.Generic;
using System.Globalization;

namespace GalroVik.FW.Helper
{
    public static class CultureParser
    {
        #region Fields

        private static readonly List<string> ListCultureInfo;

        #endregion Fields

        #region Constructors

        static CultureParser()
        {
            var listCultureInfo = new List<string>();
            listCultureInfo.Add("en-US");
            listCultureInfo.Add("fr-FR");
            ListCultureInfo = listCultureInfo;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// With NumberStyles.Any, en-US accepts a comma as a group separator, so "1,5" yields 15
        /// before fr-FR is tried. res is 0 when every culture fails.
        /// </summary>
        public static bool DoubleParser(string value, out double res)
        {
            res = 0;
            foreach (var culture in ListCultureInfo)
            {
                if (double.TryParse(value, NumberStyles.Any, CultureInfo.CreateSpecificCulture(culture), out res))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion Methods
    }
}
