/*
 * Finds obsolete source fields used by a filter and lets the user replace them. The base rule is
 * built from the filter's formula text and owner. GetChampsObsoletes adds to the base's results
 * either the filter's own field, when the formula is empty, or the fields referenced in the
 * interpreted formula. AfficherMessageExecute then either shows the base message or opens a
 * replacement window.
 */
using GalroVik.RUI.Vue;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Execution.Formule;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.Vue.Fenetres;
using MyKernel.RUI.VueModele.Services;
using System.Collections.Generic;
using System.Linq;
using MyResources.BI.Helper;

namespace MyKernel.RUI.VueModele.Regle
{
    public sealed partial class RegleFiltreUtiliseChampObsolete : RegleUtiliseChampObsoleteDansFormuleBase
    {
        private readonly FiltreVM filtre;
        private readonly UndoRedoManager undoRedo;

        internal RegleFiltreUtiliseChampObsolete(FiltreVM filtreVM, UndoRedoManager undoRedoManager) :
            base(filtreVM.ObjetBinded.TexteFormuleTelbeZa, filtreVM.ObjetBinded.Owner)
        {
            filtre = filtreVM;
            undoRedo = undoRedoManager;
        }

        protected override IEnumerable<Champ> GetChampsObsoletes()
        {

            foreach (Champ champObsolete in base.GetChampsObsoletes())
            {
                yield return champObsolete;
            }

            // With no formula the filter targets its field directly, so only that field's
            // ChampSource is checked.
            if(filtre.ObjetBinded.TexteFormuleTelbeZa.IsFormuleVide())
            {
                if(filtre.ObjetBinded.Champ != null && filtre.ObjetBinded.Champ.ChampSource != null && filtre.ObjetBinded.Champ.ChampSource.Obsolescence.IsObsolete)
                {
                    yield return filtre.ObjetBinded.Champ.ChampSource;
                }
            }
            else
            {
                // The formula is interpreted again on each enumeration. If interpretation fails,
                // nothing is added; otherwise only field formulas whose ChampSource is obsolete
                // are kept.
                var formule = MyKernel.BI.Execution.Interpreteur.Interpreter(filtre.ObjetBinded.TexteFormuleTelbeZa, false, new ContainerGenerateurIdentifiantChamp(filtre.ObjetBinded.Owner), filtre.ObjetBinded.Owner, null, null, null);
                foreach (FormuleChamp formuleChamp in (formule.IsOperationReussie ? formule.Retour!.EnumererFormulesChamp() : Enumerable.Empty<FormuleChamp>())
                    .Where(x => x.Champ != null && x.Champ.ChampSource != null && x.Champ.ChampSource.Obsolescence.IsObsolete))
                {
                    yield return formuleChamp.Champ.ChampSource;
                }
            }
        }



        protected override void AfficherMessageExecute()
        {
            // Without a direct field source the base description is shown. Otherwise the window
            // opens for the first yielded field, which comes from the base enumeration whenever
            // that yields anything, since it is listed first.
            if (filtre.ObjetBinded.Champ?.ChampSource == null)
            {
                base.AfficherMessageExecute(); // affichage normal(description des champs obsoletes)
                return;
            }

            var remplacerDC = new RemplacerChampObsoleteDC(GetChampsObsoletes().First(), filtre, undoRedo, false);
            WindowManager.ShowWindow(new FormRemplacerElementObsolete(remplacerDC), remplacerDC);
        }
    }
}
