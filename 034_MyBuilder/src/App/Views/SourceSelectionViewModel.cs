/*
 * Selection entry that wraps a SourceBase with a name and a result-name delegate from the base
 * class. It adds NomSelectionBox, a second label computed by its own delegate.
 */
using MyBuilder.BI.BI.MyEnum;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;
using System;

namespace App.Views
{
    internal sealed class SourceSelectionViewModel : NommableCategorieValeurBaseVM<SourceBase>
    {
        private readonly Func<SourceBase, string> nomSelectionBox;

        /// <summary>
        /// Recomputed on every read from the current Valeur, so it follows any later change to
        /// Valeur without caching.
        /// </summary>
        public string NomSelectionBox => this.nomSelectionBox(this.Valeur);

        internal SourceSelectionViewModel(SourceBase valeur, string nom, Func<SourceBase, string> nomResultat, Func<SourceBase, string> nomSelectionBox, ISelecteur selecteur)
            : base(valeur, nom, nomResultat, selecteur)
        {
            // Stored for NomSelectionBox; the other arguments go to the base constructor.
            this.nomSelectionBox = nomSelectionBox;
        }
    }
}
