using System;
using System.Collections.Generic;
using System.Linq;
using MyException.FW.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Helper;
using MyKernel.BI.Securite.Enum;
using MyKernel.BI.Securite.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Les utilisateurs et les groupes d'un projet, et les droits qui en découlent : un utilisateur
    /// est administrateur quand il est membre du groupe administrateur, ses groupes sont ceux dont il est membre.
    /// </summary>
    public partial class GestionUtilisateurs : IGenerateurIdentifiant<UtilisateurBase>, IEnregistrable, IEnregistrerHeritage, IHeritable
    {
        public const string CleUtilisateurs = "Users";
        public const string CleGroupes = "Groups";
        public const string CleHeritage = "Heritage";
        /// <summary>La clé de la propriété login d'un utilisateur persisté.</summary>
        public const string IdProprieteLogin = "Login";

        private readonly IFournisseurModele _fournisseurModele;

        public GestionUtilisateurs() : this(null)
        {
        }

        public GestionUtilisateurs(IFournisseurModele fournisseurModele)
        {
            _fournisseurModele = fournisseurModele;
        }

        public List<Utilisateur> Utilisateurs { get; } = new List<Utilisateur>();

        public List<UtilisateurGroupe> Groupes { get; } = new List<UtilisateurGroupe>();

        /// <summary>Vrai une fois les utilisateurs ou les groupes chargés.</summary>
        public bool IsCharged { get; private set; }

        public Heritage Heritage { get; private set; } = new Heritage();

        public bool IsExportVerrouilled { get; set; }

        public int NiveauHeritageAEnregistrer { get; set; }

        public UtilisateurGroupe GroupeAdmin => Groupes.FirstOrDefault(g => g.IsGroupeAdmin);

        public UtilisateurGroupe GroupeBase => Groupes.FirstOrDefault(g => g.IsGroupeBase);

        #region Recherche
        public Utilisateur GetUtilisateurByIdentifiant(string identifiant) => Utilisateurs.GetByIdentifiant(identifiant);

        public UtilisateurGroupe GetGroupeByIdentifiant(string identifiant) => Groupes.GetByIdentifiant(identifiant);

        /// <summary>
        /// L'utilisateur de ce login (sans égard à la casse), de l'annuaire (isAD) ou local ; null s'il n'y en a pas.
        /// </summary>
        public Utilisateur GetUtilisateurByLogin(string login, bool isAD)
        {
            return Utilisateurs.FirstOrDefault(u => u.IsAD == isAD && string.Equals(u.Login, login, StringComparison.OrdinalIgnoreCase));
        }

        public Utilisateur GetUtilisateurByIdLicence(int idLicence) => Utilisateurs.FirstOrDefault(u => u.IdUtilisateurLicence == idLicence);

        /// <summary>
        /// Le groupe de ce sid (de l'annuaire seulement si isADSeulement) ; null s'il n'y en a pas.
        /// </summary>
        public UtilisateurGroupe GetGroupesBySid(string sid, bool isADSeulement)
        {
            return Groupes.FirstOrDefault(g => (!isADSeulement || g.IsAD) && string.Equals(g.Sid, sid, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Les groupes qu'apporte l'extension de ce produit.</summary>
        public IEnumerable<UtilisateurGroupe> GetGroupesExtension(string cleProduit) => Groupes.Where(g => g.InfoExtension?.CleProduit == cleProduit);

        /// <summary>
        /// Les groupes dont l'utilisateur est membre.
        /// </summary>
        public IEnumerable<UtilisateurGroupe> GetGroupesDeUtilisateur(Utilisateur utilisateur)
        {
            return Groupes.Where(g => g.Contains(utilisateur));
        }
        #endregion

        #region Droits
        /// <summary>
        /// Un groupe est administrateur s'il est le groupe administrateur ; un utilisateur, s'il est membre de ce groupe.
        /// </summary>
        public bool IsUtilisateurAdmin(UtilisateurBase utilisateur)
        {
            switch (utilisateur)
            {
                case UtilisateurGroupe groupe:
                    return groupe.IsGroupeAdmin;
                case Utilisateur u:
                    return GetGroupesDeUtilisateur(u).Any(g => g.IsGroupeAdmin);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Le filtre que les droits de l'utilisateur (les siens puis ceux de ses groupes) posent sur les
        /// données du modèle ; vide pour un administrateur.
        /// </summary>
        public FiltreGroupe GetFiltreWherePourSelect(Modele modele, Utilisateur utilisateur)
        {
            FiltreGroupe resultat = new FiltreGroupe(Guid.NewGuid().ToString(), null) { Operateur = EnumOperateurLogique.And };
            if (IsUtilisateurAdmin(utilisateur))
            {
                return resultat;
            }
            IEnumerable<UtilisateurBase> porteurs = new UtilisateurBase[] { utilisateur }.Concat(GetGroupesDeUtilisateur(utilisateur));
            foreach (UtilisateurBase porteur in porteurs.Where(p => p.FiltreWhere != null))
            {
                foreach (FiltreUtilisateur filtre in porteur.FiltreWhere.Enumerer().OfType<FiltreUtilisateur>().Where(f => f.Owner == modele))
                {
                    resultat.Liste.Add(filtre);
                }
            }
            return resultat;
        }
        #endregion

        #region Droits sur les éléments
        /// <summary>
        /// Le droit de l'utilisateur sur le modèle : total pour un administrateur, sinon le sien s'il en a un,
        /// sinon celui de ses groupes réunis (un interdit l'emporte ; sans aucun droit donné, interdit).
        /// </summary>
        public EnumAutorisation CanUtilisateurUtiliserModele(Modele modele, Utilisateur utilisateur)
        {
            if (IsUtilisateurAdmin(utilisateur))
            {
                return EnumAutorisation.AutorisedModification;
            }
            EnumAutorisation autorisation = utilisateur.Autorisation(modele);
            if (autorisation != EnumAutorisation.Herited)
            {
                return autorisation;
            }
            return GetGroupesDeUtilisateur(utilisateur).Select(groupe => groupe.Autorisation(modele)).AgregerAutorisationModele();
        }

        public EnumAutorisation CanUtilisateurLoggedUtiliserModele(Modele modele, Utilisateur utilisateur) => CanUtilisateurUtiliserModele(modele, utilisateur);

        public EnumAutorisation CanGroupeUtiliserModele(Modele modele, UtilisateurGroupe groupe) => groupe.Autorisation(modele);

        /// <summary>
        /// Un champ est utilisable sauf s'il est interdit à l'utilisateur ou à l'un de ses groupes ; toujours pour un administrateur.
        /// </summary>
        public bool CanUtilisateurLoggedUtiliserChampWithId(Modele modele, ChampBase champ, Utilisateur utilisateur)
        {
            if (IsUtilisateurAdmin(utilisateur))
            {
                return true;
            }
            return PorteursDe(utilisateur).All(porteur => porteur.AutorisationChamp(modele, champ) != EnumAutorisation.Interdit);
        }

        /// <summary>
        /// Un programme ETL est utilisable quand l'utilisateur et ses groupes ne le donnent qu'autorisé, au moins une fois ;
        /// toujours pour un administrateur.
        /// </summary>
        public bool CanUtilisateurUtiliserEtl(IProgrammable etl, Utilisateur utilisateur)
        {
            return IsUtilisateurAdmin(utilisateur) || PorteursDe(utilisateur).Select(porteur => porteur.AutorisationEtl(etl)).EvaluateAutorisations(false);
        }

        public EnumAutorisation CanGroupeUtiliserEtl(IProgrammable etl, UtilisateurGroupe groupe) => groupe.AutorisationEtl(etl);

        /// <summary>
        /// Même règle que pour les programmes ETL.
        /// </summary>
        public bool CanUtilisateurUtiliserDiffusion(IProgrammable diffusion, Utilisateur utilisateur)
        {
            return IsUtilisateurAdmin(utilisateur) || PorteursDe(utilisateur).Select(porteur => porteur.AutorisationDiffusion(diffusion)).EvaluateAutorisations(false);
        }

        public EnumAutorisation CanGroupeUtiliserDiffusion(IProgrammable diffusion, UtilisateurGroupe groupe) => groupe.AutorisationDiffusion(diffusion);

        /// <summary>
        /// L'option est ouverte à l'utilisateur quand lui et ses groupes ne la donnent qu'ouverte, au moins une fois.
        /// </summary>
        public bool CanUtilisateurUtiliserProduitOption(EnumProduitsOptions option, Utilisateur utilisateur)
        {
            return PorteursDe(utilisateur).Select(porteur => porteur.AutorisationProduit(option))
                .Select(valeur => valeur == null ? EnumAutorisation.Herited : valeur.Value ? EnumAutorisation.Autorised : EnumAutorisation.Interdit)
                .EvaluateAutorisations(false);
        }

        public bool? CanGroupeUtiliserProduitOption(EnumProduitsOptions option, UtilisateurGroupe groupe) => groupe.AutorisationProduit(option);

        /// <summary>L'utilisateur puis ses groupes.</summary>
        private IEnumerable<UtilisateurBase> PorteursDe(Utilisateur utilisateur)
        {
            return new UtilisateurBase[] { utilisateur }.Concat(GetGroupesDeUtilisateur(utilisateur));
        }
        #endregion

        #region Modification
        /// <summary>
        /// Ajoute l'utilisateur (s'il n'y est pas) et le rend membre du groupe de base, créé au besoin.
        /// </summary>
        public void AjouterUtilisateurAGestionEtGroupeBase(Utilisateur utilisateur)
        {
            if (GetUtilisateurByIdentifiant(utilisateur.Identifiant) == null)
            {
                Utilisateurs.Add(utilisateur);
            }
            UtilisateurGroupe groupeBase = GroupeBase;
            if (groupeBase == null)
            {
                groupeBase = new UtilisateurGroupe(_fournisseurModele, this, MyInterface.Ressource.MyKernel_BI_Resume_Securite_Groupe.NomGroupeParDefaut);
                Groupes.Add(groupeBase);
            }
            groupeBase.Add(utilisateur);
        }

        /// <summary>
        /// Ajoute l'utilisateur (groupe de base compris) et le rend membre du groupe administrateur, créé au besoin.
        /// </summary>
        public void AjouterUtilisateurAGestionEtGroupeAdmin(Utilisateur utilisateur)
        {
            AjouterUtilisateurAGestionEtGroupeBase(utilisateur);
            UtilisateurGroupe groupeAdmin = GroupeAdmin;
            if (groupeAdmin == null)
            {
                groupeAdmin = new UtilisateurGroupe(_fournisseurModele, this, UtilisateurGroupe.NomDuGroupeAdmin);
                Groupes.Add(groupeAdmin);
            }
            groupeAdmin.Add(utilisateur);
        }

        /// <summary>
        /// Retire l'utilisateur de la gestion et de tous ses groupes, groupe de base compris.
        /// </summary>
        public void RetirerUtilisateurDeGestionEtGroupeBase(Utilisateur utilisateur)
        {
            Utilisateurs.Remove(utilisateur);
            foreach (UtilisateurGroupe groupe in Groupes)
            {
                groupe.Utilisateurs.Remove(utilisateur);
            }
        }

        /// <summary>
        /// Crée le groupe de base et le groupe administrateur qui manquent.
        /// </summary>
        public void GestionUtilisateurParDefaut(IFournisseurModele fournisseurModele)
        {
            if (GroupeBase == null)
            {
                Groupes.Add(new UtilisateurGroupe(fournisseurModele, this, MyInterface.Ressource.MyKernel_BI_Resume_Securite_Groupe.NomGroupeParDefaut));
            }
            if (GroupeAdmin == null)
            {
                Groupes.Add(new UtilisateurGroupe(fournisseurModele, this, UtilisateurGroupe.NomDuGroupeAdmin));
            }
        }

        /// <summary>
        /// Vrai quand le groupe administrateur garde au moins un membre si l'on en retire un.
        /// </summary>
        public bool AdminSupprimable() => GroupeAdmin?.Utilisateurs.Count > 1;

        public void Reinitialiser()
        {
            Utilisateurs.Clear();
            Groupes.Clear();
            Heritage = new Heritage();
            IsExportVerrouilled = false;
            IsCharged = false;
        }

        public void SetNiveauAEnregistrer(int niveau)
        {
            NiveauHeritageAEnregistrer = niveau;
        }
        #endregion

        #region Utilisateurs de l'ancien format (Gray)
        /// <summary>
        /// Crée l'utilisateur de l'ancien format que le groupe décrit ; l'appelant le charge.
        /// </summary>
        public UtilisateurGrayBase ChargerUtilisateurGrayBase(GroupePersistantDico groupe)
        {
            return new GardaniaUserPreferences(_fournisseurModele, groupe.GetKey());
        }

        /// <summary>
        /// Reprend l'arbre de l'ancien format : ses feuilles deviennent des utilisateurs (membres du groupe
        /// de base), ses nœuds des groupes de leurs feuilles ; ce qui existe déjà (même login, même nom de groupe) reste.
        /// </summary>
        public void ChargerUtilisateurGrayBase(UtilisateurGrayBase racine)
        {
            List<UtilisateurGrayBase> noeuds = new List<UtilisateurGrayBase>();
            Parcourir(racine, noeuds);
            foreach (GardaniaUserPreferences feuille in noeuds.Where(n => n.GetChildren().Count == 0).OfType<GardaniaUserPreferences>())
            {
                if (GetUtilisateurByLogin(feuille.Nom, false) == null)
                {
                    AjouterUtilisateurAGestionEtGroupeBase(new Utilisateur(feuille, _fournisseurModele, this));
                }
            }
            foreach (UtilisateurGrayBase noeud in noeuds.Where(n => n.GetChildren().Count > 0))
            {
                if (Groupes.Any(g => g.Nom == noeud.Nom))
                {
                    continue;
                }
                IEnumerable<Utilisateur> membres = noeud.GetChildren().Where(c => c.GetChildren().Count == 0)
                    .Select(c => GetUtilisateurByLogin(c.Nom, false)).Where(u => u != null);
                Groupes.Add(new UtilisateurGroupe(noeud, membres, _fournisseurModele, this));
            }
        }

        private static void Parcourir(UtilisateurGrayBase noeud, List<UtilisateurGrayBase> noeuds)
        {
            noeuds.Add(noeud);
            foreach (UtilisateurGrayBase enfant in noeud.GetChildren())
            {
                Parcourir(enfant, noeuds);
            }
        }
        #endregion

        #region IGenerateurIdentifiant<UtilisateurBase>
        public UtilisateurBase GetByIdentifiant(string id, UtilisateurBase type)
        {
            return (UtilisateurBase)GetUtilisateurByIdentifiant(id) ?? GetGroupeByIdentifiant(id);
        }

        public string GetPrefixeIdentifiant(UtilisateurBase type) => "U";
        #endregion

        #region IEnregistrable
        /// <summary>
        /// Charge les utilisateurs et les groupes que porte le groupe, puis relie chaque groupe à ses membres.
        /// </summary>
        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            RetourAvecListErreur retour = new RetourAvecListErreur();
            if (groupe.Contains(CleUtilisateurs))
            {
                retour.AddRange(groupe.GetListAndRemove(Utilisateurs, isChargerDepuisGray, args, CleUtilisateurs, null, g => new Utilisateur(_fournisseurModele, this)));
            }
            if (groupe.Contains(CleGroupes))
            {
                retour.AddRange(groupe.GetListAndRemove(Groupes, isChargerDepuisGray, args, CleGroupes, null, g => new UtilisateurGroupe(_fournisseurModele, this)));
            }
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, Heritage, CleHeritage);
            foreach (UtilisateurGroupe groupeUtilisateur in Groupes)
            {
                foreach (Utilisateur membre in groupeUtilisateur.IdUtilisateursDuGroupe.Select(GetUtilisateurByIdentifiant).Where(u => u != null))
                {
                    groupeUtilisateur.Add(membre);
                }
            }
            IsCharged = true;
            return retour;
        }

        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterFromList(args, Utilisateurs, CleUtilisateurs);
            groupe.AjouterFromList(args, Groupes, CleGroupes);
            groupe.AjouterIEnregistrable(args, Heritage, false, CleHeritage);
        }
        #endregion
    }
}

namespace MyKernel.BI.BI.Classe
{
    public partial class GestionUtilisateurs
    {
        /// <summary>
        /// Après le chargement des ETL : résout les autorisations ETL de chaque utilisateur et groupe, et retire
        /// celles dont l'ETL n'existe plus.
        /// </summary>
        public void FinirChargementAutorisationsEtl(IGenerateurIdentifiant<IProgrammable> generateur)
        {
            foreach (UtilisateurBase utilisateur in Utilisateurs.Cast<UtilisateurBase>().Concat(Groupes))
            {
                utilisateur.FinirChargementAutorisationsEtlEtSupprimerSiElementDisparu(generateur);
            }
        }

        /// <summary>La même chose pour les autorisations des diffusions.</summary>
        public void FinirChargementAutorisationsDiffusions(IGenerateurIdentifiant<IProgrammable> generateur)
        {
            foreach (UtilisateurBase utilisateur in Utilisateurs.Cast<UtilisateurBase>().Concat(Groupes))
            {
                utilisateur.FinirChargementAutorisationsDiffusionsEtSupprimerSiElementDisparu(generateur);
            }
        }
    }
}
