/*
 * A closed set of two language choices, French and US, each wrapping an EnumLangue. The
 * constructor is private, so All holds the only instances. ToString returns the display label so
 * lists can show the instance directly.
 */
#region fichiers inclus

using System.Collections.Generic;
using System.Collections.ObjectModel;
using MyTranslation.FW;
using MyTranslation.FW.MyEnum;

#endregion fichiers inclus

namespace MyKernel.RUI.Commun
{
    #region Classe LangueRUI

    public sealed class LangueRUI
    {
        /// <summary>
        /// Static initializers run in textual order. These two fields must stay above All, or All
        /// would be built holding nulls.
        /// </summary>
        static readonly LangueRUI _francais = new LangueRUI(EnumLangue.FR);
        static readonly LangueRUI _anglais = new LangueRUI(EnumLangue.US);

        internal static readonly ReadOnlyCollection<LangueRUI> All = new ReadOnlyCollection<LangueRUI>(new List<LangueRUI>
            { 
                Francais, 
                Anglais
            });

        readonly EnumLangue _langue;

        /// <summary>
        /// The private constructor limits instances to the two static ones.
        /// </summary>
        LangueRUI(EnumLangue langue)
        {
            _langue = langue;
        }

        static LangueRUI Francais => _francais;

        static LangueRUI Anglais => _anglais;

        internal EnumLangue GetEnumValue()
        {
            return _langue;
        }

        internal string GetLibelle()
        {
            return EnumLangueHelper.GetLibelle(GetEnumValue());
        }

        /// <summary>
        /// This returns the same label as GetLibelle, so a control bound to the instance shows the
        /// language's label.
        /// </summary>
        public override string ToString()
        {
            return EnumLangueHelper.GetLibelle(GetEnumValue());
        }
    }

    #endregion Classe LangueRUI
}
