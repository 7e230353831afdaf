/*
 * Defines the shared base of dashboard tree nodes: a name, an identifier, access rights (Droit),
 * extension data, a collaborative container and a parent group. A node's full path is built by
 * walking Parent links up to, but excluding, a group named "Root". Charger and Enregistrer read
 * and write the same three keys (InfoExtension, ID and Authorization), and neither touches Nom or
 * Parent. Copy fills the extension, rights and collaborative objects the target already owns, and
 * takes name, identifier and parent as they are. Subclasses supply the publish and edit checks,
 * the instance factory and the key.
 */
namespace VelmeRex.BI.Classe
{
    using System;
    using System.Collections.Generic;
    using MyCore.FW.Helper;
    using MyException.FW.Classe;
    using MyFile.Data.Helper;
    using GalroVik.FW.Interface;
    using MyPersistance.FW.Persistance.Classe;
    using MyPersistance.FW.Persistance.Interface;
    using MyKernel.BI.Attribut;
    using MyKernel.BI.BI.Helper;
    using MyKernel.BI.BI.Interface;
    using MyKernel.BI.BI.Classe;

    [ClasseAutomatizedAttribute(InitialiserAuCharger = false)]
    public abstract class DashboardBase : IMyComposite<DashboardBase, DashboardGroupe, List<DashboardBase>>, INom, IIdentifiableModifiable, ICollaboratif, IEnregistrerHeritage, IInfoExtension, IChargerHeritable, IEnregistrable, INomComplet, ICopyable
    {
        #region Fields
        private InfoExtension _InfoExtension;        
        private string _Nom;
        private string _Identifiant;
        private Droit _Droit;
        private DashboardGroupe _Parent;
        /// <summary>
        /// Created once in the constructor and never reassigned; Copy fills this instance rather
        /// than replacing it.
        /// </summary>
        private readonly ConteneurCollaboratif _Collaboratif;
        #endregion Fields

        #region Méthodes abstraites

        public abstract bool IsPubliable(GestionUtilisateurs gestion, MyKernel.BI.Securite.Classe.Utilisateur utilisateurLogged);

        public abstract bool IsModifiable(GestionUtilisateurs gestion, MyKernel.BI.Securite.Classe.Utilisateur utilisateurLogged);

        public abstract ICopyable CreerInstance();

        public abstract string Cle { get; }
        #endregion Méthodes abstraites

        #region Constructeur

        /// <summary>
        /// Starts at -1 and changes only through the property or SetNiveauAEnregistrer.
        /// </summary>
        private int _NiveauHeritageAEnregistrer = -1;

        /// <summary>
        /// The virtual Initialiser runs first, so an override executes before the derived
        /// constructor body and cannot rely on derived fields being set yet.
        /// </summary>
        protected DashboardBase()
        {
            this.Initialiser();
            this._Collaboratif = new ConteneurCollaboratif();
        }

        /// <summary>
        /// Every node built this way gets a fresh "DB_"-prefixed identifier, which Charger, Copy or
        /// SetIdentifiant can later overwrite.
        /// </summary>
        protected DashboardBase(string nom, DashboardGroupe parent)
            : this()
        {
            this.Nom = nom;
            this.Parent = parent;
            this.Identifiant = GenererId();
        }

        #endregion Constructeur

        #region Static

        /// <summary>
        /// Replaces InfoExtension and Droit with new objects, dropping any loaded rights or
        /// extension data; the collaborative container is kept.
        /// </summary>
        public void InitialiserHeritable()
        {
            this.Initialiser();
        }

        #endregion Static

        #region Membre din INiveauHeritage
        public int NiveauHeritageAEnregistrer
        {
            get
            {
                return this._NiveauHeritageAEnregistrer;
            }
            set
            {
                this._NiveauHeritageAEnregistrer = value;
            }
        }

        /// <summary>
        /// Keeps this node and its Droit at the same level; an override should still call this so
        /// the rights follow.
        /// </summary>
        public virtual void SetNiveauAEnregistrer(int niveau)
        {
            this.NiveauHeritageAEnregistrer = niveau;
            this.Droit.SetNiveauAEnregistrer(niveau);
        }
        #endregion

        #region Static

        #region GenererId

        /// <summary>
        /// Each call yields "DB_" followed by a newly generated GUID, so ids made here differ from
        /// those made by GenererEtModifierIdDashboard, which use the generator's prefix.
        /// </summary>
        public static string GenererId()
        {
            return "DB_" + Guid.NewGuid().ToString();
        }

        #endregion GenererId

        #endregion Static

        #region Getseturs

        [ProprieteAutomatizedAttribute(Cle = "InfoExtension", ValeurParDefaut = "$new InfoExtension()$", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public InfoExtension InfoExtension
        {
            get
            {
                return this._InfoExtension;
            }
            set
            {
                this._InfoExtension = value;
            }
        }

        [ProprieteAutomatizedAttribute(Cle = "Name", IsPersistant = false, IsInitialiser = false)]
        public string Nom
        {
            get
            {
                return this._Nom;
            }
            set
            {
                this._Nom = value;
            }
        }

        [ProprieteAutomatizedAttribute(Cle = "ID", ValeurParDefaut = "", IsInitialiser = false)]
        public string Identifiant
        {
            get
            {
                return this._Identifiant;
            }
            private set
            {
                this._Identifiant = value;
            }
        }

        [ProprieteAutomatizedAttribute(Cle = "Authorization", TypeDeCopie = EnumCasDeCopie.TypeDObjet, ValeurParDefaut = "$new Droit()$", IsToujoursEnregistrer = true, ConditionEnregistrer = "!Droit.IsEnregistrerVide()")]
        public Droit Droit
        {
            get
            {
                return this._Droit;
            }
            private set
            {
                this._Droit = value;
            }
        }

        [ProprieteAutomatizedAttribute(IsPersistant = false, IsInitialiser = false, Cle = "Parent", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public DashboardGroupe Parent
        {
            get
            {
                return this._Parent;
            }
            set
            {
                this._Parent = value;
            }
        }
        /// <summary>
        /// Explicit implementation so that code holding the non-generic IMyComposite sees the same
        /// parent as the typed property.
        /// </summary>
        IMyGroupe IMyComposite.Parent
        {
            get
            {
                return this.Parent;
            }
        }

        /// <summary>
        /// Appends this node's name to its folder path; for X inside Q1 inside Ventes under Root,
        /// the parts combined are Ventes, Q1 and X, in that order.
        /// </summary>
        public string NomComplet
        {
            get
            {
                return PathHelper.Combiner(this.GetPathDossierParent(), this.Nom);
            }
        }

        /// <summary>
        /// Returns empty when there is no parent or the parent is named "Root", which ends the
        /// recursion, so the root group never appears in a path; otherwise it prefixes the parent's
        /// own folder path to the parent's name.
        /// </summary>
        public string GetPathDossierParent()
        {
            if ((this.Parent == null) || (this.Parent.Nom == "Root"))
            {
                return string.Empty;
            }
            return PathHelper.Combiner(this.Parent.GetPathDossierParent(), this.Parent.Nom);
        }

        /// <summary>
        /// Prefers the parent's identifier and falls back to its full path when that id is null or
        /// empty; with no parent both lookups give null, so null is returned.
        /// </summary>
        public string GetParentIdenfiantOuNomComplet()
        {
            string idParent = this.Parent?.Identifiant;
            if (StringHelper.IsStringNullOrEmpty(idParent))
            {
                idParent = this.Parent?.NomComplet;
            }

            return idParent;
        }

        /// <summary>
        /// Public route to the private Identifiant setter; no check is made on the new value.
        /// </summary>
        public void SetIdentifiant(string newId)
        {
            this.Identifiant = newId;
        }

        [ProprieteAutomatizedAttribute(IsPersistant = false, IsInitialiser = false, ValeurParDefaut = "$new ConteneurCollaboratif<Modele>(this)$", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public ConteneurCollaboratif Collaboratif
        {
            get
            {
                return this._Collaboratif;
            }
        }
        #endregion

        #region Méthodes

        /// <summary>
        /// Base nodes contribute an empty group; DashboardGroupe overrides this and nests this base
        /// result inside its own group.
        /// </summary>
        public virtual GroupePersistantDico EnregistrerPreChargement()
        {
            return new GroupePersistantDico();
        }

        /// <summary>
        /// Only replaces the id when forced or when none is set; the new id is the generator's
        /// prefix for this node, an underscore and a new GUID.
        /// </summary>
        public void GenererEtModifierIdDashboard(IGenerateurIdentifiant<DashboardBase> generateur, bool isForcer)
        {
            if (isForcer || string.IsNullOrEmpty(this.Identifiant))
            {
                GenerateurIdentifiant.ModifierId(generateur, this, generateur.GetPrefixeIdentifiant(this) + "_" + Guid.NewGuid().ToString(), false);
            }
        }

        #region IEnregistrable Members

        /// <summary>
        /// Loads into the InfoExtension and Droit objects already held rather than creating new
        /// ones, and a missing ID key leaves an empty identifier. No errors are added to the
        /// returned list here.
        /// </summary>
        public virtual RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            RetourAvecListErreur retour = new RetourAvecListErreur();

            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, this.InfoExtension, "InfoExtension");
            this.Identifiant = groupe.GetProprieteAndRemove("ID", null, string.Empty);
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, this.Droit, "Authorization");

            return retour;
        }

        /// <summary>
        /// Writes the keys Charger reads, in the same order; Authorization is written only when
        /// Droit reports something to save.
        /// </summary>
        public virtual void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterIEnregistrable(args, this.InfoExtension, false, "InfoExtension");
            groupe.AjouterValeur(this.Identifiant, "ID", string.Empty);
            if (!this.Droit.IsEnregistrerVide())
            {
                groupe.AjouterIEnregistrable(args, this.Droit, true, "Authorization");
            }
        }

        #endregion IEnregistrable Members

        #region ICoyable Members

        /// <summary>
        /// Throws when the source is not a DashboardBase. Nom, Identifiant and Parent are assigned
        /// as they are, so the copy carries the same id and points at the same parent without being
        /// added to that parent's list.
        /// </summary>
        public virtual void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            DashboardBase actCopie = elementACopier as DashboardBase;
            if (actCopie == null)
            {
                throw new MyCore.FW.Classe.InterneException("Impossible de copier " + elementACopier.GetType() + " depuis " + this.GetType());
            }
            this.InfoExtension.Copy(actCopie.InfoExtension, copyArgs);
            this.Nom = actCopie.Nom;
            this.Identifiant = actCopie.Identifiant;
            this.Droit.Copy(actCopie.Droit, copyArgs);
            this.Parent = actCopie.Parent;
            this.Collaboratif.Copy(actCopie.Collaboratif, copyArgs);
        }

        #endregion ICoyable Members
        #endregion
        #region IChargerHeritable Membres

        /// <summary>
        /// Runs from the constructor and from InitialiserHeritable; it leaves Nom, Identifiant,
        /// Parent and the collaborative container untouched.
        /// </summary>
        protected virtual void Initialiser()
        {
            this.InfoExtension = new InfoExtension();
            this.Droit = new Droit();
        }
        #endregion
    }
}
