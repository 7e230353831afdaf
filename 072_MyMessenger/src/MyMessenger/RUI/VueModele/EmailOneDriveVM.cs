using System;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyMessenger.BI.BI.Classe;
using MyTranslation.FW;

namespace MyMessenger.RUI.VueModele
{
    /// <summary>
    /// E-mail view model for cloud-drive distribution. Its body must contain the OneDrive link
    /// variable.
    /// </summary>
    public sealed class EmailOneDriveVM : EmailBaseVM<DiffusionDrive>
    {

        #region Fields

        private readonly ConstructionDiffusionVM _ConstructionDiffusionVM;
        private readonly RegleLambda _HyperLinkObligatoire;

        #endregion


        #region Constructeurs

        /// <summary>
        /// Constructeur par défaut de la classe <see cref="EmailOneDriveVM"/>
        /// </summary>
        /// <param name="constructionDiffusionVM">Le VM mère du <see cref="EmailOneDriveVM"/></param>
        /// <param name="emailDC">Le model du VM</param>
        /// <param name="typeCible">Le type de la cible</param>
        /// <param name="undoRedo">Le manager d'<see cref="UndoRedo"/></param>
        internal EmailOneDriveVM(ConstructionDiffusionVM constructionDiffusionVM, DiffusionDrive emailDC,
                                 EnumTypeVariables typeCible, UndoRedoManager undoRedo) : base(emailDC, typeCible, undoRedo)
        {
            _ConstructionDiffusionVM = constructionDiffusionVM;
            _HyperLinkObligatoire = new RegleLambda(HyperLinkEstPresent);
            // Checked once at construction so an existing body without the link is flagged at
            // once.
            GetRegleOneDrive().Verifier();
        }

        #endregion


        #region Propriétés

        /// <summary>
        /// Permet d'obtenir la règle HyperLinkObligatoire
        /// </summary>
        internal RegleLambda GetRegleOneDrive()
        {
            return _HyperLinkObligatoire;
        }

        #endregion

        #region Méthodes

        /// <summary>
        /// Côté client
        /// Vérification du mail
        /// </summary>
        /// <returns>Retourne le <see cref="IRetourAvecErreur"/> à utiliser pour la <see cref="RegleLambda"/></returns>
        private IRetourAvecErreur HyperLinkEstPresent()
        {
            // The match is case-insensitive and looks for the variable's label anywhere in the
            // body.
            if (!Corps.Contains(EnumVariablesHelper.GetLibelle(EnumVariables.DriveLink), StringComparison.OrdinalIgnoreCase))
            {
                return new RetourAvecErreur(false, Traduction.rs_MailNePossedePasLienOneDrive);
            }
            return RetourAvecErreur.OperationReussie;
        }

        protected override string Corps
        {
            get { return base.Corps; }
            // Every body change checks the link rule again and then the parent's distribution
            // rule, in that order.
            set
            {
                base.Corps = value;
                GetRegleOneDrive().Verifier();
                _ConstructionDiffusionVM.GetRegleDiffusion().Verifier();
            }
        }

        #endregion

    }
}
