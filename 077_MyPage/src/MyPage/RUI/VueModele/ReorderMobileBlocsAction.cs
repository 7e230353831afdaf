/*
 * Stores the current order of a MobileBlocsContainer's blocs in their IndexMobile values. The
 * constructor adds one ChangerPropriete sub-action per bloc. Each one sets IndexMobile from its
 * current value to the bloc's position, so InternalDo and InternalUnDo can stay empty.
 */
using System.Linq;
using VelmeRex.BI.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyPage.RUI.VueModele.Interface;
using MyTranslation.FW;

namespace MyPage.RUI.VueModele
{
    internal sealed class ReorderMobileBlocsAction : UndoRedoBase
    {
        private readonly MobileBlocsContainer _blocsMobile;
        private readonly OngletVM _OngletVM;

        public ReorderMobileBlocsAction(MobileBlocsContainer blocsMobile, OngletVM ongletVM)
        {
            _blocsMobile = blocsMobile;
            _OngletVM = ongletVM;

            for (var index = 0; index < _blocsMobile.Blocs.Count; index++)
            {
                var blocMobile = _blocsMobile.Blocs[index];

                // For blocs A (IndexMobile 2) and B (IndexMobile 0) in that order, A is set to 0
                // and B to 1. Undo brings back 2 and 0.
                var changerPropriete = new ChangerPropriete<BlocMobileVM, int>(blocMobile, (targetObject, valeurProprieteAChanger) => targetObject.ObjetBinded.IndexMobile = valeurProprieteAChanger, blocMobile.ObjetBinded.IndexMobile, index, string.Format(Traduction.rs_ModificationOrdreMobileDeX, blocMobile.Nom), false);
                AddSousAction(changerPropriete);
            }
        }

        protected override void InternalDo()
        {
        }

        protected override void InternalUnDo()
        {
        }

        protected override bool InternalIsUtile()
        {
            // The action is useful only if at least one bloc's IndexMobile differs from its
            // position in the collection.
            return _blocsMobile.Blocs.Where(static (_, index) => _.ObjetBinded.IndexMobile != index).Any();
        }

        public override string GetLibelle()
        {
            return string.Format(Traduction.rs_ModificationOrdreMobileDeX, _OngletVM.Nom);
        }
    }
}
