/*
 * Checks that a join is fully specified. A join whose filter is managed needs both of its fields
 * chosen. Any other join needs a filter.
 */
namespace MyData.RUI.VueModele.Regles
{
    using MyData.RUI.VueModele.Interface;
    using MyTranslation.FW;
    using MyKernel.RUI.VueModele;

    public sealed class RegleFormuleJointureValide : RegleBase
    {
        private readonly IJointureInformation _jointure;

        internal RegleFormuleJointureValide(IJointureInformation jointure)
        {
            this._jointure = jointure;
            // The rule starts as not respected, so a join counts as invalid until the first
            // verification runs.
            this.IsRespected = false;
        }

        protected override void InternalVerifier()
        {
            if (this._jointure.IsFiltreJointureGered)
            {
                this.IsRespected = this._jointure.GetChamp1() != null && this._jointure.GetChamp2() != null;
                this.Description = this.IsRespected ? string.Empty : Traduction.rs_SelectionChampsIncomplete;
            }
            else
            {
                this.IsRespected = this._jointure.HasFiltre();
                this.Description = this.IsRespected ? string.Empty : Traduction.rs_FormuleFiltreInvalide;
            }
        }
    }
}
