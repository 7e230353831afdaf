/*
 * Holds the proxy settings edited on the administration screen: an active flag, an address, a
 * port, a username and a password value. The address and the port each have a rule object, which
 * re-runs whenever its own field or the active flag changes. Both checks pass automatically while
 * the proxy is inactive. The test and save commands are enabled only while both rules are
 * respected, and each one sends a ConfigurationProxy built from the current values through the
 * shared serialisation client. ChargerConfiguration fills the properties from the same client
 * through their setters, so the rules re-run on load.
 */
using System.Windows.Input;
using MyAdministrator.BI.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.FW.Cryptage;
using GalroVik.RUI.VueModele;
using MyIdentity.BI.Service.Proxy;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.MyEnum;
using MyTranslation.FW;

namespace MyAdministrator.RUI.VueModele;

public sealed class ConfigurationProxyVM : VueModeleBase
{
    /// <summary>
    /// Service client shared by loading, saving and the connection test; it comes from the caller
    /// and is never replaced after construction.
    /// </summary>
    private readonly ServiceSerialisationClient _serviceSerialisationClient;

    private bool _isActif;
    /// <summary>
    /// Property names are computed once for the type, so change notifications don't repeat the
    /// reflection on every set.
    /// </summary>
    private static readonly string NomProprieteIsActif = ReflexionHelper<ConfigurationProxyVM>.GetNomMembreAvecAjout((ConfigurationProxyVM i) => i.IsActif);

    private string _adresseip = string.Empty, _port = string.Empty, _username = string.Empty;
    /// <summary>
    /// Starts as the MyDES.Crypter result for an empty string rather than an empty string, so an
    /// untouched password still holds a value produced by that routine.
    /// </summary>
    private string _passwordCrypted = MyDES.Crypter(string.Empty);

    internal ConfigurationProxyVM(ServiceSerialisationClient serviceSerialisationClient)
    {
        _serviceSerialisationClient = serviceSerialisationClient;

        // The rules must exist before any setter runs, because the IsActif, Adresse and Port
        // setters call Verifier on them. Each rule is verified once here so its first state
        // matches the empty, inactive defaults.
        ReglePort = new RegleLambda(_verifierPortRenseigne);
        ReglePort.Verifier();

        RegleAdresse = new RegleLambda(_verifierAdresseResausRenseigne);
        RegleAdresse.Verifier();
    }

    public bool IsActif
    {
        get => _isActif;
        set
        {
            _isActif = value;
            OnPropertyChanged(NomProprieteIsActif);

            // Toggling the flag changes whether an empty or invalid address and port are accepted,
            // so both rules are re-checked here.
            RegleAdresse.Verifier();
            ReglePort.Verifier();
        }
    }

    private static readonly string NomProprieteAdresseip = ReflexionHelper<ConfigurationProxyVM>.GetNomMembreAvecAjout((ConfigurationProxyVM i) => i.Adresse);

    public string Adresse
    {
        get => _adresseip;
        set
        {
            _adresseip = value;
            OnPropertyChanged(NomProprieteAdresseip);

            RegleAdresse.Verifier();
        }
    }

    public RegleLambda RegleAdresse { get; }

    private RetourAvecErreur _verifierAdresseResausRenseigne()
    {
        // An inactive proxy needs no address, so any value passes, including an empty one.
        if (!IsActif)
        {
            return RetourAvecErreur.OperationReussie;
        }

        if (string.IsNullOrEmpty(Adresse))
        {
            return new RetourAvecErreur(false, Traduction.rs_LAdresseDoitEtreRenseigned);
        }

        if (Adresse.Contains("http", System.StringComparison.OrdinalIgnoreCase))
        {
            return new RetourAvecErreur(false, Traduction.rs_VeuillezNePasRenseignerProtocole);
        }

        return RetourAvecErreur.OperationReussie;
    }

    private static readonly string NomProprietePort = ReflexionHelper<ConfigurationProxyVM>.GetNomMembreAvecAjout((ConfigurationProxyVM i) => i.Port);

    public string Port
    {
        get => _port;
        set
        {
            _port = value;
            OnPropertyChanged(NomProprietePort);

            ReglePort.Verifier();
        }
    }

    public RegleLambda ReglePort { get; }

    private RetourAvecErreur _verifierPortRenseigne()
    {
        if (!IsActif)
        {
            return RetourAvecErreur.OperationReussie;
        }

        if (string.IsNullOrEmpty(Port))
        {
            return new RetourAvecErreur(false, Traduction.rs_LePortDoitEtreRenseigned);
        }

        // Only checks that the text parses as an int: "8080" passes, and "80a" fails.
        if (!int.TryParse(Port, out int _))
        {
            return new RetourAvecErreur(false, Traduction.rs_VeuillezSaisirValeurNumerique);
        }

        return RetourAvecErreur.OperationReussie;
    }

    private static readonly string NomProprieteName = ReflexionHelper<ConfigurationProxyVM>.GetNomMembreAvecAjout((ConfigurationProxyVM i) => i.Username);

    public string Username
    {
        get => _username;
        set
        {
            _username = value;
            OnPropertyChanged(NomProprieteName);
        }
    }

    private static readonly string NomProprietePasswordCrypted = ReflexionHelper<ConfigurationProxyVM>.GetNomMembreAvecAjout((ConfigurationProxyVM i) => i.PasswordCrypted);

    public string PasswordCrypted
    {
        get => _passwordCrypted;
        set
        {
            _passwordCrypted = value;
            OnPropertyChanged(NomProprietePasswordCrypted);
        }
    }

    private ICommand? _testerConnexionCommand;

    /// <summary>
    /// Created on first access and then cached, so bindings always see the same command instance.
    /// </summary>
    public ICommand TesterConnexionCommand => _testerConnexionCommand ?? (_testerConnexionCommand = new DelegateCommand(_testerConnexion, _peutTesterConnexion));

    private void _testerConnexion()
    {
        ConfigurationProxy configurationProxy = new ConfigurationProxy(IsActif, Adresse, Port, Username,
            PasswordCrypted);

        // The two "HelloWorld" strings are fixed test arguments. The proxy under test uses the
        // unsaved values on screen, not the stored configuration.
        RetourAvecErreur<string> retour = _serviceSerialisationClient.HelloWorldTestProxy("HelloWorld", "HelloWorld", configurationProxy);

        if (retour.IsOperationReussie)
        {
            Prompt.ShowInformation(Traduction.rs_ConnexionRealiseeAvecSucces);
        }
        else
        {
            Prompt.ShowRetourAvecErreur(retour);
        }
    }

    /// <summary>
    /// Same condition as saving. While the proxy is inactive both rules pass, so the test can run
    /// with empty fields.
    /// </summary>
    private bool _peutTesterConnexion()
    {
        return RegleAdresse.IsRespected
               && ReglePort.IsRespected;
    }

    private ICommand? _enregistrerProxyCommand;

    public ICommand EnregistrerProxyCommand => _enregistrerProxyCommand ?? (_enregistrerProxyCommand = new DelegateCommand(_enregistrerProxy, _peutEnregistrerProxy));

    private void _enregistrerProxy()
    {
        ConfigurationProxy configurationProxy = new ConfigurationProxy(IsActif, Adresse, Port, Username,
            PasswordCrypted);
        RetourAvecErreur retour = _serviceSerialisationClient.SetConfigurationProxy(configurationProxy);
        if (retour.IsOperationReussie)
        {
            Prompt.ShowInformation(Traduction.rs_EnregistrementTermine);
        }
        else
        {
            Prompt.ShowRetourAvecErreur(retour);
        }
    }

    private bool _peutEnregistrerProxy()
    {
        return RegleAdresse.IsRespected
               && ReglePort.IsRespected;
    }

    /// <summary>
    /// If the read fails, the properties keep their current values and no message is shown.
    /// </summary>
    internal void ChargerConfiguration()
    {
        var retour = _serviceSerialisationClient.GetConfigurationProxy();

        if (retour.IsOperationReussie)
        {
            var value = retour.Retour;
            // IsActif is set first, but the Adresse and Port setters re-verify their rules
            // afterwards, so each rule ends up consistent with the loaded values.
            IsActif = value.IsActif;
            Adresse = value.Adresse;
            Port = value.Port;
            Username = value.Username;
            PasswordCrypted = value.PasswordCrypted;
        }
    }
}
