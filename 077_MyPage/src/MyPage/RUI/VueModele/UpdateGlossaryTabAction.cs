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
    /// Pushes a tab's change into every glossary item; the flag tells that the tab is removed.
    /// </summary>
    internal sealed class UpdateGlossaryTabAction : UndoRedoBase
    {
        private readonly ObservableCollection<TuileVM<ItemGlossaireVM, ItemGlossaire>> _glossaireVMs;
        private readonly Onglet _old;
        private readonly Onglet _new;
        private readonly bool _changerLeLibelle;
        private List<TuileVM<ItemGlossaireVM, ItemGlossaire>> _sansLigne = new List<TuileVM<ItemGlossaireVM, ItemGlossaire>>();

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
            // A tab new to a term gets its row, a removed tab loses it and a renamed tab's row shows its name again;
            // undo takes back the rows that Do added and gives back those that it removed.
            _sansLigne = _glossaireVMs.Where(_ => !_.ItemVM.Onglets.Any(o => o.ObjetBinded == _old)).ToList();
            EnumerableHelper.ForEach(_glossaireVMs, _ => _.ItemVM.UpdateOngletCheck(_old, _changerLeLibelle));
        }

        protected override void InternalUnDo()
        {
            EnumerableHelper.ForEach(_glossaireVMs, _ => _.ItemVM.UpdateOngletCheck(_old, !_changerLeLibelle && _sansLigne.Contains(_)));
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
