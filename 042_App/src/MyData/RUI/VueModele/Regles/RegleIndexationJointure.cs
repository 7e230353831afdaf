/*
 * Warns when a join links fields that are not indexed. The data comes from whichever of three join
 * sources was given to the constructor, and each source is read in its own way. Missing fields,
 * virtual links and disabled warnings all pass. Two outcomes fail. A side that is neither indexed
 * nor a primary key raises an error. Two indexed fields raise only an information notice.
 */
namespace MyData.RUI.VueModele.Regles
{
    using MyTranslation.FW;
    using MyKernel.BI.BI.MyEnum;
    using MyKernel.RUI.VueModele;
    using MyKernel.RUI.VueModele.MyEnum;

    public sealed class RegleIndexationJointure : RegleBase
    {
        private readonly JointureVM _jointureVM;
        private readonly ProprieteJointureDC _proprieteJoiture;
        private readonly JointureEditVM _proprieteJointureLienVM;
        private readonly ConstructionModeleVM _constructionModeleVM;
        /// <summary>
        /// Only the JointureVM constructor can set this flag. When it is set, showing the message
        /// is redirected to the construction model instead of using the base behaviour.
        /// </summary>
        private readonly bool _afficherMessageVersJointure;

        /// <summary>
        /// Every public-facing constructor chains to this one. Each then sets exactly one of the
        /// three join sources.
        /// </summary>
        private RegleIndexationJointure(ConstructionModeleVM constructionModele, bool throwToJointureVM)
        {
            this._constructionModeleVM = constructionModele;
            this._afficherMessageVersJointure = throwToJointureVM;
        }

        internal RegleIndexationJointure(JointureVM jointureVM, ConstructionModeleVM constructionModele, bool afficherMessageVersJointure) :
            this(constructionModele, afficherMessageVersJointure)
        {
            this._jointureVM = jointureVM;
        }
        internal RegleIndexationJointure(ProprieteJointureDC jointureVM, ConstructionModeleVM constructionModele) :
            this(constructionModele, false)
        {
            this._proprieteJoiture = jointureVM;
        }
        internal RegleIndexationJointure(JointureEditVM jointureVM, ConstructionModeleVM constructionModele) :
            this(constructionModele, false)
        {
            this._proprieteJointureLienVM = jointureVM;
        }

        protected override void InternalVerifier()
        {
            // When the construction model does not show warnings, the rule always passes.
            if (!this._constructionModeleVM.AfficherAvertissement())
            {
                this.IsRespected = true;
                this.Description = string.Empty;
                return;
            }

            // Virtual links have no physical join, so they are never checked for indexing.
            if (this._jointureVM?.IsLienVirtuel == true || this._proprieteJoiture?.IsLienVirtuel == true)
            {
                this.IsRespected = true;
                this.Description = string.Empty;
                return;
            }

            bool champ1EstIndexe = false;
            bool champ2EstIndexe = false;
            bool champ1EstCle = false;
            bool champ2EstCle = false;
            bool ignorerAvertissement = false;
            // The sources are tried in a fixed order, and the first non-null one supplies the four
            // flags.
            if (this._jointureVM != null)
            {
                // A join with a missing field passes here. This check only applies once both sides
                // exist.
                if (this._jointureVM.Champ1 == null || this._jointureVM.Champ2 == null)
                {
                    this.IsRespected = true;
                    this.Description = string.Empty;
                    return;
                }
                champ1EstIndexe = this._jointureVM.Champ1.IsIndex;
                champ1EstCle = this._jointureVM.Champ1.IsClePrimaire;
                champ2EstIndexe = this._jointureVM.Champ2.IsIndex;
                champ2EstCle = this._jointureVM.Champ2.IsClePrimaire;
                // Only the JointureVM source can hide the warning.
                ignorerAvertissement = this._jointureVM.ObjetBinded.IsMasquerAvertissement;
            }
            else if (this._proprieteJoiture != null)
            {
                if (this._proprieteJoiture.GetChamp12() == null || this._proprieteJoiture.GetChamp22() == null)
                {
                    this.IsRespected = true;
                    this.Description = string.Empty;
                    return;
                }
                champ1EstIndexe = this._proprieteJoiture.GetChamp12().IsIndex;
                champ1EstCle = this._proprieteJoiture.GetChamp12().IsClePrimaire;
                champ2EstIndexe = this._proprieteJoiture.GetChamp22().IsIndex;
                champ2EstCle = this._proprieteJoiture.GetChamp22().IsClePrimaire;
            }
            else if (this._proprieteJointureLienVM != null)
            {
                // The edit screen reads its indexing from the selected combo values rather than
                // from the fields. A selection other than Index or ClePrimaire counts as not
                // indexed.
                champ1EstIndexe = this._proprieteJointureLienVM.SelectedIndex1.Valeur == EnumIndexChamp.Index;
                champ1EstCle = this._proprieteJointureLienVM.SelectedIndex1.Valeur == EnumIndexChamp.ClePrimaire;
                champ2EstIndexe = this._proprieteJointureLienVM.SelectedIndex2.Valeur == EnumIndexChamp.Index;
                champ2EstCle = this._proprieteJointureLienVM.SelectedIndex2.Valeur == EnumIndexChamp.ClePrimaire;
            }

            // On vérifie que les deux champs soient bien indexés.
            if (ignorerAvertissement)
            {
                this.IsRespected = true;
                this.Description = string.Empty;
            }
            else if ((!champ1EstIndexe && !champ1EstCle) || (!champ2EstIndexe && !champ2EstCle))
            {
                this.IsRespected = false;
                this.RegleIcone = EnumRegleIcone.Error;
                this.Description = Traduction.rs_VousNePouvezPasFaireDeJointureEntreDeuxChampsNonIndexe;
            }
            else if (champ1EstIndexe && champ2EstIndexe)
            {
                this.IsRespected = false;
                this.RegleIcone = EnumRegleIcone.Information;
                this.Description = Traduction.rs_IndexationDesChampsDeJointuresPasOptimisee;
            }
            else
            {
                this.IsRespected = true;
                this.Description = string.Empty;
            }
        }

        /// <summary>
        /// This follows the same rule as verification: nothing is shown while warnings are
        /// disabled.
        /// </summary>
        protected override void AfficherMessageExecute()
        {
            if (!this._constructionModeleVM.AfficherAvertissement())
            {
                return;
            }

            if (this._afficherMessageVersJointure)
            {
                // The message is not shown directly. Instead, the JointureVM is handed to the
                // construction model.
                this._constructionModeleVM.EncapsulerJointureVM(this._jointureVM);
            }
            else
            {
                base.AfficherMessageExecute();
            }
        }
    }
}
