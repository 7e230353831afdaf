/*
 * Models a local server whose persisted state is a list of file-based sources, each SourceLocale
 * pairing a ConfigurationFichier with a ModeleFichier and a ComplementModele built from that
 * model. Loading, saving and copying run the base class step first and then handle the sources,
 * which are stored as a list under the "Source" key of the server group. When a source loads, it
 * rebuilds its model from its configuration, so the model type follows the structure type through
 * GetTypeModele. The "Configuration" and "Model" keys written by a source's Enregistrer are the
 * same keys its ChargerConfig reads back.
 */
namespace MyBuilder.BI.BI.Classe
{
    using Attribut;
    using EtatEtStatut.Classe;
    using Exploration.Classe;
    using Helper;
    using Interface;
    using MyBIAutomation;
    using MyCore.FW.Classe;
    using MyCore.FW.Helper;
    using MyException.FW.Classe;
    using MyKernel.BI.Attribut;
    using MyKernel.BI.BI.Classe;
    using MyKernel.BI.BI.Helper;
    using MyKernel.BI.BI.Interface;
    using MyPersistance.FW.Persistance.Classe;
    using MyPersistance.FW.Persistance.Interface;
    using Outil;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// The attribute key is the same "LocalServer" value returned by the Cle override at the end of
    /// the class.
    /// </summary>
    [ClasseAutomatized(Cle = "LocalServer")]
    public sealed class ServeurLocal : ServeurBase, IEnregistrable, ICopyable
    {
        private List<SourceLocale> _sourceLocales;

        /// <summary>
        /// Set only by the constructor, so it cannot change after construction.
        /// </summary>
        private readonly bool _isServerInstanceEnCours;

        /// <summary>
        /// Initialiser resets the base state and sets an empty source list, and the list is then
        /// assigned again, so a new server always starts with no sources.
        /// </summary>
        internal ServeurLocal(bool isServerInstanceEnCours = false) : base(new ConfigurationServeur())
        {
            Initialiser();
            SourceLocales = new List<SourceLocale>();
            _isServerInstanceEnCours = isServerInstanceEnCours;
        }

        #region Propriétés

        [ProprieteAutomatized(Cle = "LocalsSources", ValeurParDefaut = "$s => new SourceLocale()$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
        public List<SourceLocale> SourceLocales { get => _sourceLocales; internal set => _sourceLocales = value; }

        public bool IsServerInstanceEnCours { get => _isServerInstanceEnCours; }

        #endregion

        #region Méthodes ReadOnly

        /// <summary>
        /// Returns a new server whose IsServerInstanceEnCours is false, whatever this instance
        /// holds.
        /// </summary>
        public override ICopyable CreerInstance()
        {
            return new ServeurLocal();
        }

        #endregion

        #region Méthodes CRUD et dérivées

        public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            RetourAvecListErreur retour = new RetourAvecListErreur();
            // When the base load fails, its result is returned as is and the sources are not read;
            // on success only the source errors are returned, not the entries of the base result.
            var retourBase = base.Charger(groupe, args, isChargerDepuisGray);
            if (!retourBase.IsOperationReussie)
                return retourBase;

            // Reads the entries stored under "Source" into SourceLocales, creating each one with
            // the internal parameterless constructor before it loads itself.
            retour.AddRange(groupe.GetListAndRemove(SourceLocales, isChargerDepuisGray, args, "Source", null, m => new SourceLocale()));

            return retour;
        }

        public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            base.Enregistrer(groupe, args);
            // Writes the sources under "Source", the key Charger reads them from.
            groupe.AjouterFromList(args, SourceLocales, "Source");
        }

        public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            // The base copy runs before the type check, so an object of the wrong type throws only
            // after the base part has been copied.
            base.Copy(elementACopier, copyArgs);
            var p = elementACopier as ServeurLocal;

            if (p == null)
                throw new InterneException($"Impossible de copier un objet de type {elementACopier.GetType()} dans un objet de type {GetType()}");

            // Copies the source list of p into this server's list with the same copy arguments.
            Cloneur.CopyList(SourceLocales, p.SourceLocales, copyArgs);
        }

        protected override void Initialiser()
        {
            base.Initialiser();
            SourceLocales = new List<SourceLocale>();
        }

        #endregion

        public override string Cle => "LocalServer";
    }

    /// <summary>
    /// A file-based source: Excel and text structures get a file manager of their own, and the
    /// structure type decides which model type is built.
    /// </summary>
    [MyKernel.BI.Attribut.ClasseAutomatized(HasPostCharger = true)]
    public sealed class SourceLocale : SourceBase, IEnregistrable, ICopyable
    {
        private ComplementModele _complement;

        private ModeleFichier _modeleFichier;

        private ConfigurationFichier _config;

        /// <summary>
        /// Leaves the configuration, model and complement for Charger or Copy to set.
        /// </summary>
        internal SourceLocale() { }

        public SourceLocale(ConfigurationFichier configuration, string nomProjet) : base(configuration, nomProjet)
        {
            Configuration = configuration;

            // File structures (Excel, text) get the file manager of this configuration here; the
            // base constructor has already given every source one.
            if (Configuration.TypeStructure.IsIn(EnumStructure.Excel, EnumStructure.Texte))
                Gestionnaire = new GestionnaireFichierSource(new ManagerCheminFichier(Configuration));

            // Throws through GetTypeModele for any structure it does not map.
            ModeleFichier = new ModeleFichier(Nom, null, Configuration, GetTypeModele(Configuration.TypeStructure), true);
            // The complement wraps the model just built, so it is rebuilt each time ModeleFichier
            // is replaced, as ChargerConfig and Copy also do.
            ComplementModele = new ComplementModele(ModeleFichier);
        }

        #region Propriétés

        /// <summary>
        /// The attribute marks it as neither persisted nor copied; the code recreates it from
        /// ModeleFichier instead.
        /// </summary>
        [ProprieteAutomatized(Cle = "AdditionalModel", ValeurParDefaut = "$new ComplementModele()$", TypeDeCopie = EnumCasDeCopie.TypeDObjet, IsPersistant = false, IsInitialiser = false, IsCopyable = false)]
        public ComplementModele ComplementModele { get => _complement; private set => _complement = value; }

        [ProprieteAutomatized(Cle = "Model", TypeDeCopie = EnumCasDeCopie.TypeDObjet, IsInitialiser = false, ConditionCharger = "false")]
        public ModeleFichier ModeleFichier { get => _modeleFichier; private set => _modeleFichier = value; }

        [ProprieteAutomatized(Cle = "Configuration", ValeurParDefaut = "$new ConfigurationFichier()$", TypeDeCopie = EnumCasDeCopie.TypeDObjet, IsChargerSiPropExiste = true, ConditionCharger = "false")]
        public ConfigurationFichier Configuration { get => _config; private set => _config = value; }

        #endregion

        #region Méthodes ReadOnly

        /// <summary>
        /// Example: a configuration with EnumStructure.XmlJson gets a WebService model; any other
        /// structure than Excel, Texte or XmlJson throws InterneException, and that exception
        /// reaches the constructor, ChargerConfig and Copy.
        /// </summary>
        private static MyKernel.BI.BI.MyEnum.EnumTypeModele GetTypeModele(EnumStructure structure)
        {
            switch (structure)
            {
                case EnumStructure.Excel:
                    return MyKernel.BI.BI.MyEnum.EnumTypeModele.Excel;

                case EnumStructure.Texte:
                    return MyKernel.BI.BI.MyEnum.EnumTypeModele.Texte;

                case EnumStructure.XmlJson:
                    return MyKernel.BI.BI.MyEnum.EnumTypeModele.WebService;

                default:
                    throw new InterneException("Le type de structure n'est pas supporté");
            }
        }

        public bool IsInstanceEnCours()
        {
            // True only for an Excel structure whose IsInstanceEnCours is set; any other structure
            // type, or a null structure, yields false.
            return (Configuration.StructureFichier as StructureExcel)?.IsInstanceEnCours == true;
        }

        public override bool IsSourceFichier()
        {
            return true;
        }

        public override bool IsSourceProjet()
        {
            return false;
        }

        public override RetourAvecErreur IsValide()
        {
            // Validity depends on the configuration alone.
            return Configuration.IsValide();
        }

        #endregion

        #region Méthodes CRUD et dérivées

        /// <summary>
        /// Modifie le nom du modèle et de la source automatisée.
        /// </summary>
        /// <param name="nouveauNom"></param>
        public void SetNom(string nouveauNom)
        {
            // Both names change together so the model keeps the source's name, as it had at
            // construction; ModeleFichier must already exist here.
            Nom = nouveauNom;
            ModeleFichier.Nom = nouveauNom;
        }

        private RetourAvecListErreur ChargerConfig(GroupePersistantDico p_groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // Reads the "Configuration" sub-group of the source group by name.
            var groupeConfiguration = p_groupe.GetGroupeDicoAndRemove("Configuration");

            // Without a DataStructure entry, or with a null or undefined structure or access
            // value, the default ConfigurationFichier is used; only two defined enum values build
            // a typed configuration.
            if (groupeConfiguration.Contains("DataStructure"))
            {
                var retourConfig = MyKernel.BI.PersistanceConfiguration.MyEnum.ConfigurationHelper.GetConfiguration(groupeConfiguration, "DataStructure");

                if (retourConfig.TypeStructure == null ||
                    retourConfig.Acces == null ||
                !Enum.IsDefined(typeof(EnumAcces), retourConfig.Acces) ||
                !Enum.IsDefined(typeof(EnumStructure), retourConfig.TypeStructure))
                {
                    Configuration = new ConfigurationFichier();
                }
                else
                    Configuration = new ConfigurationFichier(retourConfig.TypeStructure.Value, retourConfig.Acces.Value);
            }
            else
                Configuration = new ConfigurationFichier();

            var retour = new RetourAvecListErreur();
            // Loads the rest of the configuration with EnumEnregistrerArgs.Xml and
            // isChargerDepuisGray false, whatever args the caller passed.
            retour.AddRange(Configuration.Charger(groupeConfiguration, EnumEnregistrerArgs.Xml, false));

            // From here the order matters: the file manager, model and complement are built from
            // the loaded configuration, and only then is the persisted model read into the new
            // ModeleFichier under "Model" with the caller's args.
            if (Configuration.TypeStructure.IsIn(EnumStructure.Excel, EnumStructure.Texte))
                Gestionnaire = new GestionnaireFichierSource(new ManagerCheminFichier(Configuration));

            ModeleFichier = new ModeleFichier(Nom, null, Configuration, GetTypeModele(Configuration.TypeStructure), true);
            ComplementModele = new ComplementModele(ModeleFichier);

            retour.AddRange(p_groupe.ChargerIEnregistrable(isChargerDepuisGray, args, ModeleFichier, "Model"));
            return retour;
        }
        public override ICopyable CreerInstance()
        {
            return new SourceLocale();
        }

        public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            RetourAvecListErreur retour = new RetourAvecListErreur();
            // A failed base load is returned as is; otherwise ChargerConfig entries are added only
            // when it reports failure, so entries from a successful configuration load are
            // dropped.
            var retourBase = base.Charger(groupe, args, isChargerDepuisGray);
            if (!retourBase.IsOperationReussie)
                return retourBase;

            var retourLocal = ChargerConfig(groupe, args, isChargerDepuisGray);
            if (!retourLocal.IsOperationReussie)
                retour.AddRange(retourLocal);

            return retour;
        }

        public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            base.Enregistrer(groupe, args);
            
            // Model and configuration are written under the "Model" and "Configuration" keys that
            // ChargerConfig reads.
            groupe.AjouterIEnregistrable(args, ModeleFichier, true, "Model");
            groupe.AjouterIEnregistrable(args, Configuration, false, "Configuration");
        }

        public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            base.Copy(elementACopier, copyArgs);

            var p = elementACopier as SourceLocale;
            if (p == null)
                throw new InterneException($"Impossible de copier un objet de type {elementACopier.GetType()} dans un objet de type {GetType()}");
            
            // Copies the configuration first, then builds the model from it when this instance has
            // none yet, and copies into the model.
            Configuration.Copy(p.Configuration, copyArgs);
            if (ModeleFichier == null)
            {
                ModeleFichier = new ModeleFichier(Nom, null, Configuration, GetTypeModele(Configuration.TypeStructure), isBuilderAndCo: true);
                ComplementModele = new ComplementModele(ModeleFichier);
            }
            ModeleFichier.Copy(p.ModeleFichier, copyArgs);
        }

        protected override void Initialiser()
        {
            base.Initialiser();
            // Resets only the configuration; the model and complement keep their current objects
            // until ChargerConfig rebuilds them.
            Configuration = new ConfigurationFichier();
        }

        #endregion
    }
}
