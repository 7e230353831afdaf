/*
 * Checks that an active filter's formula text can be interpreted, and reports the interpreter's
 * error message when it cannot.
 */
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Execution;
using MyKernel.RUI.VueModele.Services;
using MyTranslation.FW;

namespace MyKernel.RUI.VueModele.Regle
{
    public sealed class RegleFiltreVM : RegleBase
    {
        private readonly FiltreVM _FiltreVM;
        /// <summary>
        /// Passed unchanged to Interpreteur.Interpreter; the code that creates the rule chooses its
        /// value.
        /// </summary>
        private readonly bool _RecalculerTexteFormule;

        internal RegleFiltreVM(FiltreVM filtreVM, bool recalculerTexteFormule)
        {
            _FiltreVM = filtreVM;
            _RecalculerTexteFormule = recalculerTexteFormule;
        }

        protected override void InternalVerifier()
        {
            IsRespected = true;
            Description = string.Empty;

            // An inactive filter is always respected, whatever its formula.
            if (!_FiltreVM.IsActif)
            {
                return;
            }

            Filtre filtre = _FiltreVM.ObjetBinded;

            // Built from the filter's owner and passed to the interpreter together with the
            // filter's aggregation; the remaining arguments are null.
            ContainerGenerateurIdentifiantChamp container = new ContainerGenerateurIdentifiantChamp(filtre.Owner);
            var retour = Interpreteur.Interpreter(filtre.TexteFormuleTelbeZa, _RecalculerTexteFormule, container, null, null, null, null, filtre.Agregation);

            if (!retour.IsOperationReussie)
            {
                IsRespected = false;
                Description = string.Format(Traduction.rs_FormuleInvalide0, retour.MessageErreur);
            }
        }
    }
}
