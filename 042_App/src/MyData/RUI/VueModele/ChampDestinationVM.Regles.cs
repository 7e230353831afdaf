/*
 * Lists the validation rules of a destination field view model: a valid formula, a valid name, no
 * use of obsolete fields, and the field itself not obsolete. The rules are handed out lazily in
 * that fixed order, so each getter runs only when the caller enumerates that far.
 */
using MyData.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using System.Collections.Generic;
using GalroVik.FW.Localisation;
using System.Collections;
using Regle = MyKernel.RUI.VueModele.RegleBase;
using System.Windows;
using System.Windows.Threading;
using MyKernel.BI.BI.Interface;
using System.Diagnostics;
using MyKernel.RUI.VueModele.AttributeTechnique;
using MyKernel.RUI.VueModele.Composants;
using MyKernel.RUI.Vue.Composants.Expression;
using MyKernel.RUI.Vue.Fenetres;
using MyKernel.RUI.Vue.Composants;
using MyKernel.RUI.Vue;
using GalroVik.RUI.Service.Interop;
using MyIdentity.BI.RUI.VueModele;
using GalroVik.RUI.Service;
using GalroVik.RUI.VueModele.Interface;
using GalroVik.RUI.Converter;
using GalroVik.RUI.Vue.Composants;
using GalroVik.RUI.Vue.Fenetres.Outil;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Select;
using MyKernel.RUI.Service;
using MyKernel.BI.BI.Helper;
using MyKernel.RUI.VueModele.EventArg;
using System.Diagnostics.CodeAnalysis;

namespace MyData.RUI.VueModele
{
    [DebuggerDisplay("ChampDestinationVM : Nom ({Nom})")]
    public sealed partial class ChampDestinationVM : ChampBaseDestinationBaseVM, IChampAvecRegleNomVM, IChampAvecRegleNomSQLVM
    {
        /// <summary>
        /// Yields one rule per check. The obsolescence rules come from getter methods called at
        /// enumeration time, while the formula and name rules are the existing properties.
        /// </summary>
        protected internal override IEnumerable<Regle> EnumererRegles()
        {
            yield return this.RegleFormuleValide;

            yield return this.RegleNom;

            yield return this.GetRegleUtiliseChampObsolete();

            yield return this.GetRegleChampObsolete();
        }

    }
}
