using System.Collections.ObjectModel;
using VelmeRex.BI.Classe;
using MyCore.FW.Helper;
using MyKernel.BI.BI.Helper;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

namespace MyPage.RUI.VueModele
{
    /// <summary>
    /// Pushes a tab's state into every glossary item; an optional flag also updates their labels.
    /// </summary>
    internal sealed class UpdateGlossaryTabAction : UndoRedoBase
    {
        private readonly ObservableCollection<TuileVM<ItemGlossaireVM, ItemGlossaire>> _glossaireVMs;
        private readonly Onglet _old;
        private readonly Onglet _new;
        private readonly bool _changerLeLibelle;

        public UpdateGlossaryTabAction(ObservableCollection<TuileVM<ItemGlossaireVM, ItemGlossaire>> glossaireVMs, Onglet newOnglet, bool pchangerLeLibelle = false)
        {
            _glossaireVMs = glossaireVMs;
            // The object passed in is kept as the old state and a clone is stored as the new
            // state.
            _old = newOnglet;
            _changerLeLibelle = pchangerLeLibelle;
            _new = Cloneur.Cloner(newOnglet);
        }

        protected override void InternalDo()
        {
            EnumerableHelper.ForEach(_glossaireVMs, _ => _.ItemVM.ObjetBinded.MettreAJourOnglet(_new, _changerLeLibelle));
        }

        protected override void InternalUnDo()
        {
            EnumerableHelper.ForEach(_glossaireVMs, _ => _.ItemVM.ObjetBinded.MettreAJourOnglet(_old, _changerLeLibelle));
        }

        protected override bool InternalIsUtile()
        {
            return true;
        }

        public override string GetLibelle()
        {
            return Traduction.rs_MiseAJourOngletDansLesGlossaires;
        }
    }
}
