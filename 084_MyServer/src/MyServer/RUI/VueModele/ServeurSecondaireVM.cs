/*
 * View model for binding a ServeurSecondaire. Serveur, Port and IsSSL read and write straight
 * through to the wrapped object, and each setter raises a change notification using a property
 * name computed once in the static constructor. The connection state is stored only in this view
 * model. Its label is derived from that state on every read. The commands are built lazily on
 * first access and pass their parameter to the owning ServerVM to delete, edit or test a secondary
 * server.
 */
using System.Windows.Input;

using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele;

namespace MyServer.RUI.VueModele
{


    public sealed class ServeurSecondaireVM : SelectedBaseVM<ServeurSecondaire>
    {
        private readonly ServerVM serverVM;
        private static readonly string proprieteServeur;
        private static readonly string proprietePort;
        private static readonly string proprieteIsSSL;
        private EnumEtatConnexion etatConnexion;
        private static readonly string proprieteLibelleEtatConnexion;
        private ICommand supprimer;
        private ICommand editer;
        private ICommand actualiser;

        internal ServeurSecondaireVM(ServeurSecondaire serveurSecondaire, ServerVM server) : base(serveurSecondaire, null)
        {
            // Must be non-null because every command calls into this ServerVM.
            serverVM = server;
        }

        static ServeurSecondaireVM()
        {
            proprieteServeur = MyCore.FW.Helper.ReflexionHelper<ServeurSecondaireVM>.GetNomMembreAvecAjout(a => a.Serveur);
            proprietePort = MyCore.FW.Helper.ReflexionHelper<ServeurSecondaireVM>.GetNomMembreAvecAjout(a => a.Port);
            proprieteIsSSL = MyCore.FW.Helper.ReflexionHelper<ServeurSecondaireVM>.GetNomMembreAvecAjout(a => a.IsSSL);
            proprieteLibelleEtatConnexion = MyCore.FW.Helper.ReflexionHelper<ServeurSecondaireVM>.GetNomMembreAvecAjout(a => a.LibelleEtatConnexion);
        }

        public string Serveur { get { return ObjetBinded.Serveur; } set { ObjetBinded.Serveur = value; OnPropertyChanged(proprieteServeur); } }

        public int Port { get { return ObjetBinded.Port; } set { ObjetBinded.Port = value; OnPropertyChanged(proprietePort); } }

        public bool IsSSL { get { return ObjetBinded.IsSSL; } set { ObjetBinded.IsSSL = value; OnPropertyChanged(proprieteIsSSL); } }

        /// <summary>
        /// Only LibelleEtatConnexion is notified, so bindings to EtatConnexion itself are not
        /// refreshed by this setter.
        /// </summary>
        public EnumEtatConnexion EtatConnexion { get { return etatConnexion; } set { etatConnexion = value; OnPropertyChanged(proprieteLibelleEtatConnexion); } }

        public string LibelleEtatConnexion
        {
            // Recomputed from EtatConnexion on each read, which is why the EtatConnexion setter
            // notifies this property.
            get { return EnumEtatConnexionHelper.GetLibelle(EtatConnexion); }
        }

        #region Commande
        /// <summary>
        /// The lambda acts on the command parameter x, which is not necessarily this instance.
        /// </summary>
        public ICommand Supprimer => supprimer ?? (supprimer = new DelegateCommand<ServeurSecondaireVM>(x => serverVM.SupprimerServeurSecondaire(x))); 
        public ICommand Editer => editer ?? (editer = new DelegateCommand<ServeurSecondaireVM>(x => serverVM.ModifierServeurSecondaire(x))); 
        public ICommand Actualiser => actualiser ?? (actualiser = new DelegateCommand<ServeurSecondaireVM>(x => serverVM.TesterServeurSecondaire2(x))); 
        #endregion
    }
}
