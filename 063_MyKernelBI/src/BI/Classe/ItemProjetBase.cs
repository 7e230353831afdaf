using System;
using System.Collections.Generic;
using System.Diagnostics;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyFile.Data.Helper;
using GalroVik.FW.Interface;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Persistance;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using Version = System.Version;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Abstract base for every project element: it holds the parent folder, access right, editor
    /// version and identifier, and it loads, saves and copies these shared fields before subclasses
    /// handle their own.
    /// </summary>
    [DebuggerDisplay("Nom = {Nom} - {IdInstance}")]
    [ClasseAutomatized(Cle = "ItemProjet", InitialiserAuCharger = false, HasPreEnregistrer = true, HasPreCharger = true)]
    public abstract class ItemProjetBase : INom, IMyComposite<ItemProjetBase, Dossier, List<ItemProjetBase>>, IIdentifiableModifiable, IIdentifiableModifiable<IdentifiantItemProjetBase>, IInfoExtension, INomComplet, ICopyable, IEnregistrable
    {
        #region Attributs.

        private Dossier parentDossier;

        private bool isModified;

        [ProprieteAutomatized(Cle = "Version", ValeurParDefaut = "$Editeur.Version.ToString()$", IsChargerSiPropExiste = true)]
        private string version;

        /// <summary>
        /// Permet de contrôler l'accès à un élément de projet, hormis pour les éléments non autorisé tel que projet, raccourci sur dossier, page de browser, ...
        /// </summary>
        private readonly Droit droit;

        private IdentifiantItemProjetBase identifiantItem;

        /// <summary>
        /// Permet de connaître le nom complet de l'élément.
        /// </summary>
        public string NomComplet => GenererNomComplet(Nom);

        /// <summary>
        /// Identifiant à travers les Versions du produit.
        /// Garantie d'identifier une instance d'un élement de manière unique.
        /// </summary>
        [ProprieteAutomatized(Cle = "ID", ValeurParDefaut = "")]
        public string Identifiant
        {
            // Reads through Id, so this throws if the identifier item was never set; the
            // constructor calls Initialiser first to avoid that.
            get => this.Id.Id;
            // Every assignment wraps the string in a new IdentifiantItemProjetBase instead of
            // changing the current one.
            private set => SetIdentifiantItem(new IdentifiantItemProjetBase(value));
        }
        void IIdentifiableModifiable.SetIdentifiant(string identifiant)
        {
            this.SetIdentifiantItem(new IdentifiantItemProjetBase(identifiant));
        }

        /// <summary>
        /// Permet d'obtenir un identifiant différent selon chaque user pour garantie d'unicité.
        /// </summary>
        public IdentifiantItemProjetBase Id => identifiantItem;

        /// <summary>
        /// Permet d'affecter l'identifiant de l'élément.
        /// </summary>
        /// <param name="identifiant"></param>
        private void SetIdentifiantItem(IdentifiantItemProjetBase identifiant)
        {
            this.identifiantItem = identifiant;
        }
        void IIdentifiableModifiable<IdentifiantItemProjetBase>.SetIdentifiant(IdentifiantItemProjetBase identifiant)
        {
            SetIdentifiantItem(identifiant);
        }

        #endregion

        #region Propriètés

        /// <summary>
        /// Permet de connaître le parent de notre élément.
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false, IsInitialiser = false, Cle = "Parent", TypeDeCopie = EnumCasDeCopie.TypeDeBase)]
        public Dossier Parent
        {
            get { return parentDossier; }
            set { parentDossier = value; }
        }

        /// <summary>
        /// Permet de savoir que l'élément a été modifié.
        /// </summary>
        [ProprieteAutomatized(Cle = "", IsInitialiser = false, IsPersistant = false)]
        public bool IsModified
        {
            get { return isModified; }
            set { isModified = value; }
        }

        /// <summary>
        /// Permet de récupérer le droit de l'élément.
        /// </summary>
        [ProprieteAutomatized(Cle = "Authorization", ValeurParDefaut = "$new ()$", TypeDeCopie = EnumCasDeCopie.TypeDObjet, ConditionEnregistrer = "Droit != null && !(this is Projet) && !Droit.IsEnregistrerVide()", Condition = "Droit != null && !(this is Projet)", IsInitialiser = false)]
        public Droit Droit => droit;
        /// <summary>
        /// Sur les éléments de projets les contrôlant en lecture ou écriture, permet d'acquérir l'IMyGROupe associé pour contrôle.
        /// </summary>
        IMyGroupe IMyComposite.Parent => Parent;

        #endregion
        /// <summary>
        /// Each concrete element supplies its own step to run after migration.
        /// </summary>
        public abstract void PostMigration();
        #region Constructeurs

        /// <summary>
        /// Constructeur des éléments.
        /// </summary>
        /// <param name="parent"></param>
        protected ItemProjetBase(Dossier parent)
        {
            // Initialiser runs before Parent and droit are assigned, so an override of Initialiser
            // sees a null Parent and a null Droit.
            Initialiser();
            Parent = parent;
            droit = new Droit();
        }

        /// <summary>
        /// Resets version and identifier again; Parent and Droit are left as they are.
        /// </summary>
        public void InitialiserItem()
        {
            Initialiser();
        }
        #endregion

        #region Getter Parent

        /// <summary>
        /// Permet d'accéder au ConnexionBase le plus haut dans l'arborescence.
        /// </summary>
        public ConnexionBase GetConnexionBaseParent()
        {
            // The search starts at this element itself, so a connection asking for its connection
            // parent gets itself back. Despite the summary, the first connection met going up is
            // returned, not the top one.
            return FindAncestor(EnumItemProjetType.Connexion) as ConnexionBase;
        }

        /// <summary>
        /// Permet d'accéder à la connexion base de données la plus haute dans l'arborescence.
        /// </summary>
        public virtual ConnexionBaseDeDonnee GetConnexionBaseDeDonneeParent()
        {
            // Returns null when the nearest connection is not a database connection, even if a
            // higher one is.
            return FindAncestor(EnumItemProjetType.Connexion) as ConnexionBaseDeDonnee;
        }

        /// <summary>
        /// Permet d'accéder à la connexion web service la plus haute dans l'arborescence.
        /// </summary>
        public ConnexionWebService GetConnexionWebServiceParent()
        {
            return FindAncestor(EnumItemProjetType.Connexion) as ConnexionWebService;
        }

        /// <summary>
        /// Permet de savoir si la connexion la plus en haut est une connexion de base de donnée ou une connexion web service.
        /// </summary>
        /// <returns></returns>
        public bool? GetConnexionParentIsConnexionDatabase()
        {
            // Only the nearest connection is checked. Null means no ancestor is a connection at
            // all.
            if (FindAncestor(EnumItemProjetType.Connexion) is ConnexionBaseDeDonnee)
            {
                return true;
            }

            if (FindAncestor(EnumItemProjetType.Connexion) is ConnexionWebService)
            {
                return false;
            }

            return null;
        }

        /// <summary>
        /// Permet d'accéder à n'importe quel type d'Element 'Projet', dans la hiérarchie de l'élément actuel.
        /// </summary>
        /// <param name="ItemEnParent">Type d'élément recherché.</param>
        private ItemProjetBase FindAncestor(EnumItemProjetType ItemEnParent)
        {
            // Walks up through Parent from this element, the element itself included, and stops at
            // the first match or at the root.
            for (var itemProjet = this; itemProjet != null; itemProjet = itemProjet.Parent)
            {
                if (itemProjet.ItemProjetType == ItemEnParent)
                {
                    return itemProjet;
                }
            }

            return null;
        }

        #endregion

        #region Methode orienter execution.

        /// <summary>
        /// Permet de rafraichir la version de l'élément avec celle de l'éditeur.
        /// </summary>
        private void SetVersionEditeur()
        {
            this.version = MyIdentity.BI.MyEditeur.Editeur.Version.ToString();
        }

        #endregion

        #region Methode de la class Item Projet

        public abstract InfoExtension InfoExtension { get; protected set; }

        public abstract bool IsVerrouilled { get; set; }

        /// <summary>
        /// Permet de connaître le type de l'élément projet.
        /// </summary>
        public abstract EnumItemProjetType ItemProjetType { get; }

        /// <summary>
        /// Permet de connaître le nom de l'élément.
        /// </summary>
        public abstract string Nom { get; set; }

        /// <summary>
        /// Permet de connaître le projet de tout element d'un projet.
        /// </summary>
        public Projet GetProjet()
        {
            // Throws an invalid cast if an element of Projet type is not a Projet, and returns
            // null when the element is outside any project.
            return (Projet)this.FindAncestor(EnumItemProjetType.Projet);
        }

        /// <summary>
        /// Retourne les dossier du projet du dossier actuel à la racine de l'arbre, le dossier actuel inclus.
        /// </summary>
        /// <returns>L'énumérateur contenant tous les éléments.</returns>
        public IEnumerable<Dossier> GetParentsOrdoned()
        {
            // The element itself is included when it is a folder or a project; anything else is
            // skipped, but its parents are still yielded.
            var itemProjetBase = this;
            while (true)
            {
                if (itemProjetBase is Projet p)
                {
                    yield return p;
                }
                else if (itemProjetBase is Dossier d)
                {
                    yield return d;
                }

                if (itemProjetBase.Parent == null)
                {
                    break;
                }

                itemProjetBase = itemProjetBase.Parent;
            }
        }

        /// <summary>
        /// Permet de récupérer le chemin de notre objet angle le parent.
        /// </summary>
        public string GetPathDossier(bool isPourNomComplet = false)
        {
            Dossier dossierParent = this.Parent;
            var pathParent = new List<string>();

            // The walk starts at the parent and stops before the project, so neither the element
            // nor the project name is part of the path.
            while (dossierParent != null && dossierParent.ItemProjetType != EnumItemProjetType.Projet)
            {
                if (isPourNomComplet)
                {
                    if (dossierParent.ItemProjetType == EnumItemProjetType.Connexion)
                    {
                        // For the full name, a datawarehouse connection shows a fixed label in
                        // place of its own name.
                        if (((ConnexionBase)dossierParent).IsDatawarehouse)
                        {
                            pathParent.Insert(0, Constante.LibelleConnexionDatawarehouse);
                        }
                        else
                        {
                            pathParent.Insert(0, dossierParent.Nom);
                        }
                    }
                    else
                    {
                        pathParent.Insert(0, dossierParent.Nom);
                    }
                }
                else
                {
                    pathParent.Insert(0, dossierParent.Nom);
                }

                dossierParent = dossierParent.Parent;
            }

            // The full name joins parts with the Anti separator, while the plain path is built by
            // PathHelper. An empty list gives an empty full name.
            return isPourNomComplet ?
                string.Join(ConstantePersistance.Anti, pathParent) :
                PathHelper.Combiner(pathParent.ToArray());
        }

        /// <summary>
        /// Permet de générer le nom pour un nom complet avec le path du dossier.
        /// </summary>
        /// <param name="nom">Nom du dossier.</param>
        /// <returns>String contenant le nom complet.</returns>
        public string GenererNomComplet(string nom)
        {
            var nomComplet = this.GetPathDossier(isPourNomComplet: true);
            // Example: path "A" + Anti + "B" with nom "T" gives "A" + Anti + "B" + Anti + "T". An
            // element sitting directly under the project gets just its name, and a null or empty
            // nom always gives the empty string.
            if (!string.IsNullOrEmpty(nomComplet) && !string.IsNullOrEmpty(nom))
            {
                return nomComplet + ConstantePersistance.Anti + nom;
            }

            if (!string.IsNullOrEmpty(nom))
            {
                return nom;
            }

            return string.Empty;
        }

        #endregion Methode de la class Item Projet
        #region IEnregistrable
        protected static bool IsPreChargement(GroupePersistantDico groupe)
        {
            // Reads the preload flag and removes it from the group, so a second call returns
            // false.
            return groupe.GetProprieteAndRemove<bool>(ConstantePersistance.ChargementBool, null, false);
        }
        private RetourAvecErreur CheckVersionGray(GroupePersistantDico groupe, bool isChargerDepuisGray)
        { 
            // The version check applies only to loads from Gray. A missing or unparseable version
            // is let through.
            if (isChargerDepuisGray)
            {
                if(groupe.Contains(Constante.LibelleVersion) && Version.TryParse(groupe.GetPropriete(Constante.LibelleVersion, string.Empty),out var versionLu))
                {
                    if (versionLu < ConstantePersistance.VersionGrayMinimale)
                    {
                        return new RetourAvecErreur(false, string.Format(MyTranslation.FW.Traduction.rs_ProjetGrayTropAncien, MyIdentity.BI.MyEditeur.Editeur.Solution, MyIdentity.BI.MyEditeur.Editeur.TelbeZaStandard, MyIdentity.BI.MyEditeur.Editeur.TelbeZaDataStandard));
                    }
                }
            }
            return RetourAvecErreur.OperationReussie;
        }
        public virtual RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            RetourAvecListErreur retourChargement = new RetourAvecListErreur();
            // A Gray project that is too old stops the load before any field is read, and only
            // that error is returned.
            var isVersionCompatibleGray = CheckVersionGray(groupe, isChargerDepuisGray);
            if (!isVersionCompatibleGray.IsOperationReussie)
            {
                retourChargement.Add(isVersionCompatibleGray);
                return retourChargement;
            }
            if (groupe.Contains(ConstantePersistance.ChargementVersion))
            {
                // When no version is stored, the version set by Initialiser is kept.
                version = groupe.GetProprieteAndRemove(ConstantePersistance.ChargementVersion);
            }

            if (Droit != null && !(this is Projet))
            {
                groupe.ChargerIEnregistrable(isChargerDepuisGray, args, Droit, ConstantePersistance.ChargementDroit);// Permet de contrôler l'accès à un élément, à l'éxception des projets.
            }

            // Keys are removed from the group as they are read; a missing id gives an empty
            // identifier.
            Identifiant = groupe.GetProprieteAndRemove(ConstantePersistance.ChargementId, null, string.Empty);

            return retourChargement;
        }

        public virtual void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // Saving always stamps the current editor version on the element first, so the version
            // read at load time is overwritten.
            SetVersionEditeur();

            groupe.AjouterValeur(version, ConstantePersistance.ChargementVersion, MyIdentity.BI.MyEditeur.Editeur.Version.ToString());

            // The same condition as in the attribute: projects never save a right, and a right
            // that would save empty is left out.
            if (Droit != null && !(this is Projet) && !Droit.IsEnregistrerVide())
            {
                groupe.AjouterIEnregistrable(args, Droit, false, ConstantePersistance.ChargementDroit);
            }

            groupe.AjouterValeur(Identifiant, ConstantePersistance.ChargementId, string.Empty);
        }

        public virtual void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            if (elementACopier is not ItemProjetBase essenceEntree)
            {
                throw new InterneException(string.Format(MyTranslation.FW.Traduction.ms_ErreurCopieProjetDifferent, elementACopier.GetType(), GetType()));
            }

            // Parent is copied by reference, so the copy lands in the source's folder; the
            // identifier is copied too, so both share the same id.
            Parent = essenceEntree.Parent;
            IsModified = essenceEntree.IsModified;
            version = essenceEntree.version;
            if (Droit != null && !(this is Projet))
            {
                Droit.Copy(essenceEntree.Droit, copyArgs);
            }

            Identifiant = essenceEntree.Identifiant;
        }

        /// <summary>
        /// Default state: editor version and an empty identifier. Droit is not reset here.
        /// </summary>
        protected virtual void Initialiser()
        {
            version = MyIdentity.BI.MyEditeur.Editeur.Version.ToString();
            Identifiant = string.Empty;
        }

        /// <summary>
        /// Persistence key shared by all project elements unless a subclass overrides it.
        /// </summary>
        public virtual string Cle => ConstantePersistance.CleNumeroCinq;
        public abstract ICopyable CreerInstance();
        #endregion
    }
}
