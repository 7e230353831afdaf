/*
 * Undo/redo step that renames a table view-model and its alias, built on
 * ActualiserChampsTableAction, which receives the list of propagated fields. The old name and
 * alias are read from the table at construction, so the step must be built before the table is
 * renamed. Do and undo set their own values first and then run the base step. The post steps
 * refresh the table display before running the base post step.
 */
namespace MyData.RUI
{
    using System.Collections.Generic;

    using MyKernel.BI;
    using MyTranslation.FW;
    using MyData.RUI.VueModele;

    internal class TableRenameUndoRedo : ActualiserChampsTableAction
    {
        private readonly TableVM _CopieTableEncours;
        private readonly string _NomNew;
        private readonly string _AliasNew;
        private readonly string _NomDefault;
        private readonly string _AliasDefault;

        internal TableRenameUndoRedo
            (
            ConstructionModeleVM constructionModeleIHM,
            TableVM champsSelectiones,
            string nom,
            string valeurCaptionTraduisible,
            List<MyKernel.BI.BI.Classe.ChampBase> listeChampPropagee
            )
            :
            base(listeChampPropagee, champsSelectiones, constructionModeleIHM)
        {
            this._CopieTableEncours = champsSelectiones;
            this._NomNew = nom;
            this._AliasNew = valeurCaptionTraduisible;
            this._NomDefault = champsSelectiones.Nom;
            this._AliasDefault = champsSelectiones.Alias;
        }

        protected override void InternalDo()
        {
            // The name and alias are set before the base action runs, and undo keeps the same
            // order.
            this._CopieTableEncours.Nom = this._NomNew;
            this._CopieTableEncours.Alias = this._AliasNew;
            base.InternalDo();
        }

        protected override void InternalUnDo()
        {
            this._CopieTableEncours.Nom = this._NomDefault;
            this._CopieTableEncours.Alias = this._AliasDefault;
            base.InternalUnDo();
        }

        protected override void InternalPostDo()
        {
            // The display is refreshed after both do and undo, each before the base post step.
            this._CopieTableEncours.MiseAJourAffichageTableau();
            base.InternalPostDo();
        }

        protected override void InternalPostUnDo()
        {
            this._CopieTableEncours.MiseAJourAffichageTableau();
            base.InternalPostUnDo();
        }

        /// <summary>
        /// Always useful, even when the new name and alias equal the old ones.
        /// </summary>
        protected override bool InternalIsUtile() => true;

        public override string GetLibelle()
        {
            // The old name fills the first placeholder and the new name the second.
            return string.Format(Traduction.rs_ChangerTableXenY, this._NomDefault, this._NomNew);
        }
    }
}
