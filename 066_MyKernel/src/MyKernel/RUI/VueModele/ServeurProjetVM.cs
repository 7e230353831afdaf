/*
 * Wraps a ServeurProjet as a selectable node that starts open and whose children are the server's
 * source projects, filtered for the running product and sorted by name. The constructor passes
 * item.SourceProjets through GetListeAutorised and gives the result, with the manager, to the
 * project collection. It then adds an ascending Nom sort to that collection's default WPF view.
 * NomCompteName and NomServeurName are resolved once in the static constructor, so
 * UpdateAffectationCompte can raise change notifications for NomCompte and NomServeur.
 */
using System.Collections.Generic;
using System.Linq;
using MyCore.FW.Helper;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.Commun;
using MyKernel.RUI.Res.Localize;
using MyKernel.RUI.VueModele.Interface;
using static MyIdentity.BI.MyEditeur.MyEnum.EnumProduit;


namespace MyKernel.RUI.VueModele
{
    public class ServeurProjetVM : SelectedBaseVM<ServeurProjet>, ISelectableProjetSourceVM
    {
        private readonly ManagerConfigurationBaseVM _Manager;
        private readonly MyObservableSourceProjetClientCollection _Projets;
        /// <summary>
        /// Property-change names filled by the static constructor and raised by
        /// UpdateAffectationCompte.
        /// </summary>
        private static readonly string NomCompteName;
        private static readonly string NomServeurName;

        public ServeurProjetVM(ServeurProjet item, ManagerConfigurationBaseVM manager, SelecteurUnique<ISelectableProjetSourceVM> selecteur) : base(item, selecteur)
        {
            _Manager = manager;
            // Only the projects GetListeAutorised keeps for the current product reach the
            // collection; for a product with no case, it gets an empty list.
            _Projets = new MyObservableSourceProjetClientCollection(GetListeAutorised(item.SourceProjets), manager);

            #region Paramétrage du filtre

            // The sort is set on the collection's default view, so any binding that uses that view
            // lists projects by Nom. The property name comes from the base type's reflected
            // NomName.
            System.Windows.Data.CollectionViewSource.GetDefaultView(Projets).SortDescriptions.Add(new System.ComponentModel.SortDescription(SourceBaseVM<SourceProjetClient>.NomName, System.ComponentModel.ListSortDirection.Ascending));

            #endregion Paramétrage du filtre

            IsOuvert = true;
        }
        static ServeurProjetVM()
        {
            NomCompteName = ReflexionHelper<ServeurProjetVM>.GetNomMembreAvecAjout(_ => _.NomCompte);
            NomServeurName = ReflexionHelper<ServeurProjetVM>.GetNomMembreAvecAjout(_ => _.NomServeur);
        }
        public ManagerConfigurationBaseVM Manager => _Manager;
        public MyObservableSourceProjetClientCollection Projets => _Projets;
        public virtual string NomCompte => ObjetBinded.Compte.Nom;
        public string NomServeur => ObjetBinded.ConfigurationServeur.Serveur;
        /// <summary>
        /// With server "srv1" and account "dev" this gives "srv1 / dev".
        /// </summary>
        public string NomDelivery => $"{NomServeur} / {NomCompte}";
        public virtual void UpdateAffectationCompte()
        {
            OnPropertyChanged(NomCompteName);
            OnPropertyChanged(NomServeurName);
        }
        /// <summary>
        /// Several products keep only the projects whose configured server equals one
        /// EnumServeurProjet value. The Outlook products match on project name instead, one group
        /// of products gets a copy of the whole list, and any other product gets an empty list.
        /// Every case except default calls Where on liste, so a null list throws there.
        /// </summary>
        public static List<SourceProjetClient> GetListeAutorised(List<SourceProjetClient> liste)
        {
            switch (EditeurRUI.Produit)
            {
                case MyExcel:
                    return liste.Where(_ => _.Configuration.Serveur == EnumServeurProjet.JiraTVA).ToList();
                case MyProjet:
                case MyProjetAdmin:
                    return liste.Where(_ => _.Configuration.Serveur == EnumServeurProjet.JiraDocument).ToList();
                case MyWord:
                    return liste.Where(_ => _.Configuration.Serveur == EnumServeurProjet.MyProjetWeb).ToList();
                case MyVisio:
                    return liste.Where(_ => _.Configuration.Serveur == EnumServeurProjet.MyDoc).ToList();
                case MyOutlook:
                case MyOutlookPlugin:
                    // Matching here is by project name against Global.RUI.Agenda, not by
                    // configured server.
                    return liste.Where(_ => _.Nom == Global.RUI.Agenda).ToList();
                case MyDocsClients:
                    return liste.Where(_ => _.Configuration.Serveur == EnumServeurProjet.DocsClients).ToList();
                case Administrator:
                case Builder:
                case Cyritia:
                case Data:
                case Messenger:
                case MyIdentity.BI.MyEditeur.MyEnum.EnumProduit.Page:
                    // The server's own list: the projects that it serves to the product's sign-in.
                    return liste.ToList();
                default:
                    return new List<SourceProjetClient>();
            }
        }
    }
}
