/*
 * Describes a CSV file as an ETL target: header inclusion, output path, field and text delimiters,
 * regional formatting, what to do with an existing file, and two paths for a previous file. Each
 * setting's default constant is used three times: Initialiser assigns it, Charger falls back to it
 * when the key is missing, and Enregistrer passes it when writing. Two settings can also be loaded
 * from an older gray key. The regional options object is created in Initialiser and is only filled
 * in place by load and copy, never replaced there.
 */
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyKernel.BI.BI.Classe
{
    using MyKernel.BI.BI.Interface;

    [ClasseAutomatized(Cle = "DestinationETLCSV")]
    public sealed class DestinationETLCSV : DestinationETLBase, ICopyable, IEnregistrable
    {
        /// <summary>
        /// Changing one of these defaults changes, in one move, the reset value, the value assumed
        /// for a missing key on load, and the default passed on save.
        /// </summary>
        public const bool IS_INCLURE_LIBELLE_CSV_PAR_DEFAUT = false;
        public const string CHEMIN_DESTINATION_PAR_DEFAUT = "";
        public const string DELIMITEUR_CSV_PAR_DEFAUT = ";";
        public const string DELIMITEUR_TEXTE_PAR_DEFAUT = @""""; // 1 double quote
        public const EnumFichierExistant GESTION_FICHIER_EXISTANT_PAR_DEFAUT = EnumFichierExistant.Ecraser;
        private bool _isInclureLibelleCSV;
        private string _cheminDestinationCSV;
        private string _delimitCSV;
        private string _delimitTexte;
        private OptionRegionale _optionRegionale;
        private EnumFichierExistant _gestionFichierExistant;
        /// <summary>
        /// There are two separate paths for the previous file: PathAncienFichier is saved on every
        /// Enregistrer, PathAncienFichierExecution only when args is ExecutionTCPIP.
        /// </summary>
        private string _pathAncienFichier;
        private string _pathAncienFichierExecution;

        /// <summary>
        /// The constructor is internal, so instances come from inside this assembly, for example
        /// through CreerInstance. Each one starts with every setting at its default.
        /// </summary>
        internal DestinationETLCSV()
        {
            Initialiser();
        }

        #region Propriétés

        /// <summary>
        /// Cette propriété possède un <see cref="EnumDestinationType" />.
        /// </summary>
        public override EnumDestinationType DestinationType
        {
            get
            {
                return EnumDestinationType.CSV;
            }
        }

        /// <summary>
        /// CleGray names the alternate key that Charger also accepts, the same one passed as the
        /// second key to GetProprieteAndRemove.
        /// </summary>
        [ProprieteAutomatized(Cle = "IsCSVWithLabel", CleGray = "IsCSVAvecLibelle", ValeurParDefaut = IS_INCLURE_LIBELLE_CSV_PAR_DEFAUT)]
        public bool IsInclureLibelleCSV
        {
            get
            {
                return _isInclureLibelleCSV;
            }
            set
            {
                _isInclureLibelleCSV = value;
            }
        }

        [ProprieteAutomatized(Cle = "DestinationPath", CleGray = "CheminDestination", ValeurParDefaut = CHEMIN_DESTINATION_PAR_DEFAUT)]
        public string CheminDestinationCSV
        {
            get
            {
                return _cheminDestinationCSV;
            }
            set
            {
                _cheminDestinationCSV = value;
            }
        }

        [ProprieteAutomatized(Cle = "CSVSeparator", ValeurParDefaut = DELIMITEUR_CSV_PAR_DEFAUT)]
        public string DelimiteurCSV
        {
            get
            {
                return _delimitCSV;
            }
            set
            {
                _delimitCSV = value;
            }
        }

        [ProprieteAutomatized(Cle = "TextSeparator", ValeurParDefaut = DELIMITEUR_TEXTE_PAR_DEFAUT)]
        public string DelimiteurTexte
        {
            get
            {
                return _delimitTexte;
            }
            set
            {
                _delimitTexte = value;
            }
        }

        /// <summary>
        /// Obtient ou définit l'option de culture
        /// </summary>
        [ProprieteAutomatized(Cle = "CultureOption", ValeurParDefaut = "$new OptionRegionale()$", TypeDeCopie = EnumCasDeCopie.TypeDObjet
)]
        public OptionRegionale OptionRegionale
        {
            get
            {
                return _optionRegionale;
            }
            // The setter is private and only Initialiser assigns it. Load and copy work on the
            // existing object, so the property is not null once construction is done.
            private set
            {
                _optionRegionale = value;
            }
        }


        /// <summary>
        /// Obtient ou définit si il faut effacer un fichier existant
        /// (<see cref="EnumFichierExistant.Ecraser" />),
        /// ou si il ne faut pas exporter (<see cref="EnumFichierExistant.NePasFaire" />)
        /// ou si il faut effacer un ancien fichier (<see cref="EnumFichierExistant.ComparerDernierExport" />)
        /// </summary>
        [ProprieteAutomatized(Cle = "ExistFile", ValeurParDefaut = GESTION_FICHIER_EXISTANT_PAR_DEFAUT)]
        public EnumFichierExistant GestionFichierExistant
        {
            get
            {
                return _gestionFichierExistant;
            }
            set
            {
                _gestionFichierExistant = value;
            }
        }

        /// <summary>
        /// Obtient ou définit le chemin du fichier existant
        /// </summary>
        [ProprieteAutomatized(Cle = "PathOldExistFile", ValeurParDefaut = "")]
        public string PathAncienFichier
        {
            get
            {
                return _pathAncienFichier;
            }
            set
            {
                _pathAncienFichier = value;
            }
        }

        /// <summary>
        /// Obtient ou définit le chemin du fichier existant a l'éxécution.
        /// </summary>
        [ProprieteAutomatized(Cle = "PathOldExistFileExcution", ConditionEnregistrer = "args == EnumEnregistrerArgs.ExecutionTCPIP", ValeurParDefaut = "")]
        public string PathAncienFichierExecution
        {
            get
            {
                return _pathAncienFichierExecution;
            }
            set
            {
                _pathAncienFichierExecution = value;
            }
        }

        #endregion Propriétés

        #region Méthodes

        /// <summary>
        /// Returns a new instance holding only defaults, not a copy of this one's settings.
        /// </summary>
        public override ICopyable CreerInstance()
        {
            return new DestinationETLCSV();
        }

        /// <summary>
        /// Does not reset first. A setting whose key is absent takes the fallback passed here, and
        /// the regional options are loaded into the object already held.
        /// </summary>
        public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            RetourAvecListErreur retour = new();
            // If the base load fails, the method stops and returns the base's result unchanged.
            RetourAvecListErreur retourTmp = base.Charger(groupe, args, isChargerDepuisGray);
            if (!retourTmp.IsOperationReussie)
            {
                return retourTmp;
            }

            // Reads IsCSVWithLabel or its gray name IsCSVAvecLibelle. A group holding neither key
            // yields false, the default constant.
            IsInclureLibelleCSV = groupe.GetProprieteAndRemove<bool>("IsCSVWithLabel", "IsCSVAvecLibelle", IS_INCLURE_LIBELLE_CSV_PAR_DEFAUT);
            CheminDestinationCSV = groupe.GetProprieteAndRemove<string>("DestinationPath", "CheminDestination", CHEMIN_DESTINATION_PAR_DEFAUT);
            // These reads pass null where the two above pass a gray key, so no alternate name is
            // given for them.
            DelimiteurCSV = groupe.GetProprieteAndRemove<string>("CSVSeparator", null, DELIMITEUR_CSV_PAR_DEFAUT);
            DelimiteurTexte = groupe.GetProprieteAndRemove<string>("TextSeparator", null, DELIMITEUR_TEXTE_PAR_DEFAUT);
            // The options are loaded into the existing OptionRegionale instance under
            // CultureOption, not assigned from a return value.
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, this.OptionRegionale, "CultureOption", null);
            GestionFichierExistant = groupe.GetProprieteAndRemove<EnumFichierExistant>("ExistFile", null, GESTION_FICHIER_EXISTANT_PAR_DEFAUT);
            PathAncienFichier = groupe.GetProprieteAndRemove("PathOldExistFile", null, string.Empty);
            // Read whenever present, but Enregistrer writes it only for ExecutionTCPIP saves, so
            // after other saves it loads as the empty-string fallback.
            PathAncienFichierExecution = groupe.GetProprieteAndRemove("PathOldExistFileExcution", null, string.Empty);

            // retour is never filled, so a load that gets past the base check returns an empty
            // result.
            return retour;
        }

        /// <summary>
        /// The base writes DestinationType first, here CSV. Then each setting follows with its
        /// default, and the regional options go in as their own entry under CultureOption.
        /// </summary>
        public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            base.Enregistrer(groupe, args);

            groupe.AjouterValeur(this.IsInclureLibelleCSV, "IsCSVWithLabel", IS_INCLURE_LIBELLE_CSV_PAR_DEFAUT);
            groupe.AjouterValeur(this.CheminDestinationCSV, "DestinationPath", CHEMIN_DESTINATION_PAR_DEFAUT);
            groupe.AjouterValeur(this.DelimiteurCSV, "CSVSeparator", DELIMITEUR_CSV_PAR_DEFAUT);
            groupe.AjouterValeur(this.DelimiteurTexte, "TextSeparator", DELIMITEUR_TEXTE_PAR_DEFAUT);
            groupe.AjouterIEnregistrable(args, this.OptionRegionale, false, "CultureOption");
            groupe.AjouterValeur(this.GestionFichierExistant, "ExistFile", GESTION_FICHIER_EXISTANT_PAR_DEFAUT);
            groupe.AjouterValeur(this.PathAncienFichier, "PathOldExistFile", string.Empty);
            // Saves for any other args leave out PathAncienFichierExecution, which is why Charger
            // has to fall back to an empty string for it.
            if (args == EnumEnregistrerArgs.ExecutionTCPIP)
            {
                groupe.AjouterValeur(this.PathAncienFichierExecution, "PathOldExistFileExcution", string.Empty);
            }
        }

        /// <exception cref="InterneException">Lorsque <paramref name="elementACopier" /> est différent de ce type.</exception>
        public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            // The base copy does nothing, so the type check below is the only thing that rejects a
            // wrong argument.
            base.Copy(elementACopier, copyArgs);

            // Any other ICopyable, a DestinationETLDW included, raises InterneException naming
            // both types.
            DestinationETLCSV etlCsv = elementACopier as DestinationETLCSV;
            if (etlCsv == null)
            {
                throw new InterneException("Le type de l'argument " + elementACopier.GetType() + " n'est pas de type " + this.GetType());
            }

            IsInclureLibelleCSV = etlCsv.IsInclureLibelleCSV;
            CheminDestinationCSV = etlCsv.CheminDestinationCSV;
            DelimiteurCSV = etlCsv.DelimiteurCSV;
            DelimiteurTexte = etlCsv.DelimiteurTexte;
            // Copies into this object's own regional options instead of taking the source's
            // reference, so the two destinations do not end up sharing one object.
            this.OptionRegionale.Copy(etlCsv.OptionRegionale, copyArgs);
            GestionFichierExistant = etlCsv.GestionFichierExistant;
            PathAncienFichier = etlCsv.PathAncienFichier;
            PathAncienFichierExecution = etlCsv.PathAncienFichierExecution;
        }

        /// <summary>
        /// Reached from the base constructor. Every setting takes its default: for example
        /// DelimiteurCSV becomes ";", DelimiteurTexte a single double quote, and
        /// GestionFichierExistant Ecraser.
        /// </summary>
        protected override void Initialiser()
        {
            base.Initialiser();

            IsInclureLibelleCSV = IS_INCLURE_LIBELLE_CSV_PAR_DEFAUT;
            CheminDestinationCSV = CHEMIN_DESTINATION_PAR_DEFAUT;
            DelimiteurCSV = DELIMITEUR_CSV_PAR_DEFAUT;
            DelimiteurTexte = DELIMITEUR_TEXTE_PAR_DEFAUT;

            // Each reset builds a new options object, so a reference a caller kept to the old one
            // no longer reflects this destination.
            this.OptionRegionale = new OptionRegionale();
            GestionFichierExistant = GESTION_FICHIER_EXISTANT_PAR_DEFAUT;
            PathAncienFichier = string.Empty;
            PathAncienFichierExecution = string.Empty;
        }

        /// <summary>
        /// Returns the same string as the ClasseAutomatized key for this type.
        /// </summary>
        public override string Cle
        {
            get
            {
                return "DestinationETLCSV";
            }
        }

        #endregion Méthodes
    }
}
