/*
 * Implements a data model whose source is a file or a web service: an Excel file, a text file, or
 * an XML/JSON web service. The model holds a ConfigurationFichier and a first table of source
 * fields. The type given at construction fixes the default configuration and the persistence key;
 * the query engine type is derived from the current configuration. Loading runs base.Charger, then
 * Charger_FormatFichier to rebuild the configuration, then reads the persisted system flag and the
 * file paths, and finally rewrites Excel formulas and variable filters that use zones so they
 * point to automatic fields of the first table. Saving mirrors this: the flag is written only for
 * TCP/IP execution, the configuration only for system models or TCP/IP, and the paths only for
 * copies and TCP/IP. Copy relies on GetConfiguration so that a configuration object exists before
 * values are copied into it.
 */
using KellermanSoftware.CompareNetObjects;
using MyCore.FW.BIExtension;
using MyCore.FW.Classe;
using MyCore.FW.FileExtension;
using MyCore.FW.Helper;
using MyCore.FW.Xml;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.BIExtension;
using GalroVik.FW;
using GalroVik.FW.Interface;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Execution.Formule.Helper;
using MyKernel.BI.Execution.Helper;
using MyKernel.BI.Manager;
using MyKernel.BI.Moteur.MyEnum;
using MyPersistance.FW;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics;
using System.Linq;
using System.Text.Json.Serialization;
using System.Xml.Serialization;

namespace MyKernel.BI.BI.Classe;

[DebuggerDisplay("Nom = {Nom}")]
[ClasseAutomatized(HasPreEnregistrer = true, HasPreCharger = true, HasPreCopy = true, HasPostCharger = true)]
public partial class ModeleFichier : Modele, ICopyable, IEnregistrable
{
    #region Constructeurs

    /// <summary>
    ///Constructeur vide pour la sérialisation du modèle BI
    /// </summary>
    private ModeleFichier() : this("@", null, new ConfigurationFichier(EnumStructure.Excel, EnumAcces.Fichier), EnumTypeModele.Excel, false)
    {
    }

    /// <summary>
    /// Constructeur destiné au modèle MIX et Modèle Excel
    /// </summary>
    /// <param name="nom"></param>
    /// <param name="parent"></param>
    /// <param name="type"></param>
    /// <param name="isBuilderAndCo"></param>
    public ModeleFichier(string nom, Dossier parent, EnumTypeModele type, bool isBuilderAndCo) : this(nom, parent, GetConfiguration(type), type, isBuilderAndCo)
    {
        // The chained constructor sets _IsModeleMySystem to false; setting it back to true here
        // makes Enregistrer and Charger_FormatFichier write and read the full Configuration for
        // models built this way.
        _IsModeleMySystem = true;
    }

    /// <summary>
    /// Constructeur pour les modèles TEXTE
    /// </summary>
    /// <param name="nom"></param>
    /// <param name="parent"></param>
    /// <param name="configuration"></param>
    /// <param name="type"></param>
    public ModeleFichier(string nom, Dossier parent, ConfigurationFichier configuration, EnumTypeModele type) : this(nom, parent, configuration, type, false)
    {
        // Same override as the Excel/MIX constructor: text models created through this constructor
        // count as system models.
        _IsModeleMySystem = true;
    }

    /// <param name="nom"></param>
    /// <param name="parent"></param>
    /// <param name="configuration"></param>
    /// <param name="isBuilderAndCo"></param>
    public ModeleFichier(string nom, Dossier parent, ConfigurationFichier configuration, EnumTypeModele type, bool isBuilderAndCo) : base(nom, parent, isBuilderAndCo)
    {
        // Starts as false, so this constructor, which the private serialization constructor also
        // uses, builds a non-system model unless a caller sets the flag afterwards.
        _IsModeleMySystem = false;
        _Type = type;
        Configuration = configuration;
        // Builder models get SansChargement, which makes IsModeleFichierSansChargement true and
        // therefore IsAutoriserCalculSQL false; other models load through the ETL.
        ChargementETL = (EnumChargementETL)(isBuilderAndCo ? EnumChargementETL.SansChargement : EnumChargementETL.AvecETL);
    }

    #endregion

    /// <summary>
    /// Renvoi la configuration par défaut correspondant au type de modèle
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    private static ConfigurationFichier GetConfiguration(EnumTypeModele type)
    {
        // Maps the model type to its default structure and access: Excel and Texte read a file,
        // WebService reads XML/JSON through a web service, and any other type throws.
        switch (type)
        {
            case EnumTypeModele.Excel: return new ConfigurationFichier(EnumStructure.Excel, EnumAcces.Fichier);
            case EnumTypeModele.Texte: return new ConfigurationFichier(EnumStructure.Texte, EnumAcces.Fichier);
            case EnumTypeModele.WebService: return new ConfigurationFichier(EnumStructure.XmlJson, EnumAcces.WebService);
            default: throw new InterneException("Type de modèle non prévu");
        }
    }

    #region Propriétés Fichier


    /// <summary>
    /// Configuration propre aux modèles fichier
    /// </summary>
    [Obvious]
    [Automatized(
    Cle = "Configuration",
    ValeurParDefaut = "$new ConfigurationFichier()$",
    TypeDeCopie = EnumCasDeCopie.TypeDObjet,
    IsInitialiser = false,
    ConditionCharger = "false",
    ConditionEnregistrer = "(_IsModeleMySystem || args == EnumEnregistrerArgs.ExecutionTCPIP) && Configuration != null && Configuration.Heritage.IsNiveauAEnregistrer(NiveauHeritageAEnregistrer)")]
    public ConfigurationFichier Configuration
    {
        get { return _Configuration; }
        // The setter is private; within this class Charger_FormatFichier and the instance
        // GetConfiguration replace the object.
        private set { _Configuration = value; }
    }

    /// <inheritdoc/>
    public override bool IsFichier => true;

    /// <inheritdoc/>
    public override bool IsAutoriserCalculSQL(EnumTypeExecution execution)
    {
        //On limite au REPORT ? Par défaut et à part certaines requêtes particulières,
        //les fichiers sont rangés en tant que fichiers temporaires et n'auront pas de données historisée (?)
        return !IsModeleFichierSansChargement && execution == EnumTypeExecution.Report;
    }

    /// <inheritdoc/>
    public override bool IsModeleMySystem => _IsModeleMySystem;

    /// <inheritdoc/>
    public override bool IsModeleFichierSansChargement => ChargementETL.IsSansChargement();

    /// <inheritdoc/>
    public override EnumTypeRequeteur TypeRequeteur
    {
        get
        {
            // Derived from the current Configuration rather than from _Type, so a loaded or copied
            // configuration with another structure changes the query engine; Configuration must be
            // set, and an unlisted structure throws.
            switch (Configuration.TypeStructure)
            {
                case EnumStructure.Excel: return EnumTypeRequeteur.Excel;
                case EnumStructure.Texte: return EnumTypeRequeteur.Texte;
                case EnumStructure.XmlJson: return EnumTypeRequeteur.WebService;
                default: throw new InterneException("TypeStructure non prévu");
            }
        }
    }
    #endregion

    #region TableAvecZoneFichier

    public Table GetTableLocale()
    {
        // Assumes the model has at least one table; the first one holds the file's source fields,
        // which AjouterZoneSource and RetirerChampSource edit.
        return Tables[0];
    }

    internal void AjouterZoneSource(ChampBase champ)
    {
        GetTableLocale().AjouterChampBase(champ, null);
    }

    public void RetirerChampSource(ChampBase champ)
    {
        GetTableLocale().RetirerChampBase(champ);
    }

    #endregion

    #region Multi-utilisateur

    /// <summary>
    /// Renvoi le nom du dossier contenant les données de l'instance de BI
    /// </summary>
    /// <returns></returns>
    public string GetNomDossierDataUnique()
    {
        return GetNomDossierPathUnique(Identifiant);
    }

    private static string GetNomDossierPathUnique(string identifiant)
    {
        // Example: identifier "Sales_Dossier" gives "Data_Sales"; the match on "_Dossier" ignores
        // case.
        return "Data_" + identifiant.Remplacer("_Dossier", "", StringComparison.OrdinalIgnoreCase);
    }

    #endregion

    /// <summary>
    /// Change la configuration d'un modèle fichier pour mettre à jour les source fichier brut (excel, text)
    /// </summary>
    /// <param name="modeleAvecNouvelleConfig"></param>
    public void ChangerConfiguration(ModeleFichier modeleAvecNouvelleConfig, bool isMajChamp)
    {
        // When isMajChamp is false, only the configuration changes and the local fields stay as
        // they are.
        if (isMajChamp)
        {
            //Synchroinisation
            var comparer = modeleAvecNouvelleConfig.Configuration.IsSynchroChampsViaNom() ? ComparerName : ComparerIdentifiant;
            // Local fields are matched to those of the new model by name or by identifier, as the
            // new configuration requests, before that configuration is copied in.
            MyKernel.BI.BI.Helper.Cloneur.Synchroniser(GetTableLocale().Champs, modeleAvecNouvelleConfig.GetTableLocale().Champs, comparer, CopyArgs.Defaut, true);
        }
        Configuration.Copy(modeleAvecNouvelleConfig.Configuration, CopyArgs.Defaut);
        // The inheritance state is reset after the configuration values are copied, as
        // Charger_FormatFichier also does after a change.
        Configuration.Heritage.Reinitialiser();
    }

    private void ChangerOwnerChamps()
    {
        // Groups are first collected into a list, so the loops below reassign Parent over a fixed
        // set of groups.
        var qParents = ChampHelper
            .EnumererArbreChamp(ChampDestinations)
            .OfType<ChampGroupe>()
            .ToList();
        foreach (var groupe in qParents)
        {
            // Each child of a group gets that group as Parent, restoring the parent links of the
            // destination tree; Enregistrer triggers this through
            // TransformationFormuleVersChampAutomatique.
            foreach (var champ in groupe)
                champ.Parent = groupe;
        }
    }

    #region Persistance

    #region Propriétés

    #region Type

    /// <inheritdoc/>
    public override EnumTypeModele GetTypeModele()
    {
        // Returns the type set at construction or by Copy, not one derived from Configuration.
        return _Type;
    }

    #region ICleable

    /// <inheritdoc/>
    public override string Cle
    {
        get
        {
            // The ExcelModel and TextModel keys are also the group keys Charger_FormatFichier
            // tests to choose a default configuration and to let Configuration read from the model
            // group.
            return _Type switch
            {
                EnumTypeModele.Excel => "ExcelModel",
                EnumTypeModele.Texte => "TextModel",
                EnumTypeModele.WebService => "WebServiceModel",
                _ => throw new InterneException("Type de modèle non prévu"),
            };
        }
    }

    #endregion

    #endregion

    #endregion

    internal static string GetNomZoneAutomatique(string nomDonnee)
    {
        // Builds the automatic zone field name from the translated zone label, a space and the
        // zone key; ChargerVariableInterne passes it to NomHelper.NouveauNom.
        return Traduction.rs_Zone + " " + nomDonnee;
    }

    private void TransformationFormuleVersChampAutomatique()
    {
        // Only refreshes the parent links of destination field groups, through ChangerOwnerChamps.
        ChangerOwnerChamps();
    }

    private RetourAvecErreur Charger_FormatFichier(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
        // Raises the inheritance level before anything is read; further down the level is reset
        // only if the loaded configuration differs from the current one.
        Configuration.Heritage.AugmenterHeritage();
        if (groupe.Contains("Configuration"))
        {
            if (groupe["Configuration"] is GroupePersistantDico groupeConf)
            {
                ConfigurationFichier configTemp;
                // When both the access kind and the structure were stored, the temporary
                // configuration is built from them, so the matching kind exists before its other
                // values are read.
                if (groupeConf.Contains("EmplacementFichier") && groupeConf.Contains("Structure"))
                {
                    EnumAcces accesLu = groupeConf.GetPropriete<EnumAcces>("EmplacementFichier");
                    //le cas qui sera sérialisé est lu avant les autres config
                    configTemp = new ConfigurationFichier(groupeConf.GetPropriete<EnumStructure>("Structure"), accesLu);
                }
                else
                {
                    //on effectue une fausse lecture
                    configTemp = new ConfigurationFichier();
                    // Otherwise the temporary configuration starts as a copy of the current one,
                    // so the comparison below finds a change only if loading alters it.
                    configTemp.Copy(Configuration, CopyArgs.Defaut);
                }

                // For TCP/IP execution this always holds, matching Enregistrer, which writes the
                // configuration in that case. _IsModeleMySystem still has its earlier value here,
                // because Charger reads the persisted flag only after this method.
                if (_IsModeleMySystem || args == EnumEnregistrerArgs.ExecutionTCPIP)
                {
                    //Pour les modèles excel ou texte on charge tout sauf implicitement les zones
                    //car seraient ajoutées celle lues dans le format fichier qui doivent être ajoutées implicitement
                    groupe.ChargerIEnregistrable(isChargerDepuisGray, args, configTemp, "Configuration");
                }
                // Copying only when values differ leaves Configuration and its inheritance state
                // untouched when the stored values match.
                if (!configTemp.EstEgal(Configuration))
                {
                    Configuration.Copy(configTemp, CopyArgs.Defaut);
                    Configuration.Heritage.Reinitialiser();
                }
            }
        }
        else if (groupe.GetKey() == "TextModel")
        {
            // With no Configuration entry, the group key alone picks the default: a text or Excel
            // structure, both read from a file.
            Configuration = new ConfigurationFichier(EnumStructure.Texte, EnumAcces.Fichier);
        }
        else if (groupe.GetKey() == "ExcelModel")
        {
            Configuration = new ConfigurationFichier(EnumStructure.Excel, EnumAcces.Fichier);
        }

        // For text and Excel groups of non-builder models, Configuration also reads values stored
        // directly in the model group.
        if (groupe.GetKey().IsIn("TextModel", "ExcelModel") && Configuration != null && !_IsBuilderAndCo)
        {
            Configuration.Charger(groupe, args, isChargerDepuisGray);
        }

        // No path in this method returns an error.
        return RetourAvecErreur.OperationReussie;
    }

    private void GetConfiguration(ModeleFichier modele)
    {
        // Only fills a missing configuration, with a default that matches the source model's
        // structure, so Copy has an object to copy into. An existing configuration is kept, and an
        // unlisted structure leaves it null.
        if (Configuration == null)
        {
            switch (modele.Configuration.TypeStructure)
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
            ;
        }
    }

    #region Méthode de Charger

    private RetourAvecListErreur ChargerEmpacementDossier(GroupePersistantDico groupe)
    {
        // Paths are read only when the group holds CheminFichier, which Enregistrer writes for
        // copies and TCP/IP execution, and only for local file access.
        if (groupe.Contains("CheminFichier"))
        {
            if (Configuration.AccesFichier is AccesLocal fichierLocal)
            {
                MyPath cheminFichier = fichierLocal.CheminFichier;
                _CheminFichier = groupe.GetPropriete("CheminFichier", string.Empty);
                _PathDossierGray = groupe.GetPropriete("PathDossierGray", string.Empty);

                // The server path is rebuilt only when both stored parts are non-empty. It joins
                // the local file path, the stored relative path, the gray folder path and this
                // model's Data_ folder name from GetNomDossierDataUnique.
                if (!string.IsNullOrEmpty(_CheminFichier) && !string.IsNullOrEmpty(_PathDossierGray))
                {
                    fichierLocal.CheminFichierServeur.StringToPath(ManagerCheminFichier.Concatener(cheminFichier.GetPath(false),
                                                                                        _CheminFichier,
                                                                                        _PathDossierGray,
                                                                                        GetNomDossierDataUnique()));
                }
            }
        }
        // Runs in every case, whether or not paths were read.
        return ChargerVariableInterne(groupe);
    }

    private RetourAvecListErreur ChargerVariableInterne(GroupePersistantDico groupe)
    {
        // Zone rewriting applies only to Excel models with exactly one table, the table that
        // receives the created fields.
        if (Configuration.TypeStructure == EnumStructure.Excel && Tables.Count == 1)
        {
            //Tant que les zones sont stockées dans la formule et que ce soit impossible de changer
            //même si on cree un item, on vérifie que les noms des champs existent ou pas
            var toutLesChamps = ChampHelper
                .EnumererArbreChamp(ChampDestinations)
                .OfType<Champ>()
                .ToList();
            foreach (var champ in toutLesChamps)
            {
                var cleFormulasUtilises = new List<string>();

                // A failed interpretation leaves the field and its formula unchanged.
                var formule = Interpreteur.Interpreter(champ.TexteFormule, true, new ContainerGenerateurIdentifiantChamp(this), null, null, OptionRegionaleHelper.GetNumberFormatInfo(this), OptionRegionaleHelper.GetDateTimeFormatInfo(this));
                if (formule.IsOperationReussie)
                {
                    // Each distinct zone name in the formula is kept once, in order of first use.
                    foreach (FormuleZone formuleZone in formule.Retour.EnumererFormulesZone())
                    {
                        if (!cleFormulasUtilises.Contains(formuleZone.NomZone))
                        {
                            cleFormulasUtilises.Add(formuleZone.NomZone);
                        }
                    }

                    var listeChampCreee = new List<(string cle, Champ champ)>();
                    foreach (var cle in cleFormulasUtilises)
                    {
                        //formule conso ?=> ZONE_ZONE1
                        var nom = NomHelper.NouveauNom(toutLesChamps, GetNomZoneAutomatique(cle));
                        //on verif que ce champ n'existent pas déjà
                        var c = NomHelper.GetByNomOrDefault(ChampHelper.EnumererArbreChamp(Tables[0].Champs).OfType<Champ>(), nom);
                        //si le champ n'exsiste pas on le créer
                        if (c == null)
                        {
                            // A missing zone field is created as a dimension in the first table,
                            // with an identifier generated from the table prefix plus the name.
                            // Looking it up first keeps the table from getting a second field with
                            // that name.
                            c = new Champ(GenerateurIdentifiant.GenererIdentifiant<IChampBase>(this, false, Tables[0].GetPrefixeIdentifiant() + nom), nom, null, Tables[0], EnumQualification.Dimension);
                            Tables[0].AjouterChampBase(c, null);
                        }
                        // Found and newly created fields alike are paired with their zone key for
                        // the rewrite below.
                        listeChampCreee.Add((cle, c));
                    }

                    if (cleFormulasUtilises.Any())
                    {
                        // Any zone found marks the model modified, even when every zone field
                        // already existed.
                        IsModified = true;
                        foreach (var (cle, champ2) in listeChampCreee)
                        {
                            //On modifie notre formule
                            string formuleNomDemander = FormuleBIHelper.GetNomFormule(FormuleBIHelper.GetTypeFormuleZone(champ.Type), champ.TexteFormule.Langue);
                            // Builds the zone call to search for: the zone formula name for the
                            // field's type and language, followed by the key passed through
                            // AjouterParenthese.
                            formuleNomDemander += cle.AjouterParenthese();
                            string nouvelleFormule = champ2.GetFormuleNomComplet(champ.Type, champ2.TexteFormule.Langue);
                            // A leading "=" is dropped before the replacement, and the text is set
                            // back without it.
                            string texteFormuleOrigine = champ.TexteFormule.TexteOrigine.StartsWith("=", StringComparison.Ordinal) ? champ.TexteFormule.TexteOrigine.Substring(1) : champ.TexteFormule.TexteOrigine;
                            // The zone call is replaced, with ordinal matching, by the full
                            // formula name of the field found or created for that key. For
                            // example, a formula using zone Z1 ends up referring to the field
                            // named from GetNomZoneAutomatique("Z1").
                            texteFormuleOrigine = texteFormuleOrigine.Remplacer(formuleNomDemander, nouvelleFormule, StringComparison.Ordinal);
                            champ.TexteFormule.SetTexte(texteFormuleOrigine, champ.TexteFormule.Langue, champ.Owner);
                        }
                    }
                }
            }
            // Variable filters from both the WHERE and HAVING sets go through the same zone
            // search, using their formula text.
            var listFiltre = FiltreWhere.Enumerer()
                .Concat(FiltreHaving.Enumerer())
                .OfType<Filtre>()
                .Where(p => p.FiltreType == EnumFiltre.Variable);

            foreach (var filtre in listFiltre)
            {
                var cleFormulasUtilises = new List<string>();

                var formule = Interpreteur.Interpreter(filtre.TexteFormuleTelbeZa, true, new ContainerGenerateurIdentifiantChamp(this), null, null, OptionRegionaleHelper.GetNumberFormatInfo(this), OptionRegionaleHelper.GetDateTimeFormatInfo(this));
                if (formule.IsOperationReussie)
                {
                    foreach (FormuleZone formuleZone in formule.Retour.EnumererFormulesZone())
                    {
                        if (!cleFormulasUtilises.Contains(formuleZone.NomZone))
                        {
                            cleFormulasUtilises.Add(formuleZone.NomZone);
                        }
                    }

                    var listeChampCreee = new List<(string cle, Champ champ)>();
                    foreach (var cle in cleFormulasUtilises)
                    {
                        //formule conso ?=> ZONE_ZONE1
                        var nom = NomHelper.NouveauNom(toutLesChamps, GetNomZoneAutomatique(cle));
                        //on verif que ce champ n'existent pas déjà
                        var c = NomHelper.GetByNomOrDefault(ChampHelper.EnumererArbreChamp(Tables[0].Champs).OfType<Champ>(), nom);
                        //si le champ n'exsiste pas on le créer
                        if (c == null)
                        {
                            // Same creation rule as for fields; the candidate name is still
                            // checked against the destination field list gathered before the first
                            // loop.
                            c = new Champ(GenerateurIdentifiant.GenererIdentifiant<IChampBase>(this, false, Tables[0].GetPrefixeIdentifiant() + nom), nom, null, Tables[0], EnumQualification.Dimension);
                            Tables[0].AjouterChampBase(c, null);
                        }
                        listeChampCreee.Add((cle, c));
                    }

                    if (cleFormulasUtilises.Any())
                    {
                        IsModified = true;
                        // Each filter becomes a field filter on the zone field, with the field's
                        // name as its header. With several zones, each pass overwrites the
                        // previous one, so the last zone's field remains.
                        foreach (var (cle, champ2) in listeChampCreee)
                        {
                            //On modifie notre formule
                            filtre.FiltreType = EnumFiltre.Champ;
                            filtre.ChampDest1 = champ2;
                            filtre.EnteteValeur = champ2.Nom;
                        }
                    }
                }
            }
        }

        // Runs for every structure: the parameters of the data URL suffix are interpreted whenever
        // the access is a web service.
        var webService = Configuration.AccesFichier as AccesWebServiceModele;
        if (webService != null)
        {
            foreach (var parametre in webService.SuffixeURLDonnees.Parametres)
            {
                InterpreterParametreWebService(parametre);
            }
        }

        // Returns an empty error list; interpretation failures are not reported from here.
        return new RetourAvecListErreur();
    }

    /// <summary>
    /// Interprète la valeur d'un paramètre de web service et en conserve la formule
    /// </summary>
    /// <param name="parametre"></param>
    private void InterpreterParametreWebService(ParametreWebService parametre)
    {
        // An empty parameter value leaves FormuleTelbeZa as it is.
        if (string.IsNullOrEmpty(parametre.Valeur.TexteOrigine)) return;

        var formule = Interpreteur.Interpreter(parametre.Valeur, false, new ContainerGenerateurIdentifiantChamp(this), this, null, OptionRegionaleHelper.GetNumberFormatInfo(this), OptionRegionaleHelper.GetDateTimeFormatInfo(this));
        // A failed interpretation keeps the previous FormuleTelbeZa.
        if (!formule.IsOperationReussie) return;
        parametre.FormuleTelbeZa = formule.Retour;
    }

    public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
        var ret = new RetourAvecListErreur();
        var retourBase = base.Charger(groupe, args, isChargerDepuisGray);
        // A base failure is returned as it is, before any file-specific loading.
        if (!retourBase.IsOperationReussie) return retourBase;

        //modele avant filtre
        var retourStructure = Charger_FormatFichier(groupe, args, isChargerDepuisGray);
        if (!retourStructure.IsOperationReussie)
        {
            // A structure error is wrapped in the list and stops loading.
            ret.Add(retourStructure);
            return ret;
        }

        // The flag is stored under the field name without its underscore, the same key Enregistrer
        // writes for TCP/IP execution, and it is removed from the group once read.
        if (groupe.Contains(nameof(_IsModeleMySystem).RetirerUnderscore()))
        {
            _IsModeleMySystem = groupe.GetProprieteAndRemove<bool>(nameof(_IsModeleMySystem).RetirerUnderscore());
        }
        // Path and zone loading errors are collected, but they do not stop the method.
        var retourChargement = ChargerEmpacementDossier(groupe);
        if (!retourChargement.IsOperationReussie)
        {
            ret.AddRange(retourChargement);
        }

        return ret;
    }

    #endregion

    #region Méthode d'Enregistrer

    public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {
        base.Enregistrer(groupe, args);
        // Parent links of destination groups are restored after the base save.
        TransformationFormuleVersChampAutomatique();
        if (args == EnumEnregistrerArgs.ExecutionTCPIP)
        {
            // The system flag is written only for TCP/IP execution; for other saves, a loaded
            // model keeps the value set at construction.
            groupe.AjouterValeur(_IsModeleMySystem, nameof(_IsModeleMySystem).RetirerUnderscore());
        }

        //La configuration REGLE et BI
        if (_IsModeleMySystem || args == EnumEnregistrerArgs.ExecutionTCPIP)
        {
            // The configuration is written only when its inheritance level is one requested
            // through NiveauHeritageAEnregistrer, the same test as in the Configuration
            // attribute's save condition.
            if (Configuration != null && Configuration.Heritage.IsNiveauAEnregistrer(NiveauHeritageAEnregistrer))
            {
                groupe.AjouterIEnregistrable(args, Configuration, false, "Configuration");
            }
        }

        // The relative file path and the gray folder path are written for copies and TCP/IP
        // execution; ChargerEmpacementDossier reads them back.
        if (args.IsIn(EnumEnregistrerArgs.Copie, EnumEnregistrerArgs.ExecutionTCPIP))
        {
            groupe.AjouterValeur(_CheminFichier, "CheminFichier", string.Empty);
        }
        if (args.IsIn(EnumEnregistrerArgs.Copie, EnumEnregistrerArgs.ExecutionTCPIP))
        {
            groupe.AjouterValeur(_PathDossierGray, "PathDossierGray", string.Empty);
        }
    }

    #endregion

    #endregion
    #region ICopyable

    public override ICopyable CreerInstance()
    {
        // The private constructor gives an Excel file configuration and a non-system flag; Copy
        // then replaces both.
        ModeleFichier modele = new ModeleFichier();
        return modele;
    }

    public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
        base.Copy(elementACopier, copyArgs);
        // Copying from any other type throws InterneException.
        if ((elementACopier as ModeleFichier) is not ModeleFichier modeleACopier)
            throw new InterneException("Copie impossible car pas de bon type : " + elementACopier.GetType() + " et " + GetType());
        //structureau debut pour pouvoir ajuster bonne config
        GetConfiguration(modeleACopier);
        _IsModeleMySystem = modeleACopier._IsModeleMySystem;
        // Values are copied into this model's own configuration object rather than sharing the
        // source's instance.
        Configuration.Copy(modeleACopier.Configuration, copyArgs);
        // _Type follows the source, so Cle and GetTypeModele match it after the copy.
        _Type = modeleACopier._Type;

        _CheminFichier = modeleACopier._CheminFichier;
        _PathDossierGray = modeleACopier._PathDossierGray;
    }

    protected override void Initialiser()
    {
        // Both paths are reset to empty after base initialization, so a fresh model has no file
        // location.
        base.Initialiser();
        _CheminFichier = string.Empty;
        _PathDossierGray = string.Empty;
    }

    #endregion
}
