/*
 * Undo/redo step that takes a hierarchy out of its parent. The model's bound object leaves the
 * parent's Modeles, the view-model leaves Hierarchies, and undo adds both back. Both directions
 * mark the project's publication as modified and locked, and the step always reports itself as
 * useful.
 */
namespace MyData.RUI
{
    using MyTranslation.FW;
    using MyData.RUI.VueModele;
    using MyKernel.RUI.UndoRedo;

    internal sealed class PublicationRemovalUndoRedo : UndoRedoBase
    {
        private readonly HierarchieVM _HierarchieVM;
        private readonly ProjetDataDC _ProjetDataDC;

        public PublicationRemovalUndoRedo(HierarchieVM hierarchieVM, ProjetDataDC projetDataDC)
        {
            this._HierarchieVM = hierarchieVM;
            this._ProjetDataDC = projetDataDC;
        }

        protected override void InternalDo()
        {
            // Removes from the data list first and then from the displayed collection; undo adds
            // them back in the same order.
            this._HierarchieVM.GetParent().ObjetBinded.Modeles.Remove(this._HierarchieVM.Modele.ObjetBinded);
            this._HierarchieVM.GetParent().Hierarchies.Remove(this._HierarchieVM);
            // Undo also passes true, so restoring the hierarchy still leaves the publication
            // flagged.
            this._ProjetDataDC.VerrouillageProjet.SetPublicationModificationEtVerrouillage(true);
        }

        protected override void InternalUnDo()
        {
            this._HierarchieVM.GetParent().ObjetBinded.Modeles.Add(this._HierarchieVM.Modele.ObjetBinded);
            this._HierarchieVM.GetParent().Hierarchies.Add(this._HierarchieVM);
            this._ProjetDataDC.VerrouillageProjet.SetPublicationModificationEtVerrouillage(true);
        }

        protected override bool InternalIsUtile()
        {
            return true;
        }

        public override string GetLibelle()
        {
            return string.Format(Traduction.rs_RetraitDeLaPublicationDeX, this._HierarchieVM.NomComplet);
        }
    }
}
