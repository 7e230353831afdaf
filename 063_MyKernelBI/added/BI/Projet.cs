using System.Collections.Generic;
using System.Linq;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Securite.Classe;
using MyPersistance.FW.Persistance.Classe;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Le projet : la racine des dossiers, modèles et connexions, avec ses utilisateurs, ses jetons et ses drives.
    /// </summary>
    public partial class Projet : Dossier, IFournisseurModele, IReadOnlyTableCorrespondanceOwner, IGenerateurIdentifiant<ItemProjetBase>,
        IGenerateurIdentifiant<Drive>
    {
        public const string KeyProjetOneDrivesCle = "OneDrives";
        public const string KeyIsAutorisedOneDrivePersoCle = "isAutorisedOneDrivePerso";
        public const string KeyIsAutorisedGoogleDrivePersoCle = "isAutorisedGoogleDrivePerso";
        public const string KeysDrivesKey = "drives";
        public const string KeysTokensConfig = "TokenOAuth";
        public const string CacheClientCle = "CacheClient";
        public const string StockageCacheCle = "StockageCache";

        private EnumProduit _produit;
        private GestionUtilisateurs _gestionUtilisateurs;

        protected Projet() : base(null)
        {
            _gestionUtilisateurs = new GestionUtilisateurs(this);
        }

        public Projet(EnumProduit produit) : this()
        {
            _produit = produit;
        }

        public EnumProduit Produit => _produit;

        /// <summary>A scheduled run handles the project as the product of its step (ETL, distribution).</summary>
        public void SetProduitPourProgrammation(EnumProduit produit) => _produit = produit;

        public ServeurSMTP ServeurSMTP { get; } = new ServeurSMTP();

        public GestionUtilisateurs GestionUtilisateurs => _gestionUtilisateurs;

        public List<TokenBase> Tokens { get; } = new List<TokenBase>();

        public List<Drive> Drives { get; } = new List<Drive>();

        public List<Attribut> Attributs { get; } = new List<Attribut>();

        public List<Programmation> Programmations { get; } = new List<Programmation>();

        public List<DossierPublied> DossierPublies { get; } = new List<DossierPublied>();

        public List<TableCorrespondance> TablesCorrespondance { get; } = new List<TableCorrespondance>();

        public IReadOnlyList<TableCorrespondance> ReadOnlyTablesCorrespondance => TablesCorrespondance;

        public InternationalisationProjet InternationalisationProjet { get; set; } = new InternationalisationProjet();

        public IdentifiantConnexion IdentifiantConnexion { get; set; } = new IdentifiantConnexion();

        public bool IsAutorisedOneDrivePerso { get; set; }

        public bool IsAutorisedGoogleDrivePerso { get; set; }

        public bool IsProgrammationsCharged { get; set; }

        public override EnumItemProjetType ItemProjetType => EnumItemProjetType.Projet;

        public override ICopyable CreerInstance() => new Projet(_produit);

        public override string Cle => "Project";

        /// <summary>
        /// Remplace la gestion des utilisateurs (projet chargé depuis le serveur).
        /// </summary>
        public void SetGestionUtilisateur(GestionUtilisateurs gestionUtilisateurs)
        {
            _gestionUtilisateurs = gestionUtilisateurs;
        }

        #region Modèles
        public Modele GetModeleByIdentifiant(string identifiant) => this.EnumererArbreModele().GetByIdentifiant(identifiant);

        public Modele GetModele(string identifiant) => GetModeleByIdentifiant(identifiant);

        public IEnumerable<Modele> GetModeles() => this.EnumererArbreModele();

        /// <summary>
        /// Le nom SQL de la table ETL d'un modèle : son nom SQL, rendu unique parmi les tables des autres modèles du projet.
        /// </summary>
        public string GenererNomTableSQL(Modele modele, IEnumerable<string> nomsExistants = null)
        {
            List<string> noms = (nomsExistants ?? GetModeles().Where(m => m != modele).Select(m => m.ConfigurationETL?.GetNomTableSQL())).Where(n => !string.IsNullOrEmpty(n)).ToList();
            return GenerateurNomSQL.GenererNomSQL(modele.Nom, noms, -1);
        }
        #endregion

        #region Datawarehouse
        public ConnexionBaseDeDonnee GetDatawarehouseOrDefault() => this.EnumererArbreConnexionBaseDeDonnee().FirstOrDefault(c => c.IsDatawarehouse);

        public ConnexionBaseDeDonnee GetDatawarehouse()
        {
            CreerDatawarehouseSiNull();
            return GetDatawarehouseOrDefault();
        }

        public void CreerDatawarehouseSiNull()
        {
            if (GetDatawarehouseOrDefault() == null)
            {
                Liste.Add(new ConnexionBaseDeDonnee(ConnexionBaseDeDonnee.NOM_BASE_DEFAUT, this));
            }
        }
        #endregion

        #region Éléments du projet
        /// <summary>
        /// Crée l'élément du projet que décrit le groupe (d'après sa clé), rattaché au dossier parent ; null si la clé est inconnue.
        /// </summary>
        public virtual ItemProjetBase GetItemProjet(GroupePersistantDico groupe, Dossier parent)
        {
            string cle = groupe.GetKey();
            foreach (System.Func<ItemProjetBase> creer in CreateursItems(parent))
            {
                ItemProjetBase item = creer();
                if (item.Cle == cle)
                {
                    return item;
                }
            }
            return null;
        }

        protected virtual IEnumerable<System.Func<ItemProjetBase>> CreateursItems(Dossier parent)
        {
            yield return () => new Dossier(parent);
            yield return () => new ConnexionBaseDeDonnee(null, parent);
            yield return () => new ConnexionWebService(null, parent);
            yield return () => new Modele(null, parent, false);
            yield return () => new ModeleConso(null, parent, false);
            yield return () => new ModeleRest(null, parent, false);
        }
        #endregion

        #region IGenerateurIdentifiant
        public Modele GetByIdentifiant(string id, Modele type) => GetModeleByIdentifiant(id);

        public string GetPrefixeIdentifiant(Modele type) => "I";

        public UtilisateurBase GetByIdentifiant(string id, UtilisateurBase type) => _gestionUtilisateurs.GetByIdentifiant(id, type);

        public string GetPrefixeIdentifiant(UtilisateurBase type) => _gestionUtilisateurs.GetPrefixeIdentifiant(type);

        public ItemProjetBase GetByIdentifiant(string id, ItemProjetBase type) => IdentifiableHelper.GetByIdentifiant(this.EnumererArbreItemProjet(), id);

        public string GetPrefixeIdentifiant(ItemProjetBase type) => string.Empty;

        public Drive GetByIdentifiant(string id, Drive type) => Drives.GetByIdentifiant(id);

        public string GetPrefixeIdentifiant(Drive type) => string.Empty;
        #endregion
    }
}
