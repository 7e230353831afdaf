/*
 * Builds the obsolete-field rule for a report field. When the field's name contains the
 * obsolete-field label held on ReportVM, it produces one static-value rule that carries the name,
 * that label and a translated message asking to change the field. Otherwise it produces nothing.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.RUI.MessageEngine;
using MyBuilder.RUI.VueModele.Helper;
using MyBuilder.RUI.VueModele.MyEnum;
using GalroVik.RUI.VueModele.Interface;
using GalroVik.RUI.VueModele.Parametre.ParametreBase;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace MyBuilder.RUI.VueModele
{
    /// <summary>
    /// ViewModel d'un ChampReport
    /// </summary>
    [DebuggerDisplay("Nom = {Nom}")]
    public sealed partial class ChampReportVM : SelectedBaseVM<ChampReport>, IProprieteChampCalculedVM<ChampReport>, INomModifiable, IActivable, IChampCalculeModele, IRecherchable, IElementObsoleteRemplacable
    {
        #region Methodes protegees

        /// <summary>
        /// regle du champ obsolete
        /// </summary>
        private IEnumerable<RegleBase> RegleChampObsolete
        {
            // As an iterator, the name test runs again on each enumeration, so the current Nom is
            // read every time; Nom must be non-null at that point.
            get
            {
                //si le champ est bien obsolete
                if (this.Nom.Contains(ReportVM.EtiquetteValeurChampObsolete))
                {
                    // The test is a case-sensitive substring match: a name with the label anywhere
                    // in it gives a one-rule sequence, and a name without it gives an empty one.
                    yield return new RegleStaticValeurVM(this.Nom, ReportVM.EtiquetteValeurChampObsolete, MyTranslation.FW.Traduction.rs_ModifierChampObsolete);
                }
            }
        }

        #endregion
    }
}
