/*
 * Models a file or web-service data source (Excel, text or XML/JSON) whose first table holds the
 * source fields. The model type given at construction sets the default ConfigurationFichier, the
 * persistence key in Cle and the query engine type. Charger runs the base load, then PostCharger
 * to rebuild the configuration from the stored group, then PreCharger to resolve the server file
 * path, turn zone references in Excel formulas and filters into dimension fields, and re-interpret
 * web-service URL parameters. Enregistrer and Copy write or copy the configuration, the system
 * flag and the two server path fields.
 */
using MyCore.FW;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Execution.Formule.Helper;
using MyKernel.BI.Execution.Helper;
using MyKernel.BI.Moteur.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace MyKernel.BI.BI.Classe
{
    [DebuggerDisplay("Nom = {Nom}")]
    [ClasseAutomatized(HasPreEnregistrer = true, HasPreCharger = true, HasPreCopy = true, HasPostCharger = true)]
    public partial class ModeleFichier : Modele, ICopyable
    {
        /// <summary>
        /// Parameterless constructor used by CreerInstance: empty name, no parent, an Excel file
        /// configuration and no builder flag, so load or copy can then fill in the real values.
        /// </summary>
        private ModeleFichier() : this("", null, new ConfigurationFichier(EnumStructure.Excel, EnumAcces.Fichier), EnumTypeModele.Excel, false)
        {
        }

        /// <summary>
        /// The chained constructor sets _IsModeleMySystem to false first; this body runs after it
        /// and sets the flag back to true.
        /// </summary>
        public ModeleFichier(string nom, Dossier parent, EnumTypeModele type, bool isBuilderAndCo) : this(nom, parent, GetDefaultConfig(type), type, isBuilderAndCo)
        {
            _IsModeleMySystem = true;
        }

        public ModeleFichier(string nom, Dossier parent, ConfigurationFichier configuration, EnumTypeModele type) : this(nom, parent, configuration, type, false)
        {
            _IsModeleMySystem = true;
        }

        /// <summary>
        /// The base constructor runs first, so _IsBuilderAndCo is already set when ChargementETL is
        /// chosen: builder models load without ETL and all others with ETL.
        /// </summary>
        public ModeleFichier(string nom, Dossier parent, ConfigurationFichier configuration, EnumTypeModele type, bool isBuilderAndCo) : base(nom, parent, isBuilderAndCo)
        {
            _IsModeleMySystem = false;
            _TypeModele = type;
            Configuration = configuration;
            ChargementETL = _IsBuilderAndCo ? EnumChargementETL.SansETL : EnumChargementETL.AvecETL;
        }

        /// <summary>
        /// Maps each supported model type to a structure and access pair, for example WebService
        /// gives XmlJson with WebService access; any other type throws InterneException.
        /// </summary>
        static ConfigurationFichier GetDefaultConfig(EnumTypeModele type)
        {
            EnumStructure estructure;
            EnumAcces eacces;
            switch (type)
            {
                case EnumTypeModele.Excel:
                    estructure = EnumStructure.Excel;
                    eacces = EnumAcces.Fichier;
                    break;
                case EnumTypeModele.Texte:
                    estructure = EnumStructure.Texte;
                    eacces = EnumAcces.Fichier;
                    break;
                case EnumTypeModele.WebService:
                    estructure = EnumStructure.XmlJson;
                    eacces = EnumAcces.WebService;
                    break;
                default:
                    throw new InterneException("Default value not implemented !");
            }

            return new ConfigurationFichier(estructure, eacces);
        }

        /// <summary>
        /// The save condition in this attribute is the same test that Enregistrer applies before
        /// writing the configuration.
        /// </summary>
        [Obvious]
        [ProprieteAutomatized(Cle = "Configuration", ValeurParDefaut = "$new ConfigurationFichier()$",
             TypeDeCopie = EnumCasDeCopie.TypeDObjet, IsInitialiser = false, ConditionCharger = "false",
             ConditionEnregistrer = "(_IsModeleMySystem || args == EnumEnregistrerArgs.ExecutionTCPIP) && Configuration != null && Configuration.Heritage.IsNiveauAEnregistrer(NiveauHeritageAEnregistrer)")]
        public ConfigurationFichier Configuration
        {
            get { return _Configuration; }
            private set { _Configuration = value; }
        }

        public override bool IsFichier => true;

        public override bool IsAutoriserCalculSQL(EnumTypeExecution execution)
        {
            // A builder model is created with SansETL, so it counts as a file model without
            // loading and never allows SQL calculation; other models allow it only for Report
            // executions.
            return !IsModeleFichierSansChargement && execution == EnumTypeExecution.Report;
        }

        public override bool IsModeleMySystem => _IsModeleMySystem;
        public override bool IsModeleFichierSansChargement => EnumChargementHelper.IsSansEtl(ChargementETL);

        public override EnumTypeRequeteur TypeRequeteur
        {
            get
            {
                // Derived from the configuration's structure, so it throws a
                // NullReferenceException if Configuration is null and InterneException for a
                // structure outside the three handled ones.
                switch (Configuration.TypeStructure)
                {
                    case EnumStructure.Excel:
                        return EnumTypeRequeteur.Excel;
                    case EnumStructure.Texte:
                        return EnumTypeRequeteur.Texte;
                    case EnumStructure.XmlJson:
                        return EnumTypeRequeteur.WebService;
                    default:
                        throw new InterneException("EnumStructure non implementé");
                }
            }
        }

        /// <summary>
        /// The local table is always the first entry of Tables, so this throws if the model has no
        /// table.
        /// </summary>
        public Table GetTableLocale() => Tables[0];

        internal void AddChampToLocalTable(ChampBase champ)
        {
            GetTableLocale().AjouterChampBase(champ, null, -1);
        }

        public void RetirerChampSource(ChampBase champ)
        {
            GetTableLocale().RetirerChampBase(champ);
        }

        public string GetNomDossierDataUnique()
        {
            return GetNomDossierData((string)Identifiant);
        }

        /// <summary>
        /// The result always starts with "#", followed by the identifier after Remplacer turns each
        /// "_" into "_-".
        /// </summary>
        static string GetNomDossierData(string modeleIdentifiant)
        {
            return "#" + modeleIdentifiant.Remplacer("_", "_-", StringComparison.OrdinalIgnoreCase);
        }

        public void ChangerConfiguration(ModeleFichier modeleAvecNouvelleConfig, bool isMajChamp)
        {
            // Fields are synchronised before the configuration is copied, and the match rule is
            // read from the new model's configuration: by name when it asks for that, otherwise by
            // identifiable key.
            if (isMajChamp)
            {
                IEqualityComparer<ChampBase> comparer;
                if (modeleAvecNouvelleConfig.Configuration.IsSynchroChampsViaNom())
                    comparer = ComparerCache.NomNameComparer;
                else
                    comparer = ComparerCache.IdentifiableKeyComparer;
                Cloneur.SynchroniseList(GetTableLocale().Champs, modeleAvecNouvelleConfig.GetTableLocale().Champs, comparer,
                 CopyArgs.Defaut, true);
            }
            Configuration.Copy(modeleAvecNouvelleConfig.Configuration, CopyArgs.Defaut);
            // Resetting inheritance after the copy makes the new configuration the model's own
            // values rather than inherited ones.
            Configuration.Heritage.Reinitialiser();
        }

        /// <summary>
        /// Walks the whole destination field tree and sets every child of each ChampGroupe to point
        /// back to that group as its parent.
        /// </summary>
        void ChangerContainer()
        {
            foreach (var grp in ChampDestinations.EnumererArbreChamp().OfType<ChampGroupe>())
            {
                foreach (var enfant in grp)
                {
                    enfant.Parent = grp;
                }
            }
        }

        public override EnumTypeModele GetTypeModele() => _TypeModele;

        /// <summary>
        /// Each supported model type has its own fixed key; any other type throws InterneException.
        /// </summary>
        public override string Cle
        {
            get
            {
                switch (_TypeModele)
                {
                    case EnumTypeModele.Excel:
                        return "A488E9CF-D884-4E2D-8CC7-544BD1BD6E7B";
                    case EnumTypeModele.Texte:
                        return "B5C91BC3-09D0-4219-A052-8B60F5967991";
                    case EnumTypeModele.WebService:
                        return "879A71EB-1EE6-4880-A367-852E83A3D342";
                    default:
                        throw new InterneException("EnumTypeModele non implementé");
                }
            }
        }

        internal static string BuildZoneName(string nomZone)
        {
            // The name is the translated zone label, an underscore, then the zone name, so zone
            // "Total" gives the label followed by "_Total".
            return MyTranslation.FW.Traduction.rs_Zone+"_" + nomZone;
        }

        private void ChangerContainerEtEnleverDateNull()
        {
            ChangerContainer();
        }

        private RetourAvecErreur PostCharger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // Inheritance is raised before anything is read from the group.
            Configuration.Heritage.AugmenterHeritage();
            if (groupe.Contains(cle_Configuration))
            {
                var groupeConfig = groupe[cle_Configuration] as GroupePersistantDico;

                if (groupeConfig != null)
                {
                    ConfigurationFichier ConfigChargee;
                    // When both the access and the structure keys are stored, the loaded
                    // configuration is built from them; otherwise it starts as a copy of the
                    // current one so the comparison below finds nothing new from those two values.
                    if (groupeConfig.Contains(cle_ConfigurationAcces) && groupeConfig.Contains(cle_ConfigurationStructure))
                    {
                        var acces = groupeConfig.GetPropriete<EnumAcces>(cle_ConfigurationAcces);
                        ConfigChargee = new ConfigurationFichier(groupeConfig.GetPropriete<EnumStructure>(cle_ConfigurationStructure), acces);
                    }
                    else
                    {
                        ConfigChargee = new ConfigurationFichier();
                        ConfigChargee.Copy(Configuration, CopyArgs.Defaut);
                    }

                    // The stored configuration content is only read for system models or TCP/IP
                    // executions, matching the condition used when saving.
                    if (_IsModeleMySystem || args == EnumEnregistrerArgs.ExecutionTCPIP)
                    {
                        groupe.ChargerIEnregistrable(isChargerDepuisGray, args, ConfigChargee, cle_Configuration);
                    }

                    // The current configuration is replaced, and its inheritance reset, only when
                    // the loaded one differs, so an unchanged configuration keeps its inheritance
                    // level.
                    if (!ConfigChargee.IsMemeConfiguration(Configuration))
                    {
                        Configuration.Copy(ConfigChargee, CopyArgs.Defaut);
                        Configuration.Heritage.Reinitialiser();
                    }
                }
            }
            else
            {
                // With no configuration subgroup, the group's own key selects which configuration
                // is created.
                if (((DonneePersistanteBase)groupe).GetKey() == "ExcelModel")
                {
                    Configuration = new ConfigurationFichier(EnumStructure.Texte, EnumAcces.Fichier);
                }
                else if (((DonneePersistanteBase)groupe).GetKey() == "FileModel")
                {
                    Configuration = new ConfigurationFichier(EnumStructure.Excel, EnumAcces.Fichier);
                }
            }

            // For groups keyed "ExcelModel" or "FileModel", and when the model is not a builder
            // one, the configuration also reads its values from the whole model group.
            if (((DonneePersistanteBase)groupe).GetKey().IsIn("ExcelModel", "FileModel") && Configuration != null && !_IsBuilderAndCo)
                Configuration.Charger(groupe, args, isChargerDepuisGray);
            return RetourAvecErreur.OperationReussie;
        }
        /// <summary>
        /// Copy calls this before copying the configuration, so a model with no configuration first
        /// gets one of the source's structure; a structure outside the three cases leaves it null.
        /// </summary>
        private void PostCopy(ModeleFichier elementACopier)
        {
            if (Configuration == null)
            {
                switch (elementACopier.Configuration.TypeStructure)
                {
                    case EnumStructure.Excel:
                        Configuration = new ConfigurationFichier(EnumStructure.Excel, EnumAcces.Fichier);
                        break;
                    case EnumStructure.Texte:
                        Configuration = new ConfigurationFichier(EnumStructure.Texte, EnumAcces.Fichier);
                        break;
                    case EnumStructure.XmlJson:
                        Configuration = new ConfigurationFichier(EnumStructure.XmlJson, EnumAcces.WebService);
                        break;
                }
            }
        }

        private RetourAvecListErreur PreCharger(GroupePersistantDico groupe)
        {
            // The server path is only resolved for local file access and only when both the stored
            // file path and root folder are non-empty; the unique data folder name is passed to
            // the resolver.
            if (groupe.Contains(cle_Dossier))
            {
                if (Configuration.AccesFichier is AccesLocal accesloc)
                {
                    var accesFichier = accesloc.CheminFichier;
                    _cheminFichierCourantServeur = groupe.GetPropriete(cle_Dossier, string.Empty);
                    _cheminDossierCourantServeur = groupe.GetPropriete(cle_DossierRacine, string.Empty);
                    if (!string.IsNullOrEmpty(_cheminFichierCourantServeur) && !string.IsNullOrEmpty(_cheminDossierCourantServeur))
                    {
                        accesloc.CheminFichierServeur.StringToPath(ManagerCheminFichier.ResolveCheminFichier(accesFichier.GetPath(false), _cheminFichierCourantServeur, _cheminDossierCourantServeur, GetNomDossierDataUnique()));
                    }
                }
            }

            #region modele excel et jeu de tests avec formule

            // Runs only for Excel models with exactly one table: each zone used in a field formula
            // or filter becomes a dimension field of that table.
            if (Configuration.TypeStructure == EnumStructure.Excel && Tables.Count == 1)
            {
                // The field list is taken once before the loop, so zone fields added below are not
                // processed as formulas themselves and are not part of the names NouveauNom is
                // given.
                var champs = ChampDestinations.EnumererArbreChamp().OfType<Champ>().ToList();
                foreach (var champ in champs)
                {
                    var listTextZone = new List<string>();

                    // Formulas that fail to interpret are left unchanged.
                    IRetourAvecErreur<MyKernel.BI.Execution.Formule.FormuleBase> retour =
                    Interpreteur.Interpreter(champ.TexteFormule, true, new ContainerGenerateurIdentifiantChamp(this), null, null,
                            OptionRegionaleHelper.GetNumberFormatInfo(this), OptionRegionaleHelper.GetDateTimeFormatInfo(this));

                    if (retour.IsOperationReussie)
                    {
                        foreach (FormuleZone operande in retour.Retour.EnumererFormulesZone())
                        {
                            if (!listTextZone.Contains(operande.NomZone))
                                listTextZone.Add(operande.NomZone);
                        }

                        List<(string cle, Champ champZone)> listeChampZone = new List<(string cle, Champ champZone)>();

                        foreach (string nomZone in listTextZone)
                        {
                            // The lookup searches the live table, so when a second formula uses
                            // the same zone it finds the field created for the first one instead
                            // of adding another.
                            string nomChampDestinationAjout = NomHelper.NouveauNom(champs, BuildZoneName(nomZone),false,false);
                            Champ champDestination = NomHelper.GetByNomOrDefault(((Table)Tables[0]).Champs.EnumererArbreChamp().OfType<Champ>(), nomChampDestinationAjout);
                            if (champDestination == null)
                            {
                                champDestination = new Champ(GenerateurIdentifiant.GenererIdentifiant<IChampBase>(this, false, Tables[0].GetPrefixeIdentifiant() + nomChampDestinationAjout), nomChampDestinationAjout, null, Tables[0], EnumQualification.Dimension);
                                Tables[0].AjouterChampBase(champDestination);
                            }
                            listeChampZone.Add(new (nomZone, champDestination));
                        }

                        if (listTextZone.Any())
                        {
                            // Marking the model modified ensures the rewritten formulas and the
                            // added fields are saved.
                            IsModified = true;

                            foreach (var parametre in listeChampZone)
                            {
                                // Builds the text of the zone call as written in the formula, the
                                // zone function name in the formula's language followed by the
                                // zone name in parentheses, and replaces it with the text that
                                // refers to the zone field; newlines are removed first so the call
                                // text can be matched on a single line.
                                var textParametreSur1Ligne = FormuleBIHelper.GetNomFormule(FormuleBIHelper.GetTypeFormuleZone(champ.Type), champ.TexteFormule.Langue);
                                textParametreSur1Ligne += parametre.cle.AjouterParenthese();
                                var ecriturechamezone = FormulaTextBuilder.EcrireFormuleParametre(parametre.champZone, champ.Type, parametre.champZone.TexteFormule.Langue);

                                var textParametreCorrigerSur1Ligne = champ.TexteFormule.TexteOrigine.Remplacer("\n", string.Empty, StringComparison.Ordinal);
                                textParametreCorrigerSur1Ligne = textParametreCorrigerSur1Ligne.Remplacer(textParametreSur1Ligne, ecriturechamezone, StringComparison.Ordinal);
                                champ.TexteFormule.SetTexte(textParametreCorrigerSur1Ligne, champ.TexteFormule.Langue, champ.Owner);
                            }
                        }
                    }
                }

                // Filters from both the WHERE and HAVING sets that IsFiltreAConvertir accepts are
                // handled like the field formulas above, but the zone field becomes the filter's
                // field instead of text being rewritten.
                foreach (var filtre in FiltreWhere.Enumerer().Concat(FiltreHaving.Enumerer()).OfType<Filtre>().Where(IsFiltreAConvertir))
                {
                    var listTextZoneFiltre = new List<string>();

                    IRetourAvecErreur<MyKernel.BI.Execution.Formule.FormuleBase> retourFiltre =
                    Interpreteur.Interpreter(filtre.TexteFormuleTelbeZa, true, new ContainerGenerateurIdentifiantChamp(this), null, null,
                            OptionRegionaleHelper.GetNumberFormatInfo(this), OptionRegionaleHelper.GetDateTimeFormatInfo(this));

                    if (retourFiltre.IsOperationReussie)
                    {
                        foreach (FormuleZone operande in retourFiltre.Retour.EnumererFormulesZone())
                        {
                            if (!listTextZoneFiltre.Contains(operande.NomZone))
                                listTextZoneFiltre.Add(operande.NomZone);
                        }

                        var listeChampZoneFiltre = new List<(string cle, Champ champZone)>();

                        foreach (string nomZone in listTextZoneFiltre)
                        {
                            string nomChampDestinationAjout = NomHelper.NouveauNom(champs, BuildZoneName(nomZone), false, false);
                            Champ champDestination = NomHelper.GetByNomOrDefault(((Table)Tables[0]).Champs.EnumererArbreChamp().OfType<Champ>(), nomChampDestinationAjout);
                            if (champDestination == null)
                            {
                                champDestination = new Champ(GenerateurIdentifiant.GenererIdentifiant<IChampBase>(this, false, Tables[0].GetPrefixeIdentifiant() + nomChampDestinationAjout), nomChampDestinationAjout, null, Tables[0], EnumQualification.Dimension);
                                Tables[0].AjouterChampBase(champDestination);
                            }
                            listeChampZoneFiltre.Add(new (nomZone, champDestination));
                        }

                        if (listTextZoneFiltre.Any())
                        {
                            IsModified = true;

                            foreach (var parametre in listeChampZoneFiltre)
                            {
                                // The filter is switched to a field filter on the zone field, and
                                // its header value takes that field's name.
                                filtre.FiltreType = EnumFiltre.Champ;
                                filtre.ChampDest1 = parametre.champZone;
                                filtre.EnteteValeur = parametre.champZone.Nom;
                            }
                        }
                    }
                }
            }

            #endregion        

            // For web-service access, each URL parameter's formula is interpreted again against
            // this model.
            if (Configuration.AccesFichier is AccesWebServiceModele accesWebService)
            {
                foreach (var parametre in accesWebService.SuffixeURLDonnees.Parametres)
                {
                    CorrigerLienZoneParametre(parametre);
                }
                
            }

            return new RetourAvecListErreur();
        }

        private void CorrigerLienZoneParametre(ParametreWebService parametreWebService)
        {
            // Parameters with empty text are skipped, and a failed interpretation keeps the
            // previously stored formula.
            if (!string.IsNullOrEmpty(parametreWebService.Valeur.TexteOrigine))
            {
                IRetourAvecErreur<MyKernel.BI.Execution.Formule.FormuleBase> retour = Interpreteur.Interpreter(parametreWebService.Valeur,
                    false, new ContainerGenerateurIdentifiantChamp(this), this, null, OptionRegionaleHelper.GetNumberFormatInfo(this), OptionRegionaleHelper.GetDateTimeFormatInfo(this));

                if (retour.IsOperationReussie)
                {
                    parametreWebService.FormuleTelbeZa = retour.Retour;
                }
            }
        }

        public override ICopyable CreerInstance() => new ModeleFichier();

        /// <summary>
        /// A failed base load is returned as is; a failed PostCharger stops the load before the
        /// system flag and PreCharger run, while PreCharger errors are added to the returned list
        /// without stopping it.
        /// </summary>
        public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            var listErreur = new RetourAvecListErreur();
            var retourInternal = base.Charger(groupe, args, isChargerDepuisGray);

            if (!retourInternal.IsOperationReussie)
            {
                return retourInternal;
            }

            // PostCharger runs before the stored "MySytem" value is read, so it sees the system
            // flag as it stood before this load.
            var retourPostCharger = PostCharger(groupe, args, isChargerDepuisGray);
            if (!retourPostCharger.IsOperationReussie)
            {
                listErreur.Add(retourPostCharger);
                return listErreur;
            }

            if (groupe.Contains("MySytem"))
            {
                _IsModeleMySystem = groupe.GetProprieteAndRemove<bool>("MySytem");
            }

            var retourPreCharger = PreCharger(groupe);
            if (!retourPreCharger.IsOperationReussie)
            {
                listErreur.AddRange(retourPreCharger);
            }
            return listErreur;
        }

        public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // After the base save, group children are re-linked to their parent groups.
            base.Enregistrer(groupe, args);

            ChangerContainerEtEnleverDateNull();

            // The system flag is only written for TCP/IP executions, which is also the only case
            // where Charger reads it back.
            if (args == EnumEnregistrerArgs.ExecutionTCPIP)
            {
                groupe.AjouterValeur(_IsModeleMySystem, "MySytem");
            }

            if (_IsModeleMySystem || args == EnumEnregistrerArgs.ExecutionTCPIP)
            {
                if (Configuration != null && Configuration.Heritage.IsNiveauAEnregistrer(NiveauHeritageAEnregistrer))
                {
                    groupe.AjouterIEnregistrable(args, Configuration, false, cleGroupePersistant: cle_Configuration);
                }
            }

            // Both server path fields are written only for TCP/IP and shared saves, with an empty
            // string as default, and are read back by PreCharger through the same keys.
            if (args.IsIn(EnumEnregistrerArgs.ExecutionTCPIP, EnumEnregistrerArgs.Partage))
            {
                groupe.AjouterValeur(_cheminFichierCourantServeur, cle_Dossier, string.Empty);
            }
            if (args.IsIn(EnumEnregistrerArgs.ExecutionTCPIP, EnumEnregistrerArgs.Partage))
            {
                groupe.AjouterValeur(_cheminDossierCourantServeur, cle_DossierRacine, string.Empty);
            }
        }

        /// <summary>
        /// A source that is not a ModeleFichier throws InterneException after the base copy has
        /// already run.
        /// </summary>
        public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            base.Copy(elementACopier, copyArgs);

            var src = elementACopier as ModeleFichier;
            if (src == null)
            {
                throw new InterneException("PostCopy : " + elementACopier.GetType() + " non copiable depuis " + GetType());
            }

            PostCopy(src);

            _IsModeleMySystem = src._IsModeleMySystem;
            // PostCopy has run just before, so Configuration exists here whenever the source
            // structure is one of the three handled ones.
            Configuration.Copy(src.Configuration, copyArgs);
            _TypeModele = src._TypeModele;
            _cheminFichierCourantServeur = src._cheminFichierCourantServeur;
            _cheminDossierCourantServeur = src._cheminDossierCourantServeur;
        }

        /// <summary>
        /// Both server paths start empty so Enregistrer writes empty strings when nothing was
        /// loaded or copied.
        /// </summary>
        protected override void Initialiser()
        {
            base.Initialiser();
            _cheminFichierCourantServeur = string.Empty;
            _cheminDossierCourantServeur = string.Empty;
        }
    }
}
