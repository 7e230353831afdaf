/*
 * Holds the descriptive settings of an extension and moves them to and from a
 * GroupePersistantDico: product key, name, description, contact details, whether connection
 * parameters are exported, export type and version. Charger resets every property to its default,
 * reads each one back under its property name, then lets GererConvertionDefautVersion override the
 * contact details from an older key. Enregistrer writes the same seven values under the same
 * names. Copy and CreerInstance let the object be duplicated through ICopyable.
 */
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using System;
using System.Collections.Generic;
using static MyTranslation.FW.Traduction;

namespace MyAdministrator.BI.Classe
{
    [ClasseAutomatized(Cle = "ConnectorInformations", HasPostCharger = true)]
    public sealed class FichierConfigExtension : ICopyable,IEnregistrable
    {
        public FichierConfigExtension()
        {
            ChargementValeursParDefaut();
        }
        /// <summary>
        /// Sets all seven properties directly, so it skips ChargementValeursParDefaut; any null
        /// argument stays null.
        /// </summary>
        public FichierConfigExtension(string nom, string description, string cleProduit, string coordonneesContactExtension, bool isExporterParamsConnexion, MyEnum.EnumTypeExportExtension type, string version)
        {
            Nom = nom;
            Description = description;
            CleProduit = cleProduit;
            CoordonneesContactExtension = coordonneesContactExtension;
            IsExporterParamsConnexion = isExporterParamsConnexion;
            Type = type;
            Version = version;
        }

        [ProprieteAutomatized(Cle = "CommercialProductKey", ValeurParDefaut = "")]
        public string CleProduit { get; private set; }
        [ProprieteAutomatized(Cle = "ExtensionName", ValeurParDefaut = "")]
        public string Nom { get; private set; }
        [ProprieteAutomatized(Cle = "Description", ValeurParDefaut = "")]
        public string Description { get; private set; }
        [ProprieteAutomatized(Cle = "ExtensionCoordonneesContact", ValeurParDefaut = "")]
        public string CoordonneesContactExtension { get; private set; }
        [ProprieteAutomatized(Cle = "IsExporterParamsConnexion", ValeurParDefaut = false)]
        public bool IsExporterParamsConnexion { get; private set; }
        /// <summary>
        /// The default value names the Libre member through nameof, matching the fallback used in
        /// Charger, Enregistrer and ChargementValeursParDefaut.
        /// </summary>
        [ProprieteAutomatized(Cle = "TypeExport", ValeurParDefaut = $"${nameof(MyEnum.EnumTypeExportExtension)}.{nameof(MyEnum.EnumTypeExportExtension.Libre)}$")]
        public MyEnum.EnumTypeExportExtension Type { get; private set; }
        [ProprieteAutomatized(Cle = "Version", ValeurParDefaut = "")]
        public string Version { get; private set; }

        #region Methodes privées
        /// <summary>
        /// Reads the contact details from the key MaCoordoneeExt when the group still holds it, and
        /// removes that key. Because Charger calls this after reading CoordonneesContactExtension,
        /// a value under this key replaces the one read under the current name.
        /// </summary>
        private RetourAvecListErreur GererConvertionDefautVersion(GroupePersistantDico posteDeTravailConfig, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            RetourAvecListErreur retour = new RetourAvecListErreur();
            const string nomCoordonneeExtensionAncienneVersion = "MaCoordoneeExt";
            if (posteDeTravailConfig.Contains(nomCoordonneeExtensionAncienneVersion))
            {
                CoordonneesContactExtension = posteDeTravailConfig.GetProprieteAndRemove(nomCoordonneeExtensionAncienneVersion, string.Empty);
            }
            return retour;
        }
        #endregion

        #region Implementation de ICopyable
        public ICopyable CreerInstance()
        {
            return new FichierConfigExtension();
        }
        #endregion

        #region Implementation de IPostChargeable
        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // Starts from the same defaults that the reads below pass as fallbacks, so a reused
            // instance begins from a known state.
            ChargementValeursParDefaut();

            RetourAvecListErreur retour = new RetourAvecListErreur();

            //Champs
            CleProduit = groupe.GetProprieteAndRemove(nameof(CleProduit), string.Empty);
            // Keys come from nameof, so renaming a property changes the key it is stored and read
            // under, and groups saved earlier would no longer match. Enregistrer uses the same
            // names.
            Nom = groupe.GetProprieteAndRemove(nameof(Nom), string.Empty);
            Description = groupe.GetProprieteAndRemove(nameof(Description), string.Empty);
            CoordonneesContactExtension = groupe.GetProprieteAndRemove(nameof(CoordonneesContactExtension), string.Empty);
            IsExporterParamsConnexion = groupe.GetProprieteAndRemove(nameof(IsExporterParamsConnexion), false);
            Type = groupe.GetProprieteAndRemove(nameof(Type), MyEnum.EnumTypeExportExtension.Libre);
            Version = groupe.GetProprieteAndRemove(nameof(Version), string.Empty);
            //Cas particulier
            RetourAvecListErreur retourConversionDepuisVersionDefaut = GererConvertionDefautVersion(groupe, args, isChargerDepuisGray);
            // Only a failed conversion adds its errors, so a successful load returns an empty
            // result.
            if (!retourConversionDepuisVersionDefaut.IsOperationReussie)
            {
                retour.AddRange(retourConversionDepuisVersionDefaut);
            }
            return retour;
        }
        #endregion

        #region Implementation de IEnregistrable
        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            //Champs
            groupe.AjouterValeur(CleProduit, nameof(CleProduit), string.Empty);
            // Each value is written with the same default as its read in Charger, which keeps the
            // two methods symmetric. A new property needs a matching line here, in Charger, in
            // Copy and in ChargementValeursParDefaut.
            groupe.AjouterValeur(Nom, nameof(Nom), string.Empty);
            groupe.AjouterValeur(Description, nameof(Description), string.Empty);
            groupe.AjouterValeur(CoordonneesContactExtension, nameof(CoordonneesContactExtension), string.Empty);
            groupe.AjouterValeur(IsExporterParamsConnexion, nameof(IsExporterParamsConnexion), false);
            groupe.AjouterValeur(Type, nameof(Type), MyEnum.EnumTypeExportExtension.Libre);
            groupe.AjouterValeur(Version, nameof(Version), string.Empty);
        }
        #endregion

        #region Methodes publiques
        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            // Accepts only another FichierConfigExtension. Any other type raises InterneException
            // naming both types, before anything is changed.
            if (elementACopier is not FichierConfigExtension psElement) throw new MyCore.FW.Classe.InterneException($"{Environment.NewLine}Impossible de copier un objet de type {elementACopier.GetType()} pour un objet de type {GetType()}");
            CleProduit = psElement.CleProduit;
            Nom = psElement.Nom;
            Description = psElement.Description;
            CoordonneesContactExtension = psElement.CoordonneesContactExtension;
            IsExporterParamsConnexion = psElement.IsExporterParamsConnexion;
            Type = psElement.Type;
            Version = psElement.Version;
        }

        /// <summary>
        /// Single source of the defaults: empty strings, false and Libre.
        /// </summary>
        private void ChargementValeursParDefaut()
        {
            CleProduit = string.Empty;
            Nom = string.Empty;
            Description = string.Empty;
            CoordonneesContactExtension = string.Empty;
            IsExporterParamsConnexion = false;
            Type = MyEnum.EnumTypeExportExtension.Libre;
            Version = string.Empty;
        }
        #endregion

        #region ICopyable

        /// <summary>
        /// Returns the same key as the ClasseAutomatized attribute on the class.
        /// </summary>
        public string Cle { get => "ConnectorInformations"; }

        #endregion
    }
}
