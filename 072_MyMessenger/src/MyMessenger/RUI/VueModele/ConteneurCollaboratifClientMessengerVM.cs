/*
 * Adapts the shared collaborative container to a single diffusion and reports every change of its
 * usage state back to the diffusion view-model that owns it. The lock tooltip changes with that
 * state: when the diffusion is in use, it names the diffusion and the user modifying it; otherwise
 * it gives a generic locked message.
 */
using MyMessenger.BI.BI.Classe;
using MyTranslation.FW;
using MyKernel.RUI.VueModele;

namespace MyMessenger.RUI.VueModele
{
    public sealed class ConteneurCollaboratifClientMessengerVM : ConteneurCollaboratifClientBaseVM<DiffusionBase>
    {
        #region Fields

        /// <summary>
        /// Owning diffusion view-model, told to refresh its lock state after each usage change.
        /// </summary>
        private readonly Interface.IDiffusionBaseVM _owner;

        #endregion

        #region Constructeur

        internal ConteneurCollaboratifClientMessengerVM(Interface.IDiffusionBaseVM owner, DiffusionBase contenu) : base(contenu)
        {
            _owner = owner;
        }

        #endregion

        #region Properties

        public override string ToolTipCadenat
        {
            get
            {
                if (IsUtilised)
                {
                    // If no modifier is known, the null name is formatted as an empty string.
                    return string.Format(Traduction.rs_LaDiffusionXPeutPasEtreModifieCarUtiliseY, _Contenu.Nom, _Modificateur?.NomUtilisateur);
                }

                return Traduction.rs_DiffusionVerrouilled;
            }
        }

        #endregion

        #region Methodes

        protected override void SetIsUtilised(bool nouvelle)
        {
            // The base call runs first, so the owner refreshes its lock display after the base has
            // handled the new value.
            base.SetIsUtilised(nouvelle);
            _owner.MettreAJourVerrouillage();
        }

        #endregion
    }
}
