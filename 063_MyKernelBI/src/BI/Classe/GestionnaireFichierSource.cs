using System;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyException.FW.Classe;
using MyException.FW.Interface;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Gestionnaire de la "source du fichier" à utiliser. En fonction du <see cref="EnumSourceFichier"/>,
    /// on aura un système de chargement de fichier et d'analyse différent 
    /// </summary>
    [ClasseAutomatized(Cle = "SourceFileManager", IsCopyable = false, HasPostCharger = true, HasPostEnregistrer = true, HasPreCharger = true, HasPostInitialiser = true)]
    public sealed class GestionnaireFichierSource : IEnregistrable
    {
        /// <summary>
        /// Type de gestionnaire de fichier. Local? ou par les api web?
        /// </summary>
        [ProprieteAutomatized(Cle = "Source", ValeurParDefaut = EnumSourceFichier.Local)]
        internal EnumSourceFichier Source { get; private set; }

        /// <summary>
        /// Configuration du fichier
        /// </summary>
        [ProprieteAutomatized(Cle = "Configuration", IsPersistant = false, TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        internal ConfigurationFichier Configuration { get; private set; }

        /// <summary>
        /// <see langword="true"/> s'il s'agit d'un fichier de configuration XML
        /// </summary>
        [ProprieteAutomatized(Cle = "IsConfigFile", ValeurParDefaut = null)]
        private bool? IsConfigFile { get; set; }

        /// <summary>
        /// Manager des chemins locaux
        /// </summary>
        public ManagerCheminFichier Manager { get; private set; }
        
        /// <summary>
        /// Token SharePoint à utiliser
        /// </summary>
        [ProprieteAutomatized(Cle = "Token", ConditionEnregistrer = "Source == EnumSourceFichier.Drives", ConditionCharger = "Source == EnumSourceFichier.Drives", ValeurParDefaut = "$new TokenGraph()$", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        internal TokenBase Token { get; private set; }

        /// <summary>
        /// Drive à utiliser
        /// </summary>
        [ProprieteAutomatized(Cle = "OneDrive", ValeurParDefaut = "$new Drive()$", TypeDeCopie = EnumCasDeCopie.TypeDObjet, ConditionEnregistrer = "Source == EnumSourceFichier.Drives", ConditionCharger = "Source == EnumSourceFichier.Drives")]
        internal Drive OneDrive { get; private set; }

        /// <summary>
        /// Constructeur par défaut pour <see cref="GestionnaireFichierSource"/>
        /// </summary>
        public GestionnaireFichierSource()
        {
            // The constructor starts from the reset state: source Local, no configuration, a
            // default Graph token and an empty drive. Other constructors then overwrite it.
            ReinitialiserProprietes();
        }

        /// <summary>
        /// Constructeur standard pour <see cref="GestionnaireFichierSource"/>
        /// </summary>
        /// <param name="manager">Manager de chemin pour les fichiers</param>
        public GestionnaireFichierSource(ManagerCheminFichier manager)
            :this()
        {
            // The local variant reads the configuration from the path manager, so the manager must
            // not be null.
            InitialiserLocal(manager);
        }

        /// <summary>
        /// Constructeur standard pour <see cref="GestionnaireFichierSource"/>
        /// </summary>
        private GestionnaireFichierSource(ConfigurationFichier config, TokenBase token, Drive oneDrive)
            : this()
        {
            // Drive managers always count as a configuration file, so PostCharger will rebuild the
            // configuration on load.
            InitialiserOneDrive(config, token, oneDrive);
        }

        /// <summary>
        /// Crée un <see cref="GestionnaireFichierSource"/> à partir d'un <see cref="ModeleFichier"/>
        /// </summary>
        /// <param name="modeleFichier">Modèle à utiliser</param>
        /// <param name="projet">Projet dont le modèle dépend. Nécessaire pour lire la clef de chiffrement</param>
        /// <returns><see cref="GestionnaireFichierSource"/> nouvellement créé. <see langword="null"/> en cas d'erreur!</returns>
        public static RetourAvecErreur<GestionnaireFichierSource> Creer(Projet projet, ModeleFichier modeleFichier)
        {
            // A model reached through a web service gets no manager. The result is a success that
            // carries null, not an error.
            if (modeleFichier.Configuration.AccesFichier is AccesWebServiceModele)
            {
                return new RetourAvecErreur<GestionnaireFichierSource>((GestionnaireFichierSource)null);
            }

            // Without a project the drives cannot be read, so a drive model falls through to a
            // local manager built on the same configuration.
            if (projet != null)
            {
                if (modeleFichier.Configuration.AccesFichier is AccesLocal modeleLocal && modeleLocal.IsDrive)
                {
                    var retourDrive = modeleLocal.GetTokenOneDrive(projet.Drives, modeleFichier.Identifiant);
                    if (!retourDrive.IsOperationReussie)
                    {
                        // A failed token lookup is passed on as a failure of this result type, and
                        // no manager is built.
                        return retourDrive.ToRetour<GestionnaireFichierSource>();
                    }

                    return new GestionnaireFichierSource(
                        modeleFichier.Configuration,
                        retourDrive.Retour.Item1,
                        retourDrive.Retour.Item2
                    );
                }
            }

            // This is the default for plain local files and for drive models reached without a
            // project.
            return new GestionnaireFichierSource(new ManagerCheminFichier(modeleFichier.Configuration));
        }

        /// <summary>
        /// Initialiser le <see cref="GestionnaireFichierSource"/> avec un gestionnaire de fichiers locaux.
        /// </summary>
        /// <param name="manager">Manager pour les fichiers locaux.</param>
        public void InitialiserLocal(ManagerCheminFichier manager)
        {
            Source = EnumSourceFichier.Local;
            SetManager(manager);
            // This value decides in PostCharger whether the "ConfigFichier" group is read back and
            // the manager rebuilt.
            IsConfigFile = manager.UsesFichierConfig();
        }

        /// <summary>
        /// Initialiser le <see cref="GestionnaireFichierSource"/> avec un gestionnaire OneDrive.
        /// </summary>
        public void InitialiserOneDrive(ConfigurationFichier config, TokenBase token, Drive oneDrive)
        {
            Source = EnumSourceFichier.Drives;
            Configuration = config;
            Token = token;
            OneDrive = oneDrive;
            // This is set to true regardless of the configuration, so a drive source always
            // reloads its configuration from the group.
            IsConfigFile = true;
        }

        /// <summary>
        /// Set les infos internes du <see cref="Manager"/>.
        /// </summary>
        /// <param name="manager">Manager de fichier à utiliser.</param>
        private void SetManager(ManagerCheminFichier manager)
        {
            this.Manager = manager;
        }

        #region Enregistrable

        /// <inheritdoc/>
        private void AjouteEnregistrement(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // Both branches write the configuration under the same "ConfigFichier" key.
            // PostCharger reads it back from there whatever the source is.
            var groupeDico = new GroupePersistantDico("ConfigFichier");
            if (Source == EnumSourceFichier.Local)
            {
                // With no manager, or no configuration behind it, nothing is written. On reload
                // the configuration then comes from the "ConfigFichier" group only if IsConfigFile
                // is true.
                if (Manager?.GetConfigurationFichier() != null)
                {
                    groupeDico.AjouterIEnregistrable(args, Manager.GetConfigurationFichier());
                    groupe.Add(groupeDico);
                }
            }
            else if(Source == EnumSourceFichier.Drives)
            {
                if (Configuration != null)
                {
                    groupeDico.AjouterIEnregistrable(args, Configuration);
                    groupe.Add(groupeDico);
                }
            }
        }

        /// <inheritdoc/>
        private RetourAvecListErreur PostCharger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            RetourAvecListErreur retour = new RetourAvecListErreur();
            // If IsConfigFile is null or false, Configuration stays null and the manager is the
            // one built by the reset.
            if (IsConfigFile.HasValue)
            {
                if (IsConfigFile.Value)
                {
                    Configuration = new ConfigurationFichier();
                    // The group is removed once read, so it is not processed a second time by
                    // later loaders of the same group.
                    var donnee = groupe.GetGroupeDicoAndRemove("ConfigFichier");
                    donnee?.ChargerIEnregistrable(isChargerDepuisGray, args, Configuration);
                    if (Source == EnumSourceFichier.Local)
                    {
                        // Only local sources need a path manager. Drive sources keep the manager
                        // built during the reset.
                        SetManager(new ManagerCheminFichier(Configuration));
                    }
                }
            }
            return retour;
        }

        /// <inheritdoc/>
        private RetourAvecErreur PreCharger(GroupePersistantDico groupe)
        {
            // The token's concrete type has to exist before its fields are loaded into it, so it
            // is chosen here from the stored "TypeToken".
            var valeurToken = groupe.GetDonnee<GroupePersistantDico>("Token");

            if (valeurToken != null)
            {
                var typeToken = valeurToken.GetPropriete<EnumTypeToken>("TypeToken");
                // Any token type other than OAuth or Graph throws instead of returning an error
                // result.
                TokenBase token = typeToken switch
                {
                    EnumTypeToken.OAuth => new TokenOAuth() ,
                    EnumTypeToken.Graph => new TokenGraph(),
                    _ => throw new ArgumentOutOfRangeException()
                };

                Token = token;
            }

            return RetourAvecErreur.OperationReussie;
        }

        /// <inheritdoc/>
        private void PostInitialiser()
        {
            SetManager(new ManagerCheminFichier(Configuration));
        }

        /// <inheritdoc cref="IEnregistrable.Charger(GroupePersistantDico, EnumEnregistrerArgs, bool)"/>
        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // The reset happens before loading so that keys missing from the group fall back to
            // defaults, not to the previous state.
            ReinitialiserProprietes();
            var retour = new RetourAvecListErreur();

            var retLoc = PreCharger(groupe);
            if (!retLoc.IsOperationReussie)
            {
                retour.Add(retLoc);
                return retour;
            }

            // Source must be read before the token and drive, because they are loaded only when it
            // is Drives.
            Source = groupe.GetProprieteAndRemove<EnumSourceFichier>("Source", null, EnumSourceFichier.Local);
            IsConfigFile = groupe.GetProprieteAsNullableAndRemove("IsConfigFile", null, (bool?)null);
            
            if (Source == EnumSourceFichier.Drives)
            {
                // The token was already replaced with the right concrete type in PreCharger. Here
                // its data is loaded into it.
                groupe.ChargerIEnregistrable(isChargerDepuisGray, args, Token, "Token");
            }

            if (Source == EnumSourceFichier.Drives)
            {
                groupe.ChargerIEnregistrable(isChargerDepuisGray, args, OneDrive, "OneDrive");
            }


            var retPc = PostCharger(groupe, args, isChargerDepuisGray);
            if (!retPc.IsOperationReussie)
            {
                retour.AddRange(retPc);
            }

            return retour;
        }

        /// <inheritdoc cref="IEnregistrable.Enregistrer(GroupePersistantDico, EnumEnregistrerArgs)"/>
        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // The local source is the default value passed in, and IsConfigFile is written only
            // when it has a value. This matches the defaults used by Charger.
            groupe.AjouterValeur(Source, "Source", EnumSourceFichier.Local);
            
            if (IsConfigFile.HasValue)
                groupe.AjouterValeur(IsConfigFile.Value, "IsConfigFile");

            if (Source == EnumSourceFichier.Drives)
            {
                groupe.AjouterIEnregistrable(args, Token, false, "Token");
            }

            if (Source == EnumSourceFichier.Drives)
            {
                groupe.AjouterIEnregistrable(args, OneDrive, false, "OneDrive");
            }

            // The configuration is written last. The load side reads it in PostCharger, after the
            // other keys.
            AjouteEnregistrement(groupe, args);
        }
        #endregion // Enregistrable

        /// <summary>
        /// Réinitialise les propriétés de cette instance.
        /// </summary>
        private void ReinitialiserProprietes()
        {
            Source = EnumSourceFichier.Local;
            Configuration = null;
            IsConfigFile = null;
            Token = new TokenGraph();
            OneDrive = new Drive();
            
            // The manager is built while Configuration is still null, so it must accept a null
            // configuration.
            PostInitialiser();
        }
        
        #region Clé de condition

        /// <summary>
        /// Clé pour les lire/écrire de/dans l'objet Gray
        /// </summary>
        public string Cle => "SourceFileManager";

        #endregion // Clé de condition
    }
}
