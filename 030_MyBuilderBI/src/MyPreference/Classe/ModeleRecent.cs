/*
 * Holds one recently used model entry, made of a connection kind plus server, configuration,
 * folder and model names, and moves it to and from a persistence group. Charger first resets every
 * field through Init. It then reads each value by key with a default and removes it from the
 * group, and finally runs AdapterVersionBeta so an older key can override the connection kind.
 * Enregistrer writes the same five keys with the same defaults, and Copy takes all five values
 * from another instance.
 */
using System;
using System.Collections.Generic;
using MyBuilder.BI.MyParametrage.Cst;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;


namespace MyBuilder.BI.MyPreference.Classe
{
    [ClasseAutomatizedAttribute(Cle = "ModeleRecent", HasPostCharger = true)]
    public sealed class ModeleRecent : ICopyable, IEnregistrable
    {
        private EnumConfigurationModeleRecent _typeConfiguration;
        private string _nomServeur;
        private string _nomConfiguration;
        private string _nomDossier;
        private string _nomModele;

        /// <summary>
        /// Init sets every string to empty and the kind to MySystemLocal, so a fresh instance never
        /// holds null fields.
        /// </summary>
        internal ModeleRecent()
        {
            Init();
        }

        /// <summary>
        /// Chaining to this() runs Init first; the arguments then overwrite every field, and a null
        /// argument is stored as null.
        /// </summary>
        public ModeleRecent(string nomServeur, string nomConfiguration, string nomDossier, string nomModele, EnumConfigurationModeleRecent typeConfiguration)
            : this()
        {
            TypeConfigurationModel = typeConfiguration;
            NomConfiguration = nomConfiguration;
            NomServeur = nomServeur;
            NomDossier = nomDossier;
            NomModele = nomModele;
        }

        /// <summary>
        /// The Cle and ValeurParDefaut values in these attributes match the keys and defaults used
        /// in Charger and Enregistrer, so changing one side without the other would make saved and
        /// loaded values disagree.
        /// </summary>
        [ProprieteAutomatizedAttribute(Cle = "ModelConfigurationType", ValeurParDefaut = EnumConfigurationModeleRecent.MySystemLocal)]
        public EnumConfigurationModeleRecent TypeConfigurationModel
        {
            get
            {
                return _typeConfiguration;
            }
            private set
            {
                _typeConfiguration = value;
            }
        }

        [ProprieteAutomatizedAttribute(Cle = "ServerName", ValeurParDefaut = "")]
        public string NomServeur
        {
            get
            {
                return _nomServeur;
            }
            private set
            {
                _nomServeur = value;
            }
        }

        [ProprieteAutomatizedAttribute(Cle = "ConfigName", ValeurParDefaut = "")]
        public string NomConfiguration
        {
            get
            {
                return _nomConfiguration;
            }
            private set
            {
                _nomConfiguration = value;
            }
        }

        /// <summary>
        /// This is the only public way to change a single field; the others change only through the
        /// constructor, Charger or Copy.
        /// </summary>
        public void SetNomConfiguration(string nouveauNomConfiguration)
        {
            NomConfiguration = nouveauNomConfiguration;
        }

        [ProprieteAutomatizedAttribute(Cle = "FolderName", ValeurParDefaut = "")]
        public string NomDossier
        {
            get
            {
                return _nomDossier;
            }
            private set
            {
                _nomDossier = value;
            }
        }

        [ProprieteAutomatizedAttribute(Cle = "ModelName", ValeurParDefaut = "")]
        public string NomModele
        {
            get
            {
                return _nomModele;
            }
            private set
            {
                _nomModele = value;
            }
        }

        /// <summary>
        /// With configuration "C", server "S", folder "F" and model "M", MySystemTCPIP gives "C S F
        /// M" and MySystemLocal gives "C F M". Any other kind gives just "C". A null part
        /// concatenates as an empty string.
        /// </summary>
        public string Nom
        {
            get
            {
                if (TypeConfigurationModel == EnumConfigurationModeleRecent.MySystemTCPIP)
                {
                    return NomConfiguration + " " + NomServeur + " " + NomDossier + " " + NomModele;
                }
                if (TypeConfigurationModel == EnumConfigurationModeleRecent.MySystemLocal)
                {
                    return NomConfiguration + " " + NomDossier + " " + NomModele;
                }
                return NomConfiguration;
            }
        }

        /// <summary>
        /// Handles the older key "IsConnextionAvecServeur". When it is present, its value replaces
        /// the kind already read from ModelConfigurationType and the key is removed from the group.
        /// The shown code always returns an empty result.
        /// </summary>
        private RetourAvecListErreur AdapterVersionBeta(GroupePersistantDico groupe)
        {
            if (groupe.Contains("IsConnextionAvecServeur"))
            {
                TypeConfigurationModel = groupe.GetProprieteAndRemove("IsConnextionAvecServeur", 
                    EnumConfigurationModeleRecent.MySystemTCPIP);
            }
            
            return new RetourAvecListErreur();
        }

		public ICopyable CreerInstance()
		{
            return new ModeleRecent();
		}

		public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // Resetting first means a reused instance keeps nothing from an earlier load.
            Init();

            RetourAvecListErreur toReturn = new RetourAvecListErreur();
            TypeConfigurationModel = groupe.GetProprieteAndRemove("ModelConfigurationType", 
                EnumConfigurationModeleRecent.MySystemLocal);
            NomServeur = groupe.GetProprieteAndRemove("ServerName", string.Empty);
            NomConfiguration = groupe.GetProprieteAndRemove("ConfigName", string.Empty);
            NomDossier = groupe.GetProprieteAndRemove("FolderName", string.Empty);
            NomModele = groupe.GetProprieteAndRemove("ModelName", string.Empty);

            // This runs after the main keys are read, so the older key wins over
            // ModelConfigurationType when both are present.
            RetourAvecListErreur resultat = AdapterVersionBeta(groupe);
		    // Errors are merged only on failure; otherwise the caller gets the fresh, empty
		    // result.
		    if (resultat.IsOperationReussie == false)
		    {
                toReturn.AddRange(resultat);
		    }

            return toReturn;
        }

        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // Each value is written with its default, using the same keys Charger reads back, so a
            // save followed by a load restores the same five fields.
            groupe.AjouterValeur(TypeConfigurationModel, "ModelConfigurationType", EnumConfigurationModeleRecent.MySystemLocal);
            groupe.AjouterValeur(NomServeur, "ServerName", string.Empty);
            groupe.AjouterValeur(NomConfiguration, "ConfigName", string.Empty);
            groupe.AjouterValeur(NomDossier, "FolderName", string.Empty);
            groupe.AjouterValeur(NomModele, "ModelName", string.Empty);
        }

        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            // The as cast yields null for any other type, which leads to the InterneException
            // naming both types.
            ModeleRecent modeleRecentACopier = elementACopier as ModeleRecent;
            if (modeleRecentACopier == null)
            {
                throw new InterneException("Impossible de copier un " + elementACopier.GetType() + " dans " + GetType());
            }

            // All five fields are assigned, so nothing from this instance's previous state
            // survives the copy.
            TypeConfigurationModel = modeleRecentACopier.TypeConfigurationModel;
            NomServeur = modeleRecentACopier.NomServeur;
            NomConfiguration = modeleRecentACopier.NomConfiguration;
            NomDossier = modeleRecentACopier.NomDossier;
            NomModele = modeleRecentACopier.NomModele;
        }

        private void Init()
        {
            //Effacement des champs
            this.TypeConfigurationModel = EnumConfigurationModeleRecent.MySystemLocal;
            this.NomServeur = string.Empty;
            this.NomConfiguration = string.Empty;
            this.NomDossier = string.Empty;
            this.NomModele = string.Empty;
        }

        /// <summary>
        /// The key comes from the shared constant class, not from this type's attribute string.
        /// </summary>
        public string Cle
		{
			get
			{
				return CstClePersistance.ModeleRecent;
			}
		}
    }
}
