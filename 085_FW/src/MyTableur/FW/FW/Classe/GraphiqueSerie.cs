/*
 * Describes one chart series by an identifier and two pairs of value sources: spreadsheet ranges
 * for Y and X values, and object arrays for standalone Y and X values. GetNom builds a display
 * name from the identifier, treating '>' as a separator.
 */
using System.Collections.Generic;
using MyTableur.FW.FW.Interface;

namespace MyTableur.FW.FW.Classe
{
    public sealed class GraphiqueSerie
    {
        #region Primitif non machine independant

        private string _Identifiant;

        private List<IMyRange> _RangeValue;

        private List<IMyRange> _RangeXValue;

        private object[] _ValeursAutonome;

        private object[] _XValeursAutonome;

        
        #endregion

        #region Primitifs
        public string Identifiant
        {
            get => _Identifiant;
            set => _Identifiant = value;
        }
        public List<IMyRange> RangeValue
        {
            get => _RangeValue;
            set => _RangeValue = value;
        }
        public List<IMyRange> RangeXValue
        {
            get => _RangeXValue;
            set => _RangeXValue = value;
        }
        public object[] ValeursAutonome
        {
            get => _ValeursAutonome;
            set => _ValeursAutonome = value;
        }
        public object[] XValeursAutonome
        {
            get => _XValeursAutonome;
            set => _XValeursAutonome = value;
        }
        #endregion

        /// <summary>
        /// Without the label flag, only the text before the first '&gt;' is kept, so
        /// "Ventes&gt;Total" gives "Ventes". With the flag, every '&gt;' becomes a space, giving
        /// "Ventes Total". An identifier with no '&gt;' is returned unchanged either way.
        /// </summary>
        public string GetNom(bool isAfficheLibelleIndicateur)
        {
            if (!isAfficheLibelleIndicateur)
                return Identifiant.Split('>')[0];
            return Identifiant.Replace('>', ' ');
        }
    }
}
