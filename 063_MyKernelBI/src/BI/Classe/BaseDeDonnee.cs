/*
 * Describes one database connection: a name, an identifier, a connection type fixed at
 * construction, connection parameters and variables held as string dictionaries, and a list of
 * ItemTable table names. Charger and Enregistrer move this state into and out of a
 * GroupePersistantDico, and Copy moves it between instances. Initialiser builds empty collections;
 * it runs in the constructor and again at the start of Charger, so each load starts from a blank
 * state. The connection type is neither written nor read here, yet it picks the default parameter
 * set during loading, so the constructor must set it before Charger runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyCore.FW;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyDatabase.Interface.MyEnum;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.FW.Interface;
using MyException.FW.Classe;
using MyIdentity.BI.MyEditeur;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Interface;
using MyPersistance.FW.Helper;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTranslation.FW;

namespace MyKernel.BI.BI.Classe
{
    [ClasseAutomatized(Cle = "DataBase" , HasPostEnregistrer = true , HasPostCharger = true , HasPostCopy = true, HasPreCharger = true)]
    public partial class BaseDeDonnee : IIdentifiableModifiable, IReadOnlyBaseDeDonnee, ICopyable, IEnregistrable
    {
        /// <summary>
        /// Matches the Cle in the ClasseAutomatized attribute; it is virtual so a subclass can
        /// report its own key.
        /// </summary>
        public virtual string Cle =>
            "DataBase";

        /// <summary>
        /// Name:
        ///   La nom de la base de donnée
        /// </summary>
        [ProprieteAutomatized(IsInitialiser = false,
                              Cle = "Name",
                              CleGray ="Nom",
                              ValeurParDefaut = "")]
        public string Nom
        {
            get;
            set;
        }

        /// <summary>
        /// Identifiant:
        ///   Un identifiant unique de la base de données
        /// </summary>
        [ProprieteAutomatized(Cle = "ID",
                              ValeurParDefaut = "",
                              IsChargerSiPropExiste = true)]
        public string Identifiant
        {
            get;
            private set;
        }
        
        /// <summary>
        /// The setter is private, so outside this class the identifier can only be changed by
        /// casting to IIdentifiableModifiable.
        /// </summary>
        void IIdentifiableModifiable.SetIdentifiant(string identifiant)
        {
            Identifiant = identifiant;
        }

        /// <summary>
        /// TypeConnexion:
        ///   Le type de connexion à utiliser par la database
        /// </summary>
        [ProprieteAutomatized(
                IsInitialiser = false,
                IsPersistant = false)]
        protected EnumConnexion TypeConnexion
        {
            get;
            // Only the public constructor and Copy assign this. Initialiser leaves it alone, so an
            // instance made with the protected constructor keeps the enum's default value.
            private set;
        }

        /// <summary>
        /// ParametreDicoBdd:
        ///   Clé couple valeur de paramètre de connexion à la base de donnée
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false,
                              IsCopyable = false,
                              ValeurParDefaut = "$new Dictionary<string, string>()$")]
        public Dictionary<string, string> Parametre
        {
            // Keys use the default case-sensitive comparer, unlike Variables. Initialiser replaces
            // this dictionary with a new one, so a reference taken before Charger no longer
            // follows the instance.
            get;
            private set;
        }
        
        /// <summary>
        /// Variables
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false,
                              IsCopyable = false,
                              ValeurParDefaut = "$new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)$")]
        public Dictionary<string, string> Variables
        {
            // Keys are case-insensitive: "Env" and "ENV" are one entry, so a source holding both
            // makes Dictionary.Add throw in the load path.
            get;
            private set;
        }
        
        public IReadOnlyDictionary<string, string> ReadOnlyParametre
        {
            get
            {
                // In the base class GetParametres returns Parametre itself, so the TryAdd below
                // writes into Parametre and not into a copy. Enregistrer then saves that entry
                // along with the others.
                var ret = GetParametres();
                if (TypeConnexion == EnumConnexion.Snowflake &&
                    !IsLoadFromFile())
                {
                    // TryAdd keeps an existing value, so the Settings constant never overwrites a
                    // key that is already present.
                    ret.TryAdd(Settings.CST_KEY_CLEPRIVEEAUTHENTIFICATIONBDDSNOWFLAKE, Settings.CST_VALEUR_CLEPRIVEEAUTHENTIFICATIONBDDSNOWFLAKE);
                }
        
                return ret;
            }
        }

        /// <summary>
        /// Only SetAddedDefaultParameters sets this flag; while it is true, ReadOnlyParametre skips
        /// the Snowflake entry. Initialiser and Copy leave it unchanged.
        /// </summary>
        private bool _isLoadFromFile;
        
        private bool IsLoadFromFile() => _isLoadFromFile;

        internal void SetAddedDefaultParameters(bool newValue) => _isLoadFromFile = newValue;
        
        /// <summary>
        /// Exposes the live Variables dictionary through a read-only type. It reflects later loads
        /// and copies until Initialiser swaps in a new dictionary.
        /// </summary>
        public IReadOnlyDictionary<string, string> ReadOnlyVariables => Variables;

        /// <summary>
        /// NomsTable .
        /// </summary>
        /// <remarks>
        ///   Enregistrement des noms de table kernel et GRAY 
        ///   
        ///   <para>  <see cref="Charger"/>
        ///         Permet de récupérer le nom de la table dans l'objet 
        ///         configuration lié à la requete SELECT
        ///   </para>
        ///   
        ///   <para>  Persistance :
        ///            - KEY :   TableNames
        ///            - DATA :  GrayTableName
        ///            - DATA :  ItemTable
        ///   </para>
        /// </remarks>
        [ProprieteAutomatized(Cle = "TableNames",
                              ValeurParDefaut = "$gp => new ItemTable()$",
                              TypeDeCopie = EnumCasDeCopie.ListeDObjet,
                              ConditionEnregistrer = "args != EnumEnregistrerArgs.ExecutionTCPIP")]
        public List<ItemTable> NomTables
        {
            get;
            private set;
        }

        /// <summary>
        /// Initialiser is virtual and runs here, before any subclass constructor body, so an
        /// override sees subclass fields that that constructor has not set yet.
        /// </summary>
        protected BaseDeDonnee()
        {
            Initialiser();
        }
        
        #region Constructeur

        /// <summary>
        /// Constructeur de base de donnée pour la persistance xml pour charger les Dico,
        /// ou bien pour un copy
        /// </summary>
        public BaseDeDonnee(string nom,
                            EnumConnexion typeConnexion)
                : this()
        {
            TypeConnexion = typeConnexion;
            Nom           = nom;
        }

        /// <summary>
        /// The hook that ReadOnlyParametre uses; the base version returns the live Parametre
        /// dictionary.
        /// </summary>
        protected virtual Dictionary<string, string> GetParametres()
        {
            return Parametre;
        }
        #endregion
        
        #region Methodes publiques

        /// <summary>
        /// Vérification de la compatibilité du type de champ avec le type de champ de la base de données
        /// </summary>
        /// <param name="typeChamp"> type de champ</param>
        /// <param name="typeChampDatabase"> type de champ de la base de données</param>
        public bool IsTypeCompatible(EnumChamp typeChamp,
                                     EnumChampDatabase typeChampDatabase)
        {
            // Each field type matches exactly one database type, except Date, which also accepts
            // DateHeure. So Date with DateHeure gives true, while DateHeure with Date gives false.
            // An EnumChamp value without a case throws ArgumentOutOfRangeException instead of
            // returning false.
            switch (typeChamp)
            {
                case EnumChamp.Texte:
                    return typeChampDatabase == EnumChampDatabase.Texte;
                case EnumChamp.Entier:
                    return typeChampDatabase == EnumChampDatabase.Entier;
                case EnumChamp.Decimal:
                    return typeChampDatabase == EnumChampDatabase.Decimal;
                case EnumChamp.Date:
                    return (typeChampDatabase == EnumChampDatabase.Date ||
                            typeChampDatabase == EnumChampDatabase.DateHeure);
                case EnumChamp.Heure:
                    return (typeChampDatabase == EnumChampDatabase.Heure);
                case EnumChamp.DateHeure:
                    return typeChampDatabase == EnumChampDatabase.DateHeure;
                case EnumChamp.Booleen:
                    return typeChampDatabase == EnumChampDatabase.Booleen;
                default:
                    throw new ArgumentOutOfRangeException(
                            nameof(typeChamp),
                            typeChamp,
                            null);
            }
        }
        #endregion

        #region Methodes privees
        
        private void EnregistrerParametreAndVariables(GroupePersistantDico groupe)
        {
            // Each dictionary is written only when it has entries. An empty one leaves no
            // DicoBddparametres or DicoBddVariables group, and the loader handles that as a null
            // list.
            if (Parametre.Any())
            {
                GroupePersistantList listeParametres = groupe.AjouterGroupeList("DicoBddparametres", Parametre.Count);

                foreach (var VARIABLE in Parametre)
                {
                    GroupePersistantDico dicoSingle = listeParametres.AjouterGroupe("DicoBddparametre");
                    // Parameters and variables use the same item names, BddKeyParametre and
                    // BddValueParametre; only the list and group names tell them apart.
                    dicoSingle.AjouterValeur(VARIABLE.Key,   "BddKeyParametre");
                    dicoSingle.AjouterValeur(VARIABLE.Value, "BddValueParametre");
                }
            }

            if (Variables.Any())
            {
                GroupePersistantList liste = groupe.AjouterGroupeList("DicoBddVariables", Variables.Count);

                foreach (var VARIABLE in Variables)
                {
                    GroupePersistantDico dicoSingle = liste.AjouterGroupe("DicoBddVariable");
                    dicoSingle.AjouterValeur(VARIABLE.Key, "BddKeyParametre");
                    dicoSingle.AjouterValeur(VARIABLE.Value, "BddValueParametre");
                }
            }
        }

        private RetourAvecListErreur ChargerParametreAndVariables(GroupePersistantDico groupe)
        {
            #region Version Avant 3.8.4
            // Reading also removes the value from the group. A non-empty SqlConnectionString wins,
            // and the DicoBddparametres list is then not read.
            string parametreSauvegarde = groupe.GetProprieteAndRemove("SqlConnectionString",
                                                                      string.Empty);

            if (!string.IsNullOrEmpty(parametreSauvegarde))
            {
                // Deux version : nouveau format key="value",AUTRE_KEY="AUTRE_VALUE" ou ancienne format : string Method(a="value",b=p),Method2(e="g",c=5)

                StringList dic = new StringList
                                 {
                                         CommaText = RegexHelper.DeleteDoubleQuote(
                                                 parametreSauvegarde)
                                 };

                // Holds the name/value pairs parsed from the comma text; Dictionary.Add throws if
                // two entries have the same name.
                Dictionary<string, string> parametresSauvegardeDictionary
                        = new Dictionary<string, string>();

                for (var i = 0; i < dic.Count; i++)
                {
                    parametresSauvegardeDictionary.Add(dic.GetName(i), dic.GetValueFromIndex(i));
                }

                // BuildConnexionParams combines the parsed pairs with the defaults for
                // TypeConnexion. Its result replaces the Parametre dictionary that Initialiser
                // created.
                Parametre = ConnexionHelper.BuildConnexionParams(TypeConnexion,
                                                                 parametresSauvegardeDictionary, 
                                                                 ParametreParDefautConnexionBdd.GetParametreParDefaut(TypeConnexion));
            }
            #endregion
            else
            {
                // Reached only when SqlConnectionString is empty or missing. The list is null when
                // no DicoBddparametres group was saved.
                GroupePersistantList listGroupeOption = groupe.GetGroupeListAndRemove("DicoBddparametres");

                Dictionary<string, string> parametresSauvegardeDictionary
                        = new Dictionary<string, string>();

                if (listGroupeOption != null)
                {
                    foreach (GroupePersistantDico groupeParametre in listGroupeOption.OfType<GroupePersistantDico>())
                    {
                        string cle         = null;
                        string valeur      = null;
                        var    proprieteKey   = groupeParametre.GetDonneeAndRemove("BddKeyParametre") as ProprieteString;
                        // An entry is skipped when its key is missing, is not a ProprieteString,
                        // or is empty. Its value can still be null when BddValueParametre is
                        // missing.
                        if (proprieteKey != null && string.Empty != proprieteKey.Valeur)
                        {
                            cle = proprieteKey.Valeur;
                        }

                        var valeurKey = groupeParametre.GetDonneeAndRemove("BddValueParametre") as ProprieteString;
                        if (valeurKey != null)
                        {
                            valeur = valeurKey.Valeur;
                        }

                        if (!string.IsNullOrEmpty(cle))
                        {
                            // Add throws on a repeated key, because this dictionary uses the
                            // default comparer.
                            parametresSauvegardeDictionary.Add(cle, valeur);
                        }
                    }
                }

                // Merge rule: the defaults decide which keys exist, and saved values override
                // them. Example: defaults {A:"1", B:"2"} with saved {A:"9", C:"3"} give Parametre
                // {A:"9", B:"2"}, and C is dropped. Only when the default set is empty are the
                // saved pairs used as they are.
                var bddParDefaut = ParametreParDefautConnexionBdd.GetParametreParDefaut(TypeConnexion);
                if (bddParDefaut.Count == 0) bddParDefaut = parametresSauvegardeDictionary; // no default resource for this type: the saved parameters are kept

                foreach (var VARIABLE in bddParDefaut.Keys)
                {
                    var valeurAMettre = bddParDefaut[VARIABLE];

                    if (parametresSauvegardeDictionary.TryGetValue(VARIABLE,
                                                                   out var value))
                    {
                        valeurAMettre = value;
                    }


                    // Initialiser emptied Parametre at the start of Charger and the source keys
                    // are unique, so every key is added once.
                    Parametre.TryAdd(key: VARIABLE,
                                     value: valeurAMettre);
                }
            }

            #region Version Avant 3.8.4
                // Variables are read apart from the parameters, with the same precedence. The else
                // below belongs to this if, because region directives do not split statements: a
                // non-empty VariableConnectionString wins, and otherwise the DicoBddVariables list
                // is read.
                var parametreSauvegardeVariabme = groupe.GetProprieteAndRemove("VariableConnectionString",
                                                                               string.Empty);

                if (!string.IsNullOrEmpty(parametreSauvegardeVariabme))
                {
                    // Deux version : nouveau format key="value",AUTRE_KEY="AUTRE_VALUE" ou ancienne format : string Method(a="value",b=p),Method2(e="g",c=5)

                    StringList dic = new StringList
                                     {
                                             CommaText = RegexHelper.DeleteDoubleQuote(
                                                     parametreSauvegardeVariabme)

                                     };
                    for (var i = 0; i < dic.Count; i++)
                    {
                        // Added straight into Variables with no defaults. A name repeated in the
                        // text, ignoring case, makes Add throw.
                        Variables.Add(dic.GetName(i), dic.GetValueFromIndex(i));
                    }
                }
            #endregion
            else
            {
                
                GroupePersistantList listGroupeOption = groupe.GetGroupeListAndRemove("DicoBddVariables");

                if (listGroupeOption != null)
                {
                    foreach (GroupePersistantDico groupeVariable in listGroupeOption.OfType<GroupePersistantDico>())
                    {
                        string cle   = null;
                        string value = null;
                                
                        var    proprieteKey   = groupeVariable.GetDonneeAndRemove("BddKeyParametre") as ProprieteString;
                        if (proprieteKey != null && string.Empty != proprieteKey.Valeur)
                        {
                            cle = proprieteKey.Valeur;
                        }

                        var proprieteValuey = groupeVariable.GetDonneeAndRemove("BddValueParametre") as ProprieteString;

                        if (proprieteValuey != null)
                        {
                            value = proprieteValuey.Valeur;
                        }

                        // Null or empty keys are dropped; a repeated key, compared without case,
                        // makes Add throw.
                        if (!string.IsNullOrEmpty(cle))
                        {
                            Variables.Add(cle, value);
                        }
                    }
                }
                
            }
            
            // A fresh result holds no errors, so the caller sees success whenever no exception was
            // thrown.
            return new RetourAvecListErreur();
        }

        private void CopyParametreAndVariables(BaseDeDonnee source)
        {
            // Both target dictionaries are cleared first, so after the copy they hold only the
            // source entries. Copy calls this directly because the attributes mark Parametre and
            // Variables as not copyable.
            Variables.Clear();
            foreach (var variable in source.Variables)
            {
                Variables.Add(variable.Key, variable.Value);
            }

            Parametre.Clear();
            foreach (var variable in source.Parametre)
            {
                Parametre.TryAdd(variable.Key, variable.Value);
            }
        }
        
        private RetourAvecErreur VerifierCompatibiliteChargement(
                GroupePersistantDico groupe,
                bool                 isAvecGray)
        {
            // Vérifier Si la gray ne fonctionne pas avec une version antérieure
            
            if (isAvecGray && !groupe.Contains("SqlConnectionString"))
            {
                // A load from Gray needs SqlConnectionString in the group. Without it Charger
                // stops with this error before reading anything; Editeur values fill the message.
                return new RetourAvecErreur(
                        isOperationReussie: false,
                        message: string.Format(
                                Traduction.rs_ProjetGrayTropAncien,
                                Editeur.Solution,
                                Editeur.TelbeZaStandard,
                                Editeur.TelbeZaDataStandard),
                        pileAppel: null);
            }
            return RetourAvecErreur.OperationReussie;
        }
        #endregion

        #region Methodes Static
        /// <summary>
        /// Returns a plain BaseDeDonnee; a subclass must override this to get instances of its own
        /// type.
        /// </summary>
        public virtual ICopyable CreerInstance()
        {
            return new BaseDeDonnee();
        }
        #endregion

        #region Implementation Interface IPersistable

        /// <summary>
        /// Enregistrement de la base de données pour SQl Standard
        /// <para>
        /// Remarque 3.8.4 : Changement complet de l'enregistrement et en lecture les nom des propriétés
        /// pour pouvoir mettre les champs en text.
        /// </para>
        /// <para>
        /// Seule le chargement prend en compte les modifications entre la version Avant 3.8.4
        /// </para>
        /// </summary>
        public virtual MyException.FW.Classe.RetourAvecListErreur Charger(
            MyPersistance.FW.Persistance.Classe.GroupePersistantDico groupe,
            MyPersistance.FW.Persistance.Interface.EnumEnregistrerArgs args,
            bool  isChargerDepuisGray)
        {
            // Resets the collections and the identifier first, so nothing from an earlier state
            // survives a reload. TypeConnexion is not reset, and Nom is overwritten just below.
            Initialiser();
            RetourAvecListErreur resultat      = new RetourAvecListErreur();

            RetourAvecErreur     verifCompatibilite =
                    VerifierCompatibiliteChargement(groupe, isChargerDepuisGray);

            // When the check fails, the result holds only that error and the group is left unread.
            if (!verifCompatibilite.IsOperationReussie)
            {
                resultat.Add(verifCompatibilite);
                return resultat;
            }

            // Chargement Nom
            Nom = groupe.GetProprieteAndRemove("Base", "Name",string.Empty);
            
            // Chargement de l'identifiant et des noms des tables
            if (groupe.Contains("ID"))
            {
                // Without an ID key the identifier stays empty, as Initialiser left it.
                Identifiant = groupe.GetProprieteAndRemove("ID");
            }
            
            // Fills NomTables from the TableNames list, creating each entry as a new ItemTable;
            // the errors it reports are added to resultat.
            resultat.AddRange(
                 groupe.GetListAndRemove(
                         this.NomTables,
                         isChargerDepuisGray,
                         args,
                         "TableNames",
                         null, 
                         ipsgDico => new ItemTable())
                 );

            // Chargement des paramètres et des variables
            RetourAvecListErreur retourParametres = ChargerParametreAndVariables(groupe);
            if (!retourParametres.IsOperationReussie)
            {
                resultat.AddRange(retourParametres);
            }

            return resultat;
        }

        /// <summary>
        /// Enregistrement de la base de données
        /// </summary>
        public virtual void Enregistrer(
                GroupePersistantDico    groupe,
                EnumEnregistrerArgs args)
        {
            // Nom is written under Base, the first key Charger passes when it reads Nom back.
            groupe.AjouterValeur(Nom, "Base", string.Empty);
            groupe.AjouterValeur(Identifiant, "ID", string.Empty);

            // Charger le nom des tables uniquement dans une chaîne de connexion en dur
            // ou dans un Json exxecution Cloud, ou Projet avec Hub (log)
            if (args != EnumEnregistrerArgs.ExecutionTCPIP)
            {
                // Skipped for ExecutionTCPIP, in line with the ConditionEnregistrer on NomTables.
                groupe.AjouterFromList(args, NomTables, "TableNames");
            }
         
            // Parameters and variables are written only as lists; this method never writes
            // SqlConnectionString or VariableConnectionString.
            EnregistrerParametreAndVariables(groupe);
        }
        
        public virtual void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            // Only a BaseDeDonnee or a subclass is accepted; anything else throws
            // InterneException.
            if (!(elementACopier is BaseDeDonnee copie))
            {
                throw new InterneException(
                        string.Concat("La méthode Copy doit recevoir à une instance de ",
                                      elementACopier.GetType(),
                                      " et non une instance de ",
                                      this.GetType()));
            }

            Nom            = copie.Nom;
            Identifiant    = copie.Identifiant;
            // TypeConnexion is copied as well, so a later Charger on the target uses the source's
            // connection type to choose its defaults.
            TypeConnexion = copie.TypeConnexion;

            // Cloneur.CopyList copies the table list using copyArgs; parameters and variables are
            // copied by hand just below.
            Cloneur.CopyList(this.NomTables, copie.NomTables, copyArgs);
            
            CopyParametreAndVariables(copie);
        }
        #endregion
        
        #region Initialisation

        /// <summary>
        /// Initialiser les listes de :
        /// <see cref="BaseDeDonnee"/>.Propriétés
        /// </summary>
        protected virtual void Initialiser()
        {
            // Runs from the constructor and from Charger. Variables gets OrdinalIgnoreCase keys
            // and Parametre the default comparer, matching the ValeurParDefaut in their
            // attributes.
            Identifiant = string.Empty;
            Parametre = new Dictionary<string, string>();
            Variables = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            NomTables = new List<ItemTable>();
        }

        #endregion
    }
}
