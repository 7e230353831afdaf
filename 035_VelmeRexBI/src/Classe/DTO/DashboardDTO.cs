/*
 * Holds a dashboard's tabs, glossary, conditions, theme, owners, publication window and
 * data-timestamp state, and moves them between the object and a GroupePersistantDico key/value
 * group. Initialiser puts every field to its default. Charger calls it first and then reads each
 * value from the group under its property name, which is the same key Enregistrer writes. Copy
 * fills this instance from another DashboardDTO, copying nested lists and objects into the ones
 * already held here. SetConfiguration makes CompareNetObjects treat null and empty strings as
 * equal.
 */
using KellermanSoftware.CompareNetObjects;
using VelmeRex.BI.Classe.DTO.Enum;
using VelmeRex.BI.Helper;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Classe.DTO;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Helper;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VelmeRex.BI.Classe.DTO
{
    /// <summary>Représente un dashboard</summary>
    [DataContract]
    [ClasseAutomatized(Cle = "Dashboard", HasPostCharger = true, HasPreEnregistrer = true)]
    public sealed class DashboardDTO : IObjetComparable, ICopyable, IEnregistrable
    {
        #region Attributs
        private string nom;
        private string id;
        private string révision;
        /// <summary>
        /// Initialiser assigns a new list to Tabs, so a Tabs list read before Charger is not the
        /// one the object holds afterwards.
        /// </summary>
        private List<OngletDTO> tabs = new List<OngletDTO>();
        private EnumPositionConditionsDTO positionConditions;
        private List<ItemGlossaireDTO> glossaire = new List<ItemGlossaireDTO>();
        private List<CenterReportBaseDTO> conditions = new List<CenterReportBaseDTO>();
        private bool isConditionValider;
        private ThemeDashboardDTO theme;
        /// <summary>
        /// Unlike the lists above, this field has no initializer; Initialiser, which both
        /// constructors run first, gives it an empty list before anything reads it.
        /// </summary>
        private List<string> proprietaireDashboard;
        private List<InfoExtensionDTO> extentionActive;
        private string? description;
        private List<string>? proprietaires;
        private string? dateDebutPublication;
        private string? dateFinPublication;
        /// <summary>
        /// Also left null at declaration; Initialiser creates the CenterInfoExtensionDTO that
        /// Charger and Copy later fill in place.
        /// </summary>
        private CenterInfoExtensionDTO infoExtension;
        private string? nomProjet;
        private bool isFavori;
        private string? dateDernierMiseAJourDonnees;
        private EnumEtatHorodatageReport etatHorodatageReport;
        #endregion

        #region Constructeur
        /// <inheritdoc />
        public DashboardDTO()
        {
            // Ensures every list and nested object is non-null before any property is read or Copy
            // writes into Tabs, Theme or InfoExtension.
            Initialiser();
        }

        /// <inheritdoc />
        public DashboardDTO(GroupePersistantBinaire groupe) : this()
        {
            // Converts the binary group to a dictionary group and loads it with default arguments
            // and no Gray loading; Charger runs Initialiser again, so the state set by this() is
            // reset before reading.
            Charger(groupe.ToGroupePersistantDico(), EnumEnregistrerArgs.Default, false);
        }
        #endregion

        #region Properties
        /// <summary>
        /// The ProprieteAutomatized key and the DataMember name are "name", while Charger and
        /// Enregistrer use nameof(Name), which is "Name".
        /// </summary>
        [ProprieteAutomatized("name")]
        [DataMember(Name = "name")]
        public string? Name
        {
            get { return nom; }
            set { nom = value; }
        }

        [ProprieteAutomatized("id")]
        [DataMember(Name = "id")]
        public string? Id
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// Charger, Enregistrer, Copy and Initialiser leave Revision alone; in this class its value
        /// moves only through the DataMember "revision".
        /// </summary>
        [DataMember(Name = "revision")]
        public string? Revision
        {
            get { return révision; }
            set { révision = value; }
        }

        [DataMember(Name = "tabs")]
        [ProprieteAutomatized("tabs", FuncDeCreationDefaut: "$_ => new OngletDTO()$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
        public List<OngletDTO> Tabs
        {
            get { return tabs; }
            set { tabs = value; }
        }

        [DataMember(Name = "conditionsPosition")]
        [ProprieteAutomatized("conditionsPosition", ValeurParDefaut: EnumPositionConditionsDTO.Haut)]
        public EnumPositionConditionsDTO ConditionsPosition
        {
            get { return positionConditions; }
            set { positionConditions = value; }
        }

        [DataMember(Name = "glossary")]
        [ProprieteAutomatized("glossary", FuncDeCreationDefaut: "$_ => new ItemGlossaireDTO()$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
        public List<ItemGlossaireDTO> Glossaire
        {
            get { return glossaire; }
            // Private setter: only Initialiser replaces this list, while Charger and Copy pass the
            // current list to helpers instead of assigning a new one.
            private set { glossaire = value; }
        }

        /// <summary>
        /// Marked IsPersistant = false in the attribute; Enregistrer still writes it through
        /// EnregistrerConditions, and Charger reads it back last through ChargerConditions.
        /// </summary>
        [DataMember(Name = "conditions")]
        [ProprieteAutomatized("conditions", FuncDeCreationDefaut: "$new List<CenterReportBaseDTO>()$", IsPersistant = false, TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
        public List<CenterReportBaseDTO> Conditions
        {
            get { return conditions; }
            set { conditions = value; }
        }

        [DataMember(Name = "isConditionValider")]
        [ProprieteAutomatized("isConditionValider", ValeurParDefaut: false)]
        public bool IsConditionValider
        {
            get { return isConditionValider; }
            set { isConditionValider = value; }
        }

        [DataMember(Name = "theme")]
        [ProprieteAutomatized("ThemeDashboard", FuncDeCreationDefaut: "$new ThemeDashboardDTO()$", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public ThemeDashboardDTO Theme
        {
            get { return theme; }
            set { theme = value; }
        }

        [DataMember(Name = "dashboardOwners")]
        [ProprieteAutomatized("dashboardOwners", FuncDeCreationDefaut: "$ new List<string>()$", TypeDeCopie = EnumCasDeCopie.ListeDeTypeDeBase)]
        public List<string> ProprietairesDashboard
        {
            get { return proprietaireDashboard; }
            set { proprietaireDashboard = value; }
        }

        [DataMember(Name = "connectors")]
        [ProprieteAutomatized("connectors", FuncDeCreationDefaut: "$_ => new InfoExtensionDTO()$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
        public List<InfoExtensionDTO> ExtensionsActives
        {
            get { return extentionActive; }
            set { extentionActive = value; }
        }

        [DataMember(Name = "description")]
        [ProprieteAutomatized("description", ConditionEnregistrer = "Description != null || Description != String.Empty")]
        public string? Description
        {
            get { return description; }
            set { description = value; }
        }

        /// <summary>
        /// Proprietaires, StartPublication, EndPublication, InfoExtension and NomProjet carry no
        /// DataMember, so DataContract serialization skips them; they move only through Charger,
        /// Enregistrer and Copy.
        /// </summary>
        [ProprieteAutomatized("owners", FuncDeCreationDefaut: "$new List<string>()$", TypeDeCopie = EnumCasDeCopie.ListeDeTypeDeBase)]
        public List<string>? Proprietaires
        {
            get { return proprietaires; }
            set { proprietaires = value; }
        }

        [ProprieteAutomatized("startPublication")]
        public string? StartPublication
        {
            get { return dateDebutPublication; }
            set { dateDebutPublication = value; }
        }

        [ProprieteAutomatized("endPublication")]
        public string? EndPublication
        {
            get { return dateFinPublication; }
            set { dateFinPublication = value; }
        }

        [ProprieteAutomatized("infoExtension", FuncDeCreationDefaut: "$new CenterInfoExtensionDTO()$", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public CenterInfoExtensionDTO InfoExtension
        {
            get { return infoExtension; }
            set { infoExtension = value; }
        }

        [ProprieteAutomatized("NomProjet")]
        public string? NomProjet
        {
            get { return nomProjet; }
            set { nomProjet = value; }
        }

        [DataMember(Name = "IsFavori")]
        [ProprieteAutomatized("IsFavori", ValeurParDefaut: false)]
        public bool IsFavori
        {
            get { return isFavori; }
            set { isFavori = value; }
        }

        [DataMember(Name = "dateLastETLUpdate")]
        [ProprieteAutomatized("dateLastETLUpdate")]
        public string? DateDernierMiseAJourDonnees
        {
            get { return dateDernierMiseAJourDonnees; }
            set { dateDernierMiseAJourDonnees = value; }
        }

        [DataMember(Name = "etatHorodatage")]
        [ProprieteAutomatized("EtatHorodatage", ValeurParDefaut: EnumEtatHorodatageReport.DonneesDisponible)]
        public EnumEtatHorodatageReport EtatHorodatageReport
        {
            get { return etatHorodatageReport; }
            set { etatHorodatageReport = value; }
        }
        #endregion

        #region Méthodes
        /// <summary>Complète la configuration de comparaison</summary>
        /// <param name="configurationACompleter">Configuration de comparaison à compléter</param>
        public void SetConfiguration(ComparisonConfig configurationACompleter)
        {
            // With this flag set, a dashboard whose Description is null and one whose Description
            // is "" produce no difference on that property.
            configurationACompleter.TreatStringEmptyAndNullTheSame = true;
        }
        #endregion

        #region Private Methode
        /// <summary>
        /// Stores Conditions under the key "Conditions", the same nameof key that ChargerConditions
        /// checks for.
        /// </summary>
        private void EnregistrerConditions(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterFromList(args, Conditions, nameof(Conditions));
        }

        /// <summary>Méthode permettant de charger les conditions du dashboard</summary>
        /// <param name="groupe"><inheritdoc cref="GroupePersistantDico"/></param>
        /// <param name="args">Arguments de chargement</param>
        /// <param name="isChargerDepuisGray">Indique si le chargement se fait depuis Gray</param>
        /// <returns><inheritdoc cref="RetourAvecListErreur"/></returns>
        private RetourAvecListErreur ChargerConditions(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // For a group saved without conditions, an empty result is returned and Conditions
            // stays the empty list Initialiser created.
            if (!groupe.Contains(nameof(Conditions)))
            {
                return new RetourAvecListErreur();
            }

            // A new list is handed to DashboardHelper, which fills it from the group under the
            // given key; the helper's result goes back to Charger.
            Conditions = new List<CenterReportBaseDTO>();
            return DashboardHelper.ChargerConditions(Conditions, groupe, nameof(Conditions), args);
        }
        #endregion

        #region Interface Methode
        public ICopyable CreerInstance()
        {
            return new DashboardDTO();
        }

        /// <summary>
        /// Initialiser runs first, so no value survives from an earlier load; scalar reads pass the
        /// same defaults that Initialiser sets and Enregistrer passes.
        /// </summary>
        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            Initialiser();
            RetourAvecListErreur retour = new RetourAvecListErreur();

            Name = groupe.GetProprieteAndRemove(nameof(Name));
            Id = groupe.GetProprieteAndRemove(nameof(Id));

            // Errors from list and nested loads are added to retour instead of ending the method,
            // so the keys after them are still read.
            retour.AddRange(groupe.GetListAndRemove(Tabs, isChargerDepuisGray, args, nameof(Tabs), valeurDefaut: x => new OngletDTO()));
            ConditionsPosition = groupe.GetProprieteAndRemove(nameof(ConditionsPosition), defaultValue: EnumPositionConditionsDTO.Haut);
            retour.AddRange(groupe.GetListAndRemove(Glossaire, isChargerDepuisGray, args, nameof(Glossaire), valeurDefaut: x => new ItemGlossaireDTO()));
            IsConditionValider = groupe.GetProprieteAndRemove(nameof(IsConditionValider), defaultValue: false);
            // Theme is loaded into the instance Initialiser just created, so that object must
            // already exist before this call.
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, Theme, nameof(Theme));
            // Owner strings go into the existing list, and this call returns no errors to merge.
            groupe.FillIListAndRemove(ProprietairesDashboard, nameof(ProprietairesDashboard));
            retour.AddRange(groupe.GetListAndRemove(ExtensionsActives, isChargerDepuisGray, args, nameof(ExtensionsActives), valeurDefaut: x => new InfoExtensionDTO()));

            Description = groupe.GetProprieteAndRemove(nameof(Description));
            groupe.FillIListAndRemove(Proprietaires, nameof(Proprietaires));
            StartPublication = groupe.GetProprieteAndRemove(nameof(StartPublication));
            EndPublication = groupe.GetProprieteAndRemove(nameof(EndPublication));
            // InfoExtension, like Theme, is filled in place in the object Initialiser created.
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, InfoExtension, nameof(InfoExtension));
            NomProjet = groupe.GetProprieteAndRemove(nameof(NomProjet));
            IsFavori = groupe.GetProprieteAndRemove(nameof(IsFavori), defaultValue: false);
            DateDernierMiseAJourDonnees = groupe.GetProprieteAndRemove(nameof(DateDernierMiseAJourDonnees));
            EtatHorodatageReport = groupe.GetProprieteAndRemove(nameof(EtatHorodatageReport), defaultValue: EnumEtatHorodatageReport.DonneesDisponible);

            // Conditions are loaded after every other value, and their errors are added to retour
            // only when that load reports failure.
            RetourAvecListErreur retourConditionsAAjouter = ChargerConditions(groupe, args, isChargerDepuisGray);
            if (!retourConditionsAAjouter.IsOperationReussie)
            {
                retour.AddRange(retourConditionsAAjouter);
            }
            return retour;
        }

        /// <summary>
        /// Writes each value under its nameof key, the same keys Charger reads; Conditions are
        /// written first, before Name.
        /// </summary>
        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            EnregistrerConditions(groupe, args);
            groupe.AjouterValeur(Name, nameof(Name));
            groupe.AjouterValeur(Id, nameof(Id));
            groupe.AjouterFromList(args, Tabs, nameof(Tabs));
            // The defaults given here match the ones Charger passes and Initialiser sets: Haut,
            // false and DonneesDisponible.
            groupe.AjouterValeur(ConditionsPosition, nameof(ConditionsPosition), defaut: EnumPositionConditionsDTO.Haut);
            groupe.AjouterFromList(args, Glossaire, nameof(Glossaire));
            groupe.AjouterValeur(IsConditionValider, nameof(IsConditionValider), defaut: false);
            groupe.AjouterIEnregistrable(args, Theme, false, nameof(Theme));
            groupe.AjouterFromIList(ProprietairesDashboard, nameof(ProprietairesDashboard));
            groupe.AjouterFromList(args, ExtensionsActives, nameof(ExtensionsActives));

            if (this.Description != null || this.Description != String.Empty)
                groupe.AjouterValeur(this.Description, nameof(this.Description));

            groupe.AjouterFromIList(this.Proprietaires, nameof(this.Proprietaires));
            groupe.AjouterValeur(this.StartPublication, nameof(this.StartPublication));
            groupe.AjouterValeur(this.EndPublication, nameof(this.EndPublication));
            groupe.AjouterIEnregistrable(args, this.InfoExtension, false, nameof(this.InfoExtension));
            groupe.AjouterValeur(NomProjet, nameof(NomProjet));
            groupe.AjouterValeur(IsFavori, nameof(IsFavori), defaut: false);
            groupe.AjouterValeur(DateDernierMiseAJourDonnees, nameof(DateDernierMiseAJourDonnees));
            groupe.AjouterValeur(EtatHorodatageReport, nameof(EtatHorodatageReport), defaut: EnumEtatHorodatageReport.DonneesDisponible);
        }

        /// <summary>
        /// If the source is not a DashboardDTO, InterneException is thrown with both type names.
        /// </summary>
        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            DashboardDTO? dashboardACopier = elementACopier as DashboardDTO;
            if (dashboardACopier == null)
            {
                throw new InterneException($"Impossible de copier {elementACopier.GetType()} vers {GetType()}");
            }

            Name = dashboardACopier.Name;
            Id = dashboardACopier.Id;
            // Object lists are copied into this instance's own lists through Cloneur with
            // copyArgs.
            Cloneur.CopyList(this.Tabs, dashboardACopier.Tabs, copyArgs);
            ConditionsPosition = dashboardACopier.ConditionsPosition;
            Cloneur.CopyList(this.Glossaire, dashboardACopier.Glossaire, copyArgs);
            Cloneur.CopyList(this.Conditions, dashboardACopier.Conditions, copyArgs);
            IsConditionValider = dashboardACopier.IsConditionValider;
            // Theme and InfoExtension are copied into the objects already held here, so the target
            // keeps its own instances.
            this.Theme.Copy(dashboardACopier.Theme, copyArgs);
            // String lists are replaced with new List copies, so neither dashboard shares a string
            // list with the other.
            ProprietairesDashboard = new List<string>(dashboardACopier.ProprietairesDashboard);
            Cloneur.CopyList(this.ExtensionsActives, dashboardACopier.ExtensionsActives, copyArgs);

            Description = dashboardACopier.Description;
            Proprietaires = new List<string>(dashboardACopier.Proprietaires);
            StartPublication = dashboardACopier.StartPublication;
            EndPublication = dashboardACopier.EndPublication;
            InfoExtension.Copy(dashboardACopier.InfoExtension, copyArgs);
            NomProjet = dashboardACopier.NomProjet;
            IsFavori = dashboardACopier.IsFavori;
            DateDernierMiseAJourDonnees = dashboardACopier.DateDernierMiseAJourDonnees;
            EtatHorodatageReport = dashboardACopier.EtatHorodatageReport;
        }

        /// <summary>
        /// Sets every persisted property to the default that Charger and Enregistrer also use: Haut
        /// for ConditionsPosition, false for both flags and DonneesDisponible for the timestamp
        /// state. Revision is left unchanged.
        /// </summary>
        private void Initialiser()
        {
            Name = null;
            Id = null;
            Tabs = new List<OngletDTO>();
            ConditionsPosition = EnumPositionConditionsDTO.Haut;
            Glossaire = new List<ItemGlossaireDTO>();
            Conditions = new List<CenterReportBaseDTO>();
            IsConditionValider = false;
            Theme = new ThemeDashboardDTO();
            ProprietairesDashboard = new List<string>();
            ExtensionsActives = new List<InfoExtensionDTO>();
            Description = null;
            Proprietaires = new List<string>();
            StartPublication = null;
            EndPublication = null;
            InfoExtension = new CenterInfoExtensionDTO();
            NomProjet = null;
            IsFavori = false;
            DateDernierMiseAJourDonnees = null;
            EtatHorodatageReport = EnumEtatHorodatageReport.DonneesDisponible;
        }
        #endregion

        /// <summary>
        /// Same key as the Cle in the ClasseAutomatized attribute on the class.
        /// </summary>
        public string Cle => "Dashboard";
    }
}
