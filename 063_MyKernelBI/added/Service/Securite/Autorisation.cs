using System.Collections.Generic;
using System.Linq;
using GalroVik.FW.Interface;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Securite.Enum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyKernel.BI.Securite.Classe
{
    /// <summary>
    /// Autorisation d'un utilisateur ou d'un groupe sur un élément du projet (modèle, champ, tâche programmée).
    /// Son niveau d'héritage est celui de son InfoExtension.
    /// </summary>
    public abstract class AutorisationBase<T> : IEnregistrable, ICopyable, IHeritable
    {
        protected const string CleElement = "Element";
        protected const string CleAutorisation = "Authorization";

        protected AutorisationBase()
        {
            InfoExtension = new InfoExtension();
        }

        protected AutorisationBase(T element, EnumAutorisation autorised) : this()
        {
            ElementAutorised = element;
            Autorised = autorised;
        }

        public T ElementAutorised { get; protected set; }

        public T Objet => ElementAutorised;

        public EnumAutorisation Autorised { get; set; }

        public EnumAutorisation AccessType => Autorised;

        public InfoExtension InfoExtension { get; private set; }

        public Heritage Heritage => InfoExtension.Heritage;

        public string Identifiant => (ElementAutorised as IIdentifiable)?.Identifiant;

        public void AugmenterHeritageItemGroupe() => Heritage.AugmenterHeritage();

        /// <summary>
        /// Vrai si l'autorisation porte sur cet élément (même identifiant, ou même objet s'il n'en a pas).
        /// </summary>
        internal bool IsAutorisationSur(T item)
        {
            if (item is IIdentifiable identifiable && ElementAutorised is IIdentifiable)
                return Identifiant == identifiable.Identifiant;
            return EqualityComparer<T>.Default.Equals(ElementAutorised, item);
        }

        /// <summary>
        /// Retrouve l'élément à partir de son identifiant enregistré ; null s'il n'existe plus.
        /// </summary>
        protected abstract T RetrouverElement(GroupePersistantDico groupe, string identifiant);

        public virtual RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            string identifiant = groupe.GetProprieteAndRemove(CleElement);
            Autorised = groupe.GetProprieteAndRemove(CleAutorisation, (string)null, EnumAutorisation.Herited, s => System.Enum.Parse<EnumAutorisation>(s));
            InfoExtension = new InfoExtension();
            RetourAvecListErreur retour = groupe.ChargerIEnregistrable(isChargerDepuisGray, args, InfoExtension);
            ElementAutorised = RetrouverElement(groupe, identifiant);
            return retour;
        }

        public virtual void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterValeur(Identifiant, CleElement);
            groupe.AjouterValeur(Autorised.ToString(), CleAutorisation);
            groupe.AjouterIEnregistrable(args, InfoExtension);
        }

        public virtual void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            AutorisationBase<T> autre = (AutorisationBase<T>)elementACopier;
            ElementAutorised = autre.ElementAutorised;
            Autorised = autre.Autorised;
            InfoExtension.Copy(autre.InfoExtension, copyArgs);
        }

        public abstract ICopyable CreerInstance();
    }

    /// <summary>
    /// Autorisation sur un modèle du projet.
    /// </summary>
    public sealed class Autorisation<T> : AutorisationBase<T> where T : Modele
    {
        private readonly IFournisseurModele _FournisseurModele;

        public Autorisation(IFournisseurModele fournisseurModele)
        {
            _FournisseurModele = fournisseurModele;
        }

        public Autorisation(T element, EnumAutorisation autorised) : base(element, autorised) { }

        protected override T RetrouverElement(GroupePersistantDico groupe, string identifiant) =>
            string.IsNullOrEmpty(identifiant) ? null : _FournisseurModele?.GetModele(identifiant) as T;

        public override ICopyable CreerInstance() => new Autorisation<T>(_FournisseurModele);
    }

    /// <summary>
    /// Autorisation sur un champ d'un modèle.
    /// </summary>
    public sealed class AutorisationModeleChamp : AutorisationBase<ChampBase>
    {
        private const string CleModele = "Model";
        private readonly IFournisseurModele _FournisseurModele;

        public AutorisationModeleChamp(IFournisseurModele fournisseurModele)
        {
            _FournisseurModele = fournisseurModele;
        }

        public AutorisationModeleChamp(Modele modele, ChampBase champ, EnumAutorisation autorised) : base(champ, autorised)
        {
            Modele = modele;
        }

        public AutorisationModeleChamp(Modele modele, string identifiantChamp, EnumAutorisation autorised)
            : this(modele, modele?.ChampsSource.FirstOrDefault(c => c.Identifiant == identifiantChamp), autorised) { }

        public Modele Modele { get; private set; }

        public string IdModele => Modele?.Identifiant;

        public bool VerifierEnregistrement(string idModele, string idChamp) => IdModele == idModele && Identifiant == idChamp;

        protected override ChampBase RetrouverElement(GroupePersistantDico groupe, string identifiant)
        {
            string idModele = groupe.GetProprieteAndRemove(CleModele);
            Modele = string.IsNullOrEmpty(idModele) ? null : _FournisseurModele?.GetModele(idModele);
            return Modele?.ChampsSource.FirstOrDefault(c => c.Identifiant == identifiant);
        }

        public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            base.Enregistrer(groupe, args);
            groupe.AjouterValeur(IdModele, CleModele);
        }

        public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            base.Copy(elementACopier, copyArgs);
            Modele = ((AutorisationModeleChamp)elementACopier).Modele;
        }

        public override ICopyable CreerInstance() => new AutorisationModeleChamp(_FournisseurModele);
    }

    /// <summary>
    /// Autorisation sur une tâche programmée (ETL ou diffusion). L'élément n'est retrouvé qu'à FinirChargement,
    /// une fois toutes les tâches chargées.
    /// </summary>
    public sealed class AutorisationProgrammable : AutorisationBase<IProgrammable>
    {
        private string _IdentifiantACharger;

        public AutorisationProgrammable() { }

        public AutorisationProgrammable(IProgrammable item, EnumAutorisation autorised) : base(item, autorised) { }

        public IProgrammable Item => ElementAutorised;

        /// <summary>
        /// Faux tant que la tâche n'a pas été retrouvée par FinirChargement.
        /// </summary>
        public bool IsChargerCorrectement => ElementAutorised != null;

        public bool IsAutorisationProgrammableValide() => !string.IsNullOrEmpty(_IdentifiantACharger) || ElementAutorised != null;

        protected override IProgrammable RetrouverElement(GroupePersistantDico groupe, string identifiant)
        {
            _IdentifiantACharger = identifiant;
            return null;
        }

        public void FinirChargement(IGenerateurIdentifiant<IProgrammable> generateur)
        {
            if (ElementAutorised == null && !string.IsNullOrEmpty(_IdentifiantACharger))
                ElementAutorised = generateur.GetByIdentifiant(_IdentifiantACharger, null);
        }

        public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterValeur(Identifiant ?? _IdentifiantACharger, CleElement);
            groupe.AjouterValeur(Autorised.ToString(), CleAutorisation);
            groupe.AjouterIEnregistrable(args, InfoExtension);
        }

        public override ICopyable CreerInstance() => new AutorisationProgrammable();
    }
}
