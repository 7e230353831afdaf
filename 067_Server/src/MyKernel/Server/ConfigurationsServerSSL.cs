/*
 * Holds the server's TLS settings: whether TLS is on, which certificate store to search, and the
 * certificate subject. LoadFromDictionary fills them from a persisted group. When a thumbprint
 * entry is present, it resolves the subject from a LocalMachine certificate; otherwise it reads
 * the subject directly. Charger and Enregistrer read and write the same three keys with the same
 * defaults, so a saved group loads back into equal values. CreerInstance and Copy let the settings
 * be duplicated into a fresh instance.
 */
using System.Security.Cryptography.X509Certificates;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyException.FW.Extensions;
using MyException.FW.Interface;
using GalroVik.FW.Helper;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Helper;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyKernel.Server;

/// <summary>
/// Configurations liées aux connexions TLS (SSL pour Secure Sockets Layer) pour le serveur.
/// </summary>
[ClasseAutomatized(Cle = "SSLServerConfigurations")]
public sealed partial class ConfigurationsServerSSL : ICopyable, IEnregistrable
{
    #region Fields

    /// <summary>
    /// Indique si TLS doit être utilisé.
    /// </summary>
    private bool _isSSL;

    /// <summary>
    /// Magasin de certificat.
    /// </summary>
    private StoreName _certificateStore;

    /// <summary>
    /// Sujet du certificat.
    /// </summary>
    private string _certificateIssuer = string.Empty;

    #endregion

    #region Constructors

    internal ConfigurationsServerSSL()
    {
        // Starts from the same values the ProprieteAutomatized attributes declare as defaults.
        ReinitialiserValsDef();
    }

    #endregion

    #region Properties

    /// <summary>
    /// Indique si TLS doit être utilisé.
    /// </summary>
    [ProprieteAutomatized(Cle = "IsSSL", ValeurParDefaut = false)]
    // ReSharper disable once ConvertToAutoProperty
    public bool IsSSL
    {
        get => _isSSL;
        set => _isSSL = value;
    }

    /// <summary>
    /// Magasin de certificat.
    /// </summary>
    [ProprieteAutomatized(Cle = "Store", ValeurParDefaut = StoreName.My)]
    // ReSharper disable once ConvertToAutoProperty
    public StoreName Magasin
    {
        get => _certificateStore;
        set => _certificateStore = value;
    }

    /// <summary>
    /// Sujet du certificat.
    /// </summary>
    [ProprieteAutomatized(Cle = "CertificateIssuer", ValeurParDefaut = "")]
    // ReSharper disable once ConvertToAutoProperty
    public string SujetCertificat
    {
        get => _certificateIssuer;
        set => _certificateIssuer = value;
    }

    #endregion

    #region Methods

    internal void LoadFromDictionary(GroupePersistantDico groupe)
    {
        IsSSL = groupe.GetProprieteAndRemove(KeyProprieteIsSSL, defaut: false);
        Magasin = groupe.GetProprieteAndRemove(KeyProprieteStore, defaut: StoreName.My);

        // No default is given here, so a null result means the group holds no thumbprint and the
        // code falls back to the issuer key.
        var thumbprint = groupe.GetProprieteAndRemove(KeyProprieteThumbprint);

        if (thumbprint is not null)
        {
            // Uses the store read just above, so Magasin must be assigned before this lookup; the
            // search is always in the LocalMachine location, matching on thumbprint.
            var certInfo = MyStoreCertificateReader.GetSafeCertificate(X509FindType.FindByThumbprint, () => thumbprint, Magasin, StoreLocation.LocalMachine, true);

            // On failure only an error is logged and SujetCertificat keeps whatever value it held
            // before, because this method does not reset to defaults first.
            if (certInfo.TryGetRetour(out var info))
                SujetCertificat = info.Subject;
            else
                Journal.EcrireErreur(certInfo.MessageErreur!);
        }
        else
        {
            // The null-coalescing keeps SujetCertificat non-null even if the lookup yields null
            // despite the empty-string default.
            SujetCertificat = groupe.GetProprieteAndRemove(KeyProprieteIssuer, defaut: string.Empty) ?? string.Empty;
        }
    }

    #endregion

    #region ICopyable Membres

    /// <inheritdoc />
    public ICopyable CreerInstance()
    {
        return new ConfigurationsServerSSL();
    }

    #endregion

    #region Convertisseur

    /// <inheritdoc />
    public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
        // Resetting first means a key missing from the group leaves its default rather than a
        // value from an earlier load.
        ReinitialiserValsDef();
        var ret = new RetourAvecListErreur();

        IsSSL = groupe.GetProprieteAndRemove(KeyProprieteIsSSL, defaut: false);
        Magasin = groupe.GetProprieteAndRemove(KeyProprieteStore, defaut: StoreName.My);
        // Unlike LoadFromDictionary, this path reads only the issuer key and never resolves a
        // thumbprint.
        SujetCertificat = groupe.GetProprieteAndRemove(KeyProprieteIssuer, defaut: string.Empty);

        return ret;
    }

    /// <inheritdoc />
    public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {
        // Defaults match those in Charger, so a value written here reads back as the same value.
        groupe.AjouterValeur(IsSSL, KeyProprieteIsSSL, defaut: false);
        groupe.AjouterValeur(Magasin, KeyProprieteStore, defaut: StoreName.My);
        groupe.AjouterValeur(SujetCertificat, KeyProprieteIssuer, defaut: string.Empty);
    }

    /// <inheritdoc />
    public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
        // Copying from another type is an internal error rather than a silent no-op.
        if (elementACopier is not ConfigurationsServerSSL to)
            throw new InterneException($"Le paramètre elementACopier de type {elementACopier.GetType()} en mode Copy n'est pas de type {GetType()}");

        IsSSL = to.IsSSL;
        Magasin = to.Magasin;
        SujetCertificat = to.SujetCertificat;
    }

    #endregion

    #region Private Methods

    private void ReinitialiserValsDef()
    {
        IsSSL = false;
        Magasin = StoreName.My;
        SujetCertificat = string.Empty;
    }

    #endregion

    #region Implementation de l'interface ICleAutomatized

    /// <inheritdoc />
    public string Cle => EnregistrementConstant.ConfigurationsServerSSL;

    #endregion
}
