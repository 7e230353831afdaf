/*
 * Wraps a SourceBase as a categorized named item with two display texts. Nom comes from the base
 * name function, and NomSelectionBox comes from a second function.
 */
using MyKernel.BI.BI.Classe;
using GalroVik.RUI.VueModele.Interface;
using System;

namespace MyKernel.RUI.VueModele
{
    public sealed class NommableSourceServeurVM : NommableCategorieValeurBaseVM<SourceBase>
    {
        private readonly Func<SourceBase, string> m_GetNomSelectionBox;
        /// <summary>
        /// Init
        /// </summary>
        /// <param name="valeur"></param>
        /// <param name="categorie"></param>
        /// <param name="getNom"></param>
        /// <param name="getNomSelectionBox"></param>
        public NommableSourceServeurVM(SourceBase valeur, string categorie, Func<SourceBase, string> getNom, Func<SourceBase, string> getNomSelectionBox,
            ISelecteur selecteur) : base(valeur, categorie, getNom, selecteur)
        {
            m_GetNomSelectionBox = getNomSelectionBox;
        }
        /// <summary>
        /// string a afficher
        /// </summary>
        public string NomSelectionBox
        {
            get
            {
                // Computed on each read from the current Valeur. Setting Valeur notifies Nom and
                // Valeur only, so bindings on this property are not refreshed.
                return m_GetNomSelectionBox(Valeur);
            }
        }
    }
}
