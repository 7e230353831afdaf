/*
 * Base view model for a selectable source: it exposes the bound item's name, plus display strings
 * built from that name and the server name each subclass supplies. The static constructor resolves
 * property-change names once for each closed generic type. RaiseNom uses them to refresh Nom,
 * NomAvecServeur and NomDelivery together, and other types read NomName for sorting.
 */
using MyCore.FW.Helper;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.VueModele.Interface;

namespace MyKernel.RUI.VueModele
{
    public abstract class SourceBaseVM<T> : SelectedBaseVM<T>, ISourceVM<T> where T : SourceBase
    {
        private readonly ManagerConfigurationBaseVM _ManagerConfigurationBaseVM;
        public static readonly string NomName;
        internal static readonly string NomServeurUpperName;
        private static readonly string NomAvecServeurName;
        private static readonly string NomDeliveryName;
        /// <summary>
        /// Each subclass supplies this; NomServeurUpper and NomAvecServeur read it on every get.
        /// </summary>
        public abstract string NomServeur
        {
            get;
        }
        protected SourceBaseVM(T item, ManagerConfigurationBaseVM managerConfigurationBaseVM, SelecteurUnique<ISelectableProjetSourceVM> selecteur) : base(item, selecteur)
        {
            _ManagerConfigurationBaseVM = managerConfigurationBaseVM;
        }
        static SourceBaseVM()
        {
            NomName = ReflexionHelper<SourceBaseVM<T>>.GetNomMembreAvecAjout(_ => _.Nom);
            NomServeurUpperName = ReflexionHelper<SourceBaseVM<T>>.GetNomMembreAvecAjout(_ => _.NomServeurUpper);
            NomAvecServeurName = ReflexionHelper<SourceBaseVM<T>>.GetNomMembreAvecAjout(_ => _.NomAvecServeur);
            NomDeliveryName =
                ReflexionHelper<SourceBaseVM<T>>.GetNomMembreAvecAjout(_ => _.NomDelivery);
        }
        protected ManagerConfigurationBaseVM ManagerConfigurationVM => _ManagerConfigurationBaseVM;
        public string Nom => ObjetBinded.Nom;
        public void RaiseNom()
        {
            OnPropertyChanged(NomName);
            OnPropertyChanged(NomAvecServeurName);
            OnPropertyChanged(NomDeliveryName);
        }
        /// <summary>
        /// Throws if a subclass returns null for NomServeur.
        /// </summary>
        public string NomServeurUpper => NomServeur.ToUpper();
        /// <summary>
        /// For name "Docs" and server "srv1" this gives "Docs / srv1 / ", trailing separator
        /// included.
        /// </summary>
        public string NomAvecServeur => $"{Nom} / {NomServeur} / ";
        public string NomDelivery => Nom;
    }
}
