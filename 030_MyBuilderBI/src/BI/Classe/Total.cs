using System;
using System.Collections.Generic;
using MyBuilder.Engine.Base.MyEnum;
using MyBuilder.Engine.Classe.Domaine.Classe;
using MyBuilder.Engine.Exception;
using MyBuilder.Engine.Interface;
using MyBuilder.Source_des_données.Classe.Utilitaire;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Exception;
using GalroVik.FW.Interface;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Attribut;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyPersistance.FW.Persistance.Utils;
using MyTableur.FW.Exception;
using MyTranslation.FW;
using MyKernel.BI.BI.MyEnum;
using MyBuilder.Engine.Base.BI;
using MyBuilder.Engine.Base.BI.Interface;
using MyBuilder.Engine.BI.Classe.Grille;
using MyBuilder.BI.BI.Classe.Grille;
using MyBuilder.Engine.Classe.Delegue;
using MyBuilder.Engine.Utilitaire;
using MyBuilder.Source_des_données.Data.Classe.Utilitaire;
using MyBuilder.Source_des_données.BI.Classe.SQL;
using MyBuilder.Engine.BI.Interface;

namespace MyBuilder.BI.BI.Classe
{
    /// <summary>
    /// The attribute declares post-copy, pre-save and post-load hooks, which the private methods
    /// below implement.
    /// </summary>
    [ClasseAutomatized(Cle = nameof(Total), HasPostCopy = true, HasPreEnregistrer = true, HasPostCharger = true)]
    public sealed partial class Total : IReadOnlyTotal, ICopyable, IEnregistrable
    {
        IChampOwner _donneeOwner;
        string _libelle;
        EnumAgregation _agregationGenerale;

        [ProprieteAutomatized(Cle = "RegroupementSur", ValeurParDefaut = "")]
        string _regroupementSurIdentifiant;

        IChampSousTotal _regroupementSur;
        Guid _identifiant;
        bool _isBaseSurSource;
        /// <summary>
        /// Set only by constructors; true unless the three-argument constructor passes false.
        /// </summary>
        readonly bool _isAffecteNomDimension;
        EnumMasqueAffichage _masque;

        public Total()
        {
            Initialiser();
            _isAffecteNomDimension = true;
        }

        public Total(string libelle) : this() => Libelle = libelle;

        /// <summary>
        /// Constructeur de Total avec une agrégation générale.
        /// </summary>
        /// <param name="agregationGenerale"></param>
        internal Total(EnumAgregation agregationGenerale) : this() => AgregationGenerale = agregationGenerale;

        /// <summary>
        /// Constructeur de Total.
        /// </summary>
        /// <param name="agregationGenerale"></param>
        /// <param name="isAffecteNomDimension"></param>
        /// <param name="isIsBaseSurSource"></param>
        public Total(EnumAgregation agregationGenerale, bool isAffecteNomDimension , bool isIsBaseSurSource) : this(agregationGenerale)
        {
            _isAffecteNomDimension = isAffecteNomDimension;
            IsBaseSurSource = isIsBaseSurSource;
        }

        /// <summary>
        /// Shared read-only instance with raw aggregation and no source basis.
        /// </summary>
        public static readonly IReadOnlyTotal TotalTriSurIndicateur = new Total(EnumAgregation.Aucune, isAffecteNomDimension:true, isIsBaseSurSource:false);

        /// <summary>
        /// Resolves the grouping field from the stored identifier when only the identifier is
        /// known, then resynchronises the identifier with the result, so an unresolved id becomes
        /// empty.
        /// </summary>
        internal void InitialiserChampsOwner(IChampOwner donneeOwner)
        {
            if (RegroupementSur == null)
            {
                RegroupementSur = donneeOwner.GetChampByIdentifiant<ChampReport>(_regroupementSurIdentifiant);
            }

            _regroupementSurIdentifiant = RegroupementSur == null ? string.Empty : RegroupementSur.Identifiant;
        }

        [ProprieteAutomatized(Cle = "Label", CleGray = nameof(Libelle), IsToujoursEnregistrer = true, ValeurParDefaut = "")]
        public string Libelle
        {
            get => _libelle;
            set => _libelle = value;
        }

        [ProprieteAutomatized(Cle = "GeneralAggregation", CleGray = nameof(AgregationGenerale), ValeurParDefaut = EnumAgregation.Aucune)]
        public EnumAgregation AgregationGenerale
        {
            get => _agregationGenerale;
            set => _agregationGenerale = value;
        }
        
        [ProprieteAutomatized(ValeurParDefaut = null, IsPersistant = false)]
        public IChampSousTotal RegroupementSur
        {
            get => _regroupementSur;

            // A field is kept when not null; for null both the field and its identifier are
            // cleared.
            set
            {
                if (value != null)
                {
                    _regroupementSur = value;
                    _regroupementSurIdentifiant = value.Identifiant;
                }
                else
                {
                    _regroupementSur = null;
                    _regroupementSurIdentifiant = string.Empty;
                }
            }
        }
        
        [ProprieteAutomatized(ValeurParDefaut = "$" + nameof(Guid) + "." + nameof(Guid.NewGuid) + "()$", Cle = nameof(Identifiant), IsPersistant = false)]
        public Guid Identifiant
        {
            get => _identifiant;
            private set => _identifiant = value;
        }

        [ProprieteAutomatized(Cle = "BaseSurSource", ValeurParDefaut = false)]
        public bool IsBaseSurSource
        {
            get => _isBaseSurSource;
            set => _isBaseSurSource = value;
        }

        public bool IsAffecteNomDimension => _isAffecteNomDimension;

        public EnumMasqueAffichage Masque
        {
            get => _masque;
            set => _masque = value;
        }

        #region Méthodes privées

        void CopyPriv(Total total) => _donneeOwner = total._donneeOwner;

        void EnregistrerPrivPostNouvelleNomenatureSaisie(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // Refreshes the identifier from the current field before it is written.
            _regroupementSurIdentifiant = RegroupementSur == null ? string.Empty : RegroupementSur.Identifiant;

            // The identifier is persisted only for this save mode; otherwise each load keeps the
            // new Guid from Initialiser.
            if (args == EnumEnregistrerArgs.EnregistrerNomenature)
            {
                groupe.AjouterValeur(Identifiant.ToString(), nameof(Identifiant));
            }
        }

        RetourAvecListErreur ChargerPrivPostNouvelleNomenatureSaisie(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // Replaces the translated value placeholder in the label with the rule value term,
            // case-insensitively.
#if AUTRE_VERSION_REPORT
            Libelle = StringHelper.Remplacer(Libelle, Traduction.rs_ValeurAccolade, Constante.REPORT_REGLE_TERME_VALEUR, StringComparison.OrdinalIgnoreCase);
#endif

            if (args == EnumEnregistrerArgs.EnregistrerNomenature)
            {
                string id = groupe.GetProprieteAndRemove(nameof(Identifiant), string.Empty);
                // An empty stored identifier keeps the Guid generated by Initialiser.
                if (!string.IsNullOrEmpty(id))
                {
                    Identifiant = new Guid(id);
                }
            }

            return new RetourAvecListErreur();
        }

        #endregion

        #region Implementation de IPersistable

        public MyKernel.BI.BI.Interface.ICopyable CreerInstance() => new Total();

        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            Initialiser();
            RetourAvecListErreur ret = new RetourAvecListErreur();
            Libelle = groupe.GetProprieteAndRemove<string>(nameof(Libelle), nameof(Libelle), string.Empty);
            AgregationGenerale = groupe.GetProprieteAndRemove<EnumAgregation>(nameof(AgregationGenerale), nameof(AgregationGenerale), EnumAgregation.Aucune, null);
            // Only the identifier is loaded; the field itself is resolved later by
            // InitialiserChampsOwner.
            _regroupementSurIdentifiant = groupe.GetProprieteAndRemove<string>(nameof(RegroupementSur), null, string.Empty);
            IsBaseSurSource = groupe.GetProprieteAndRemove<bool>(nameof(IsBaseSurSource), null, false);

            RetourAvecListErreur nouvelle = ChargerPrivPostNouvelleNomenatureSaisie(groupe, args);
            if (!nouvelle.IsOperationReussie)
            {
                ret.AddRange(nouvelle);
            }

            return ret;
        }

        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // Must run first so the grouping identifier written below is current.
            EnregistrerPrivPostNouvelleNomenatureSaisie(groupe, args);
            groupe.AjouterValeur(Libelle, nameof(Libelle));
            groupe.AjouterValeur(AgregationGenerale, nameof(AgregationGenerale), EnumAgregation.Aucune);
            groupe.AjouterValeur(_regroupementSurIdentifiant, nameof(RegroupementSur), string.Empty);
            groupe.AjouterValeur(IsBaseSurSource, nameof(IsBaseSurSource), false);
        }

        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            if (elementACopier is not Total totalACopier)
            {
                throw new InterneException($"Une instance de {elementACopier.GetType()} a été copiée dans une instance de {GetType()}");
            }

            Libelle = totalACopier.Libelle;
            // The aggregation is copied before the grouping field and the source flag because both
            // setters depend on it.
            AgregationGenerale = totalACopier.AgregationGenerale;
            _regroupementSurIdentifiant = totalACopier._regroupementSurIdentifiant;
            // If the source has no resolved field, this clears the identifier copied just above.
            RegroupementSur = totalACopier.RegroupementSur;
            // The copy shares the source's identifier rather than getting a new one.
            Identifiant = totalACopier.Identifiant;
            IsBaseSurSource = totalACopier.IsBaseSurSource;
            CopyPriv(totalACopier);
        }

        void Initialiser()
        {
            Libelle = string.Empty;
            AgregationGenerale = EnumAgregation.Aucune;
            _regroupementSurIdentifiant = string.Empty;
            RegroupementSur = null;
            // Each new instance gets a fresh identifier until one is loaded or copied.
            Identifiant = Guid.NewGuid();
            IsBaseSurSource = false;
        }

        public string Cle => nameof(Total);

        #endregion
    }
}
