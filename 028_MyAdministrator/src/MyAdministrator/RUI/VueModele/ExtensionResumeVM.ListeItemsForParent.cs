/*
 * Gathers every extension item shown in the summary into one lazy sequence, across all six
 * expanders and their nested children.
 */
namespace MyAdministrator.RUI.VueModele
{
    using System.Collections.Generic;
    using MyADMINISTRATOR.RPC.Common;
    using GalroVik.RUI.VueModele;
    using MyKernel.BI.BI.Classe;
    using MyKernel.BI.Securite.Classe;
    using MyKernel.RUI.VueModele;
    using MyKernel.RUI.VueModele.Securite;
    using MyKernel.RUI.VueModele.Visiteur;
    using ServiceInterface = MyKernel.BI.BI.Interface;

    public sealed partial class ExtensionResumeVM : VueModeleBase
    {
        #region Members And Properties

        /// <summary>
        /// The sequence is recomputed on each get and each enumeration, so it reflects the
        /// expanders' current lists. An expander property is read only when iteration reaches its
        /// block, and stopping early leaves the later expanders untouched.
        /// </summary>
        public IEnumerable<IExtensionItemBaseVM> ListeItemsForParent
        {
            get
            {
                // The order is dashboards, diffusions, models, ETL, programmations, then user
                // groups. Unlike the export steps, programmations come before groups here.
                foreach (IExtensionItemBaseVM item in ExtensionItemIterators.SelectAvecEnfants(this.ExpanderDashboardVM.Liste))
                {
                    yield return item;
                }

                foreach (IExtensionItemBaseVM item in ExtensionItemIterators.SelectAvecEnfants(this.ExpanderDiffusionVM.Liste))
                {
                    yield return item;
                }

                foreach (IExtensionItemBaseVM item in ExtensionItemIterators.SelectAvecEnfants(this.ExpanderModeleVM.Liste))
                {
                    yield return item;
                }
                foreach (IExtensionItemBaseVM item in ExtensionItemIterators.SelectAvecEnfants(this.ExpanderETLVM.Liste))
                {
                    yield return item;
                }

                foreach (IExtensionItemBaseVM item in ExtensionItemIterators.SelectAvecEnfants(this.ExpanderProgrammationVM.Liste))
                {
                    yield return item;
                }

                // Within each block, SelectAvecEnfants puts every parent just ahead of its
                // descendants.
                foreach (IExtensionItemBaseVM item in ExtensionItemIterators.SelectAvecEnfants(this.ExpanderUtilisateurGroupeVM.Liste))
                {
                    yield return item;
                }
            }
        }

        #endregion
    }
}
