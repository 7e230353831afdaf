/*
 * Reports obsolete fields used by a field, either through its formula, via the base rule built
 * from the formula text and owner, or through its own ChampSource. On execution it either lists
 * the field names in Detail and shows the base message, or opens replacement windows.
 */
using GalroVik.RUI.Vue;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.Vue.Fenetres;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.Services;
using MyResources.BI.Helper;
using MyResources.RUI.VueModele.Constantes;
using System.Collections.Generic;
using System.Linq;

namespace MyKernel.RUI.VueModele.Regle
{
    /// <summary>
    /// Règle qui vérifie qu'un champ donné n'est pas obsolète
    /// </summary>
    public sealed partial class RegleUtiliseChampObsolete : RegleUtiliseChampObsoleteDansFormuleBase
    {

        private readonly Champ champ;
        private readonly IElementObsoleteRemplacable elementRemplacable;
        private readonly UndoRedoManager undoRedo;
        /// <summary>
        /// When false, execution only shows the list and never opens replacement windows.
        /// </summary>
        private readonly bool hasLocaliserRemplacer;

        /// <summary>
        /// Crée une nouvelle règle vérifiant qu'un champ donné n'est pas obsolète
        /// </summary>
        /// <param name="champ">Champ à tester</param>
        public RegleUtiliseChampObsolete(Champ champ, IElementObsoleteRemplacable eltObsoleteRemplacable, UndoRedoManager undoRedoManager, bool hasLocaliserRemplacer) :
            base(champ.TexteFormule, champ.Owner)
        {
            this.champ = champ;
            elementRemplacable = eltObsoleteRemplacable;
            undoRedo = undoRedoManager;
            this.hasLocaliserRemplacer = hasLocaliserRemplacer;
        }

        protected override IEnumerable<Champ> GetChampsObsoletes()
        {

            foreach (Champ champObsolete in base.GetChampsObsoletes())
            {
                yield return champObsolete;
            }
            // Checked after the base's fields, so the field's own source comes last in the
            // sequence.
            if (champ.ChampSource != null && champ.ChampSource.Obsolescence.IsObsolete)
            {
                yield return champ.ChampSource;
            }
        }


        protected override void AfficherMessageExecute()
        {
            // && binds tighter than ||. The list is shown when locate-and-replace is off, or when
            // the source exists and is not obsolete. A null or obsolete source with the option on
            // leads to the windows.
            if (hasLocaliserRemplacer == false || champ.ChampSource != null && !champ.ChampSource.Obsolescence.IsObsolete)
            {
                // Distinct removes repeated fields from the name list; the lambda's champ is each
                // obsolete field, not the rule's field.
                Detail = string.Join(System.Environment.NewLine, GetChampsObsoletes().Distinct().Select(champ => champ.Nom));
                base.AfficherMessageExecute(); // affichage normal(description des champs obsoletes)

                return;
            }

            // No Distinct here, so each yielded entry gets its own window.
            foreach (Champ champObsolete in GetChampsObsoletes())
            {

                var remplacerDC = new RemplacerChampObsoleteDC(champObsolete, elementRemplacable, undoRedo, false);
                WindowManager.ShowWindow(new FormRemplacerElementObsolete(remplacerDC), remplacerDC);
            }
        }
    }
}
