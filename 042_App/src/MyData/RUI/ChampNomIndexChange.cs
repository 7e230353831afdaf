/*
 * Undo/redo action that changes the NomIndex string of a field view-model. GetPropriete and
 * SetPropriete are its only points of contact with the field, and
 * GetActionModifierProprieteChampData builds another instance of the same action from the
 * arguments it is given.
 */
namespace MyData.RUI
{
    using MyTranslation.FW;
    using MyData.RUI.UndoRedo;
    using MyData.RUI.VueModele;

    internal sealed class ChampNomIndexChange : UpdatableValueAction<string>
    {
        public ChampNomIndexChange
            (
            IChampModeleVM champEncours,
            string description,
            string valeursDicoLangue,
            string valeurCaptionTraduisible,
            ConstructionModeleVM vueModele,
            bool doitFaireRetranscription
            )
            :
            base(champEncours, description, valeursDicoLangue, valeurCaptionTraduisible, vueModele)
        {
            // Runs inside the constructor, so every instance, including those built by
            // GetActionModifierProprieteChampData, passes its retranscription flag to GestionDW at
            // creation.
            this.GestionDW(doitFaireRetranscription, false);
        }

        protected override void SetPropriete(string proprieteTempo)
        {
            // The value is stored as given, with no check for null or empty text.
            this._Champ.NomIndex = proprieteTempo;
        }

        protected override string GetPropriete()
        {
            return this._Champ.NomIndex;
        }

        protected override ModifierProprieteChampBase<string> GetActionModifierProprieteChampData
            (
            IChampModeleVM IChampModeleVM,
            string description,
            string valeursDicoLangue,
            string valeurCaptionTraduisible,
            ConstructionModeleVM vueModele,
            bool doitFaireRetranscription
            )
        {
            // Passes every argument through unchanged, so the new action targets the given field
            // with the same texts and flag.
            return new ChampNomIndexChange(
                IChampModeleVM,
                description,
                valeursDicoLangue,
                valeurCaptionTraduisible,
                vueModele,
                doitFaireRetranscription);
        }
    }
}
