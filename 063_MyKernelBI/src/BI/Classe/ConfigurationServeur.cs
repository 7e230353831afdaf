/*
 * Holds one server connection setting: host, port, SSL flag, login, remember-me flag and encrypted
 * password, with defaults, validation, copying and persistence. The parameterless and string
 * constructors set every default through Initialiser. Charger first runs the base load, then reads
 * the keys from a GroupePersistantDico in a fixed order, and then lets Manage_Shadow override host
 * and port when shadow mode is on. Enregistrer writes the same keys around the base save and
 * writes the password only when remember-me is set. The read-only interface exposes Login as both
 * the user identifier and the password encryption key.
 */
using MyCore.FW.Classe;
using MyException.FW.Classe;
using GalroVik.FW.Helper;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTranslation.FW;
using System;

namespace MyKernel.BI.BI.Classe;

[ClasseAutomatized(HasPostCharger = true)]
public sealed class ConfigurationServeur : ConfigurationMySystemBase, MyIdentity.BI.Interface.IReadOnlyConfigurationServeur
{
    #region Constructeur

    public const int PORT_PAR_DEFAUT = 9089;
    public const string SERVEUR_PAR_DEFAUT = "localhost";

    /// <summary>
    /// Through Initialiser, a new instance holds localhost, port 9089, no SSL, an empty login,
    /// remember-me off and the empty string encrypted with that empty login.
    /// </summary>
    public ConfigurationServeur()
    {
        Initialiser();
    }

    /// <summary>
    /// Chains to the parameterless constructor first so every default is set, then replaces only
    /// the host.
    /// </summary>
    public ConfigurationServeur(string serveur) : this()
    {
        Serveur = serveur;
    }

    /// <summary>
    /// Takes host, port and SSL from a secondary server; it does not chain to this(), so
    /// Initialiser is not called here and Login, IsResterConnected and PasswordCrypted are not set
    /// by this constructor.
    /// </summary>
    public ConfigurationServeur(ServeurSecondaire serveur)
    {
        Serveur = serveur.Serveur;
        Port = serveur.Port;
        IsSSL = serveur.IsSSL;
    }

    #endregion Constructeur

    #region Attribut/Accesseur

    private string m_serveur;

    [ProprieteAutomatized(Cle = "Server", ValeurParDefaut = SERVEUR_PAR_DEFAUT, OrdreEnregistrer = -3)]
    public string Serveur
    {
        get
        {
            return m_serveur;
        }
        set
        {
            m_serveur = value;
        }
    }

    private int m_port;

    [ProprieteAutomatized(Cle = "Port", ValeurParDefaut = PORT_PAR_DEFAUT, OrdreEnregistrer = -2)]
    public int Port
    {
        get
        {
            return m_port;
        }
        set
        {
            m_port = value;
        }
    }

    /// <summary>
    /// Protocole has no persistence attribute and is not set by this class's Charger, Enregistrer,
    /// Copy or Initialiser.
    /// </summary>
    public EnumProtocole Protocole
    {
        get;
        set;
    }

    private bool m_isSSL;

    [ProprieteAutomatized(Cle = "IsSSL", ValeurParDefaut = false, OrdreEnregistrer = -4)]
    public bool IsSSL
    {
        get
        {
            return m_isSSL;
        }
        set
        {
            m_isSSL = value;
        }
    }

    private string m_login;

    [ProprieteAutomatized(Cle = "Login", ValeurParDefaut = "")]
    public string Login
    {
        get
        {
            return m_login;
        }
        set
        {
            m_login = value;
        }
    }

    private bool m_isResterConnected;

    [ProprieteAutomatized(Cle = "RememberMe", ValeurParDefaut = false)]
    public bool IsResterConnected
    {
        get
        {
            return m_isResterConnected;
        }
        set
        {
            m_isResterConnected = value;
        }
    }

    private string m_password;

    /// <summary>
    /// Saving the password depends on IsResterConnected, which matches the check in Enregistrer;
    /// its default is the empty string encrypted with the login.
    /// </summary>
    [ProprieteAutomatized(Cle = "Password", ValeurParDefaut = "$MyDES.Crypter(\"\", Login)$", ConditionEnregistrer = "IsResterConnected")]
    public string PasswordCrypted
    {
        get
        {
            return m_password;
        }
        set
        {
            m_password = value;
        }
    }

    #endregion Attribut/Accesseur

    #region Methode

    /// <summary>
    /// Valid only when the host is non-empty and the port lies between 1 and 65535; for example
    /// port 0 or 65536 gives a failed result carrying the translated invalid TCP/IP configuration
    /// message.
    /// </summary>
    public override RetourAvecErreur IsValide()
    {
        return new RetourAvecErreur(!string.IsNullOrEmpty(Serveur) && Port > 0 && Port < 65536, Traduction.rs_ConfigurationDuMySystemTCPIPEstInvalide);
    }

    /// <summary>
    /// Compares the host, ignoring case, against SERVEUR_PAR_DEFAUT and then Constante.LOCALHOST,
    /// so "LocalHost" counts as local; any other host returns false.
    /// </summary>
    public bool IsConfigurationLocalhost()
    {
        if (string.Equals(Serveur, SERVEUR_PAR_DEFAUT, StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }
        if (string.Equals(Serveur, Constante.LOCALHOST, StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }
        return false;
    }

    #endregion Methode

    #region IReadOnlyConfigurationServeur implementation

    /// <summary>
    /// LoginIdentifier and Sel both return Login, so one string both identifies the user and keys
    /// the password encryption; changing the login changes the key.
    /// </summary>
    public string LoginIdentifier => Login;

    /// <summary>The key that the password is encrypted with (the login).</summary>
    public string Sel => Login;

    #endregion

    #region Interface ICopyable

    /// <summary>
    /// Returns a new instance of this concrete type with its defaults already set by the
    /// constructor.
    /// </summary>
    public override ICopyable CreerInstance()
    {
        return new ConfigurationServeur();
    }

    #endregion Interface ICopyable

    #region Persistance

    /// <summary>
    /// When shadow mode is on, forces the host to localhost and the port to the shadow port,
    /// replacing whatever Charger has just read; otherwise nothing changes and the new result has
    /// no errors added.
    /// </summary>
    private RetourAvecListErreur Manage_Shadow(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
        RetourAvecListErreur retour = new RetourAvecListErreur();

        if (TelbeZaShadowGlobalHelper.IsModeShadow)
        {
            Serveur = SERVEUR_PAR_DEFAUT;
            Port = TelbeZaShadowGlobalHelper.PortShadow;
        }

        return retour;
    }

    /// <summary>
    /// If the base load fails, its result is returned at once and none of this class's properties
    /// are read.
    /// </summary>
    public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
        RetourAvecListErreur retour = new RetourAvecListErreur();

        RetourAvecListErreur retourBase = base.Charger(groupe, args, isChargerDepuisGray);
        if (!retourBase.IsOperationReussie)
        {
            return retourBase;
        }

        //Attention l'ordre est important, c'est pourquoi on ne peut pas utiliser :
        //les proprietes automatisées
        Serveur = groupe.GetProprieteAndRemove(ConstanteApi.KEY_SERVER, defaut: SERVEUR_PAR_DEFAUT);
        Port = groupe.GetProprieteAndRemove(ConstanteApi.KEY_PORT, defaut: PORT_PAR_DEFAUT);
        IsSSL = groupe.GetProprieteAndRemove(ConstanteApi.KEY_ISSSL, defaut: false);
        Login = groupe.GetProprieteAndRemove(ConstanteApi.KEY_LOGIN, defaut: string.Empty);
        IsResterConnected = groupe.GetProprieteAndRemove(ConstanteApi.KEY_COCHEREMEMBER, defaut: false);
        // Login is read just above, so the fallback password is the empty string encrypted with
        // the loaded login, not with the initial empty login.
        PasswordCrypted = groupe.GetProprieteAndRemove(ConstanteApi.KEY_PASSWORD, defaut: GalroVik.FW.Cryptage.MyDES.Crypter(string.Empty, Login));

        // Runs after every key is read so shadow mode wins over the stored host and port; errors
        // are copied into the result only when it reports failure.
        RetourAvecListErreur retourManage = Manage_Shadow(groupe, args, isChargerDepuisGray);
        if (!retourManage.IsOperationReussie)
        {
            retour.AddRange(retourManage);
        }
        
        return retour;
    }

    /// <summary>
    /// Writes SSL, host and port before the base save and the login fields after it; each call also
    /// receives that key's default value.
    /// </summary>
    public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {
        groupe.AjouterValeur(IsSSL, ConstanteApi.KEY_ISSSL, false);
        groupe.AjouterValeur(Serveur, ConstanteApi.KEY_SERVER, SERVEUR_PAR_DEFAUT);
        groupe.AjouterValeur(Port, ConstanteApi.KEY_PORT, PORT_PAR_DEFAUT);
        base.Enregistrer(groupe, args);

        groupe.AjouterValeur(Login, ConstanteApi.KEY_LOGIN, string.Empty);
        groupe.AjouterValeur(IsResterConnected, ConstanteApi.KEY_COCHEREMEMBER, false);
        // With remember-me off, no password entry is written, so a later Charger falls back to the
        // encrypted empty password.
        if (IsResterConnected)
        {
            groupe.AjouterValeur(PasswordCrypted, ConstanteApi.KEY_PASSWORD, GalroVik.FW.Cryptage.MyDES.Crypter(string.Empty, Login));
        }
    }

    #endregion Persistance

    #region Implements ICopyable<MyConnection.BI.Interface.ICopyable>

    /// <summary>
    /// The base copy runs before the type check; a source of another type throws InterneException
    /// naming both types, and then none of these fields are copied.
    /// </summary>
    public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
        base.Copy(elementACopier, copyArgs);

        ConfigurationServeur tuple = elementACopier as ConfigurationServeur;
        if (tuple == null)
        {
            throw new InterneException(Traduction.rs_ImpossibleDeCopierLElementDeTypeDifferent + elementACopier.GetType() + Traduction.rs_ImpossibleDeCopierLElementDeTypeDifferent2 + GetType());
        }

        Serveur = tuple.Serveur;
        Port = tuple.Port;
        IsSSL = tuple.IsSSL;

        Login = tuple.Login;
        IsResterConnected = tuple.IsResterConnected;
        PasswordCrypted = tuple.PasswordCrypted;
    }

    #endregion Implements ICopyable<MyConnection.BI.Interface.ICopyable>

    /// <summary>
    /// Base defaults are set first; the password comes last because its encrypted default uses
    /// Login, which must already be empty.
    /// </summary>
    protected override void Initialiser()
    {
        base.Initialiser();

        Serveur = SERVEUR_PAR_DEFAUT;
        Port = PORT_PAR_DEFAUT;
        IsSSL = false;
        Login = string.Empty;
        IsResterConnected = false;
        PasswordCrypted = GalroVik.FW.Cryptage.MyDES.Crypter(string.Empty, Login);
    }
}
