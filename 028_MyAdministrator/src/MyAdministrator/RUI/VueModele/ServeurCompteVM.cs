/*
 * Wraps a ServeurCompte as a selectable view-model item whose child account presentations share
 * the same single-selection selector. The server name, account count and delivery name are
 * computed from the wrapped object on each read rather than stored. Because they are computed,
 * nothing raises change notifications for them on its own. NotifyDerivedPropertiesChanged must be
 * called after the configuration or the collection changes so that bound views refresh.
 */
using MyAdministrator.BI.Classe;
using MyCore.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.Commun;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.ObjetBase;
using GalroVik.RUI.VueModele.Interface;

namespace MyAdministrator.RUI.VueModele
{
    #region classe

    public sealed class ServeurCompteVM : SelectedBaseVM<ServeurCompte>, IDelivery, ICompteSelectable
    {
        /// <summary>
        /// Property-name strings are computed once per type and then passed to OnPropertyChanged;
        /// NomServeurName is public, while the other two are private.
        /// </summary>
        public static readonly string NomServeurName = ReflexionHelper<ServeurCompteVM>.GetNomMembreAvecAjout(x => x.NomServeur);
        private static readonly string CountComptesName = ReflexionHelper<ServeurCompteVM>.GetNomMembreAvecAjout(x => x.CountComptes);
        private static readonly string NomDeliveryName = ReflexionHelper<ServeurCompteVM>.GetNomMembreAvecAjout(x => x.NomDelivery);

        #region Champs

        private MyObservableComptePresentationCollection _ComptePresentations;

        #endregion

        #region Constructeur

        internal ServeurCompteVM(ServeurCompte serveurCompte, SelecteurUnique<ICompteSelectable> selecteur) : base(
            serveurCompte, selecteur)
        {
            // The children receive this instance and the same selecteur, so selecting the server
            // or one of its accounts goes through one shared selector.
            ComptePresentations = new MyObservableComptePresentationCollection(serveurCompte.ComptePresentation, this,
                selecteur);
            // Dans ce cas ce sera toujours true
            IsOuvert = true;
        }

        #endregion

        internal ConfigurationServeur GetConfigurationServeur()
        {
            return ObjetBinded.ConfigurationServeur;
        }

        #region Interface

        public MyObservableComptePresentationCollection ComptePresentations
        {
            get => _ComptePresentations;
            set => _ComptePresentations = value;
        }

        /// <summary>
        /// Read through to the configuration on every access, so the value is never cached here.
        /// </summary>
        public string NomServeur => GetConfigurationServeur().Serveur;
        /// <summary>
        /// Follows whatever collection ComptePresentations currently holds; assigning a new
        /// collection through the setter raises no notification.
        /// </summary>
        public int CountComptes => ComptePresentations.Count;

        #endregion

        internal void NotifyDerivedPropertiesChanged()
        {
            OnPropertyChanged(NomDeliveryName);
            OnPropertyChanged(CountComptesName);
            
            OnPropertyChanged(NomServeurName);
        }

        #region IDelivery

        /// <summary>
        /// NomDelivery always equals NomServeur, which is why NotifyDerivedPropertiesChanged raises
        /// both names.
        /// </summary>
        public string NomDelivery => NomServeur;

        #endregion
    }

    #endregion
}
