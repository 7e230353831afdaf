/*
 * Holds the server's settings (reference path, listening port, ETL thread count, memory limit,
 * activity log, SSL configurations, remote server addresses and the external address) and moves
 * them to and from a GroupePersistantDico. The constructor and Charger both start from
 * Reinitialiser, so any key missing from the group leaves its default in place. Charger reads each
 * current key with GetProprieteAndRemove and then hands the group to AppliquerAnciennesValeurs,
 * which handles older keys still left in it. Enregistrer writes the same keys in the same order,
 * passing the same default values that Charger reads with.
 */
using MyException.FW.Classe;
using MyException.FW.Persistance;
using MyException.FW.Persistance.DAL;
using MyException.FW.Persistance.Interface;
using MyFile.Data.Helper;
using GalroVik.FW.Helper;
using GalroVik.FW.MyEnum;
using GalroVik.FW.Persistance;
using MyKernel.BI.Attribut;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Configuration.ConfigurationTable;
using MyPersistance.FW.Persistance.Interface;
using System;
using System.IO;

namespace MyKernel.Server;

[ClasseAutomatized(Cle = "Server", HasPostCharger = true, IsCopyable = false)]
public sealed partial class PreferenceServer : IEnregistrable
{
    #region properties

    /// <summary>
    /// Computed once when the type is initialized. On Windows it combines CleKeys.PathMySystem with
    /// CleKeys.MySystem; on other systems it combines the root of Environment.SystemDirectory with
    /// CleKeys.MySystem.
    /// </summary>
    static readonly string _cheminMySystemParDefaut = PathHelper.Combiner(SystemeExploitationHelper.SystemeExploitation == EnumSystemeExploitation.Windows ? CleKeys.PathMySystem : Path.GetPathRoot(Environment.SystemDirectory), CleKeys.MySystem);

    [ProprieteAutomatized(Cle = "MsPathReference", ValeurParDefaut = "$_PathMySystem$")]
    public string CheminReferenceMySystem { get; set; }

    /// <summary>
    /// The ValeurParDefaut values on these attributes match the literals in Reinitialiser, Charger
    /// and Enregistrer. Changing a default means changing it in all four places.
    /// </summary>
    [ProprieteAutomatized(Cle = "Port", ValeurParDefaut = 9089)]
    public int Port { get; set; }

    [ProprieteAutomatized(Cle = "NbThreadsPourETL", ValeurParDefaut = -1)]
    public int NbThreadsPourETL { get; set; }

    [ProprieteAutomatized(Cle = "MaxAllowedMemory", ValeurParDefaut = 2)]
    public int MaxAllowedMemory { get; set; }

    [ProprieteAutomatized(Cle = "ActivityLogPath", ValeurParDefaut = "")]
    public string CheminJournalActivite { get; set; }

    [ProprieteAutomatized(Cle = "IsActivityLogActive", ValeurParDefaut = false)]
    public bool IsJournalActiviteActif { get; set; }

    [ProprieteAutomatized(Cle = "SSLServerConfigurations", ValeurParDefaut = "$new ConfigurationsServerSSL()$", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
    public ConfigurationsServerSSL ConfigurationsSSL { get; set; }

    [ProprieteAutomatized(Cle = "CenterServerUrl", ValeurParDefaut = null)]
    public string AdresseServeurCenter { get; set; }

    [ProprieteAutomatized(Cle = "APIServerUrl", ValeurParDefaut = null)]
    public string AdresseServeurAPI { get; set; }

    [ProprieteAutomatized(Cle = "AuthenticationServerUrl", ValeurParDefaut = null)]
    public string AdresseServeurAuthentification { get; set; }

    [ProprieteAutomatized(Cle = "ExternalAddress", ValeurParDefaut = null)]
    public string ServeurPourCenter { get; set; }

    [ProprieteAutomatized(Cle = "ExternalPort", ValeurParDefaut = 9089)]
    public int PortPourCenter { get; set; }

    [ProprieteAutomatized(Cle = "ExternalIsSSL", ValeurParDefaut = false)]
    public bool IsSSLPourCenter { get; set; }

    #endregion
    #region constructeur

    public PreferenceServer()
    {
        Reinitialiser();
    }

    #endregion
    #region methode de lecture et d'enregistrement des donn

    /// <summary>
    /// Runs at the end of Charger, once the current keys have been removed from the group. Values
    /// set here override what Charger has just loaded.
    /// </summary>
    RetourAvecListErreur AppliquerAnciennesValeurs(GroupePersistantDico groupe)
    {
        // An older memory value wins over ServerMaxAllowedMemory and is divided by 3 with
        // Math.Round's default banker's rounding. For example, a stored 6 gives 2, 8 gives 3
        // (2.67) and 7 gives 2 (2.33).
        if (groupe.Contains(CleKeys.ServerMemoireAllouee))
            MaxAllowedMemory = (int)Math.Round(groupe.GetProprieteAndRemove<int>(CleKeys.ServerMemoireAllouee, null, 6) / 3d);
        // In shadow mode the stored port is ignored and the shadow port is used instead.
        if (TelbeZaShadowGlobalHelper.IsModeShadow)
            Port = TelbeZaShadowGlobalHelper.PortShadow;

        // If an older SSL client key is still present, the SSL configuration is reloaded from the
        // whole group. This overrides what ChargerIEnregistrable loaded under
        // ServerConfigurationsSSL.
        if (groupe.Contains(ConfigurationsServerSSL.CleHelper.CleConfigurationsSslClient))
            ConfigurationsSSL.LoadFromDictionary(groupe);
        // Always returns a fresh result with no errors added.
        return new RetourAvecListErreur();
    }

    public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
        // Resets every property first, so values from an earlier load cannot leak into this one.
        // This also gives ChargerIEnregistrable a fresh SSL configuration instance to fill.
        Reinitialiser();
        RetourAvecListErreur retour = new RetourAvecListErreur();

        // Each read removes its key from the group. That way AppliquerAnciennesValeurs and any
        // later reader only see keys that were not consumed here.
        CheminReferenceMySystem = groupe.GetProprieteAndRemove(CleKeys.MsPathReference, null, _cheminMySystemParDefaut);
        Port = groupe.GetProprieteAndRemove(CleKeys.ServerPort, null, 9089);
        NbThreadsPourETL = groupe.GetProprieteAndRemove(CleKeys.ServerNbThreadsPourETL, null, -1);
        MaxAllowedMemory = groupe.GetProprieteAndRemove(CleKeys.ServerMaxAllowedMemory, null, 2);
        CheminJournalActivite = groupe.GetProprieteAndRemove(CleKeys.ServerCheminJournalActivitePath, null, string.Empty);
        IsJournalActiviteActif = groupe.GetProprieteAndRemove(CleKeys.ServerIsJournalActiviteActif, null, false);

        // Fills the ConfigurationsSSL instance created by Reinitialiser rather than assigning a
        // new one.
        groupe.ChargerIEnregistrable(isChargerDepuisGray, args, ConfigurationsSSL, CleKeys.ServerConfigurationsSSL);
        AdresseServeurCenter = groupe.GetProprieteAndRemove(CleKeys.ServerAdresseServeurCenter, null, (string)null);
        AdresseServeurAPI = groupe.GetProprieteAndRemove(CleKeys.ServerAdresseServeurAPI, null, (string)null);
        AdresseServeurAuthentification = groupe.GetProprieteAndRemove(CleKeys.ServerAdresseServeurAuthentification, null, (string)null);
        ServeurPourCenter = groupe.GetProprieteAndRemove(CleKeys.ServerServeurPourCenter, null, (string)null);
        PortPourCenter = groupe.GetProprieteAndRemove(CleKeys.ServerPortPourCenter, null, 9089);
        IsSSLPourCenter = groupe.GetProprieteAndRemove(CleKeys.ServerIsSSLPourCenter, null, false);

        RetourAvecListErreur retourParent = AppliquerAnciennesValeurs(groupe);
        // Errors from applying the older values are merged into the returned result.
        if (!retourParent.IsOperationReussie)
            retour.AddRange(retourParent);

        return retour;
    }

    public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {
        // Each call passes the same default that Charger uses for that key. A value written here
        // therefore reads back identically.
        groupe.AjouterValeur(CheminReferenceMySystem, CleKeys.MsPathReference, _cheminMySystemParDefaut);
        groupe.AjouterValeur(Port, CleKeys.ServerPort, 9089);
        groupe.AjouterValeur(NbThreadsPourETL, CleKeys.ServerNbThreadsPourETL, -1);
        groupe.AjouterValeur(MaxAllowedMemory, CleKeys.ServerMaxAllowedMemory, 2);
        groupe.AjouterValeur(CheminJournalActivite, CleKeys.ServerCheminJournalActivitePath, string.Empty);
        groupe.AjouterValeur(IsJournalActiviteActif, CleKeys.ServerIsJournalActiviteActif, false);
        // The SSL configuration is stored under ServerConfigurationsSSL, the key Charger loads it
        // from.
        groupe.AjouterIEnregistrable(args, ConfigurationsSSL, false, CleKeys.ServerConfigurationsSSL);
        groupe.AjouterValeur(AdresseServeurCenter, CleKeys.ServerAdresseServeurCenter, (string)null);
        groupe.AjouterValeur(AdresseServeurAPI, CleKeys.ServerAdresseServeurAPI, (string)null);
        groupe.AjouterValeur(AdresseServeurAuthentification, CleKeys.ServerAdresseServeurAuthentification, (string)null);
        groupe.AjouterValeur(ServeurPourCenter, CleKeys.ServerServeurPourCenter, (string)null);
        groupe.AjouterValeur(PortPourCenter, CleKeys.ServerPortPourCenter, 9089);
        groupe.AjouterValeur(IsSSLPourCenter, CleKeys.ServerIsSSLPourCenter, false);
    }

    /**private methods"*/

    void Reinitialiser()
    {
        // These defaults must stay in step with those passed in Charger and Enregistrer and with
        // the attribute values on the properties.
        CheminReferenceMySystem = _cheminMySystemParDefaut;
        Port = 9089;
        NbThreadsPourETL = -1;
        MaxAllowedMemory = 2;
        CheminJournalActivite = string.Empty;
        IsJournalActiviteActif = false;
        // A new instance replaces the old SSL configuration, so previously loaded SSL settings are
        // discarded.
        ConfigurationsSSL = new ConfigurationsServerSSL();
        AdresseServeurCenter = null;
        AdresseServeurAPI = null;
        AdresseServeurAuthentification = null;
        ServeurPourCenter = null;
        PortPourCenter = 9089;
        IsSSLPourCenter = false;
    }
    #endregion
    #region IEnregistrable props

    /// <summary>
    /// Key under which this whole group of settings is persisted.
    /// </summary>
    public string PersistenceKey => CleKeys.ServerPreference;

    #endregion
}
