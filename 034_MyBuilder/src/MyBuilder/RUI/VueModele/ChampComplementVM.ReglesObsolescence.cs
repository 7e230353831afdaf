using MyBuilder.BI.BI.Classe;
using MyBuilder.RUI.MessageEngine;
using MyBuilder.RUI.VueModele.Helper;
using MyBuilder.RUI.VueModele.MyEnum;
using GalroVik.RUI.Composant.Interface;
using GalroVik.RUI.VueModele.Interface;
using GalroVik.RUI.VueModele.Parametre.ParametreBase;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Enum;
using MyKernel.BI.BI.Helper;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;


namespace MyBuilder.RUI.VueModele
{
    /// <summary>
    /// ViewModel d'un ChampComplement
    /// </summary>
    [DebuggerDisplay("ChampComplementVM ({Nom})")]
    public partial class ChampComplementVM : ChampBaseComplementBaseVM, INomChampUniqueVM, IChampBaseComplementVM, IProprieteChampCalculedVM<Champ>, IElementObsoleteRemplacable
    {

        #region Methodes privees

        /// <summary>
        /// regles de controle sur la validite de l'utilisation d'un champ obsolete
        /// </summary>
        public IEnumerable<RegleBase> ReglesObsolescence
        {
            // Deferred iterator: the report lookups below run on each enumeration, so rules
            // reflect the current multi-report state.
            get
            {
                yield return this.RegleChampObsolete;
                yield return this.RegleUtiliseChampObsolete;

                var reportSelect = this.ComplementModeleVM.GetReportVm();

                // Without a multi-report or a parent only the field's own two rules are returned.
                if (reportSelect?.MultiReportDC == null || this.Parent == null)
                    yield break;

                //on recupére le report fils du report select
                var sousReportVM = this.ComplementModeleVM.GetReportVm().MultiReportDC.SousReports.GetByNomOrDefault(this.Parent.Nom);

                        
                // A parent name absent from the sub-reports also stops after the field's own
                // rules.
                if (sousReportVM == null)
                    yield break;

                //récupération des champ du sous report ds le mutliReport en cours
                foreach (var champVM in sousReportVM.GetChampsReport(true, true, false))
                {
                    // Every field of the sub-report, copies included, contributes its rule, then
                    // the report-level rule closes the list.
                    yield return champVM.RegleUtiliseChampObsolete;
                }

                //controle si le report contient le champ obsolete,
                //affiche le message sur la propriété valeur
                yield return sousReportVM.RegleReportContientChampObsolete;

            }
        }

        #endregion

    }
}
