/*
 * Tells the user when the two fields of a non-virtual join have different types. The message names
 * both types. An assistant command is offered to open the join properties, but only when a
 * construction model was supplied.
 */
namespace MyData.RUI.VueModele.Regles
{
    using MyData.RUI.VueModele.Interface;
    using MyTranslation.FW;
    using MyKernel.BI.BI.MyEnum;
    using MyKernel.RUI.VueModele;
    using MyKernel.RUI.VueModele.MyEnum;

    public sealed class RegleInformationJointureTypeChamp : RegleAvecAssistantBase
    {
        private readonly IJointureInformation _jointure;
        private readonly ConstructionModeleVM _constructionModeleVM;

        internal RegleInformationJointureTypeChamp(IJointureInformation jointure, ConstructionModeleVM constructionModeleVM)
        {
            this._jointure = jointure;
            this._constructionModeleVM = constructionModeleVM;
            // The icon is fixed to Information, and the rule is verified immediately, so its state
            // is valid as soon as it is built.
            this.RegleIcone = EnumRegleIcone.Information;
            this.Verifier();
        }

        protected override void InternalVerifier()
        {
            this.IsRespected = true;
            // Description is reset to null rather than to an empty string when the types match.
            this.Description = null;

            if (this._jointure.IsLienVirtuel)
            {
                return;
            }

            EnumChamp typeChamp1 = this._jointure.GetTypeChampFormule1();
            EnumChamp typeChamp2 = this._jointure.GetTypeChampFormule2();
            if (typeChamp1 != typeChamp2)
            {
                // Both type labels are put into the message, first field first.
                this.Description = string.Format(Traduction.rs_ChampsJointureTypeDifferent, typeChamp1.GetLibelle(), typeChamp2.GetLibelle());
                this.IsRespected = false;
            }
        }

        protected override string? LibelleAssistant => Traduction.rs_ModifierProprietesJointure;

        /// <summary>
        /// Without a construction model, no assistant is offered.
        /// </summary>
        protected override bool IsAfficherAssistant => this._constructionModeleVM != null;

        protected override void Assister()
        {
            // The command runs only if it can execute at that moment.
            if (this._constructionModeleVM != null && this._constructionModeleVM.ProprieteJointureLienCommand.CanExecute(null))
            {
                this._constructionModeleVM.ProprieteJointureLienCommand.Execute(null);
            }
        }
    }
}
