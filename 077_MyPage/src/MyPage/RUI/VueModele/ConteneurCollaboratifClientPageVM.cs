using MyKernel.RUI.VueModele;
using MyPage.RUI.VueModele.Interface;

namespace MyPage.RUI.VueModele
{
    /// <summary>
    /// Conteneur pour un DashBoard ouvert depuis une page.
    /// <para>Il permettra de gérer l'affichage et l'état du cadenas d'un dashboard spécifique</para>
    /// Il dérive du CollaboratifClient pour bien faire le lien avec le DashboardBaseVM qui s'occupe d'un dashboard particulier
    /// </summary>
    public sealed class ConteneurCollaboratifClientPageVM : ConteneurCollaboratifClientBaseVM<VelmeRex.BI.Classe.DashboardBase>
    {
        private readonly IDashboardBaseVM _dashboardBaseVM;

        /// <summary>
        /// The dashboard view-model is kept so lock changes can be pushed back to it.
        /// </summary>
        internal ConteneurCollaboratifClientPageVM(IDashboardBaseVM obj, VelmeRex.BI.Classe.DashboardBase contenu) : base(contenu)
        {
            _dashboardBaseVM = obj;
        }

        public override string ToolTipCadenat
        {
            get
            {    //s'il est verrouillé
                if (this.IsUtilised)
                {
                    // While locked, the tooltip names the dashboard and the user editing it; a
                    // null modifier leaves that user slot empty rather than throwing.
                    return string.Format(MyTranslation.FW.Traduction.rs_DashBoardXPeutPasEtreModifieCarUtiliseY,
                                         this._Contenu.Nom,
                                         this._Modificateur?.NomUtilisateur
                                        );
                }
                else
                {
                    return MyTranslation.FW.Traduction.rs_DashboardVerrouilled;
                }
            }
        }

        /// <summary>
        /// The base state must be updated first so the dashboard view-model reads the new lock
        /// state when it refreshes its lock display.
        /// </summary>
        protected override void SetIsUtilised(bool nouvelle)
        {
            //on fait ce qu'il y a dans la classe de base
            base.SetIsUtilised(nouvelle);
            //permet de mettre à jour la large du tooltip, si pas le même utilisateur
            _dashboardBaseVM.MettreAJourVerrouillage();
        }
    }
}
