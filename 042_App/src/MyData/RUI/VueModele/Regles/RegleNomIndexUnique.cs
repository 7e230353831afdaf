/*
 * Checks that a non-empty index name appears only once among the project's index names. A name is
 * read only from an indexed destination field, or from a multi-field property that has exactly one
 * field selected and indexed.
 */
namespace MyData.RUI.VueModele.Regles
{
    using MyTranslation.FW;
    using MyData.BI.Classe;
    using MyKernel.RUI.VueModele;
    using System;
    using System.Linq;

    public sealed class RegleNomIndexUnique : RegleBase
    {
        private readonly ChampDestinationVM? _champDestinationVM;
        private readonly ProprieteMultiChampsVM? _proprieteJointure;
        private readonly ProjetData _projetData;

        public RegleNomIndexUnique(ProprieteMultiChampsVM propriete, ProjetData projet)
        {
            this._proprieteJointure = propriete;
            this._projetData = projet;
        }

        public RegleNomIndexUnique(ChampDestinationVM champ, ProjetData projet)
        {
            this._champDestinationVM = champ;
            this._projetData = projet;
        }

        protected override void InternalVerifier()
        {
            // The rule passes by default, and it stays passing when no index name applies.
            this.IsRespected = true;
            this.Description = string.Empty;

            string nomIndex = string.Empty;

            // Each constructor sets only one source, and the destination field is checked first.
            if (this._champDestinationVM != null)
            {
                if (this._champDestinationVM.IsIndex)
                {
                    nomIndex = this._champDestinationVM.NomIndex;
                }
            }
            else if (this._proprieteJointure != null)
            {
                if (!this._proprieteJointure.IsPlusieursSelectedChamps && this._proprieteJointure.IsIndex)
                {
                    nomIndex = this._proprieteJointure.NomIndex;
                }
            }

            // Only a name that occurs more than once fails. For example, with project names [A, B,
            // A] and nomIndex A, the count is 2, so the rule fails. With B, the count is 1, so it
            // passes.
            if (!string.IsNullOrEmpty(nomIndex) && this._projetData.RecuperNomsIndexProjet().Count(x => x == nomIndex) > 1)
            {
                this.IsRespected = false;
                this.Description = Traduction.rs_NomIndexDoitUniqueDansProjet;
            }
        }
    }
}
