/*
 * Holds the server address for authentication parameters in two forms: a Uri with its host, port
 * and protocol parts, and a string used for persistence. Changing Serveur, Port or Protocole
 * rebuilds the Uri from all three parts through SetServeurURI, and the ServeurURI setter keeps the
 * string in step. Charger reads the string under "ServerURI", parses it, and copies host, port and
 * scheme into the backing fields without going through the setters. Enregistrer refreshes the
 * string from ServeurURI before writing it back.
 */
using System;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Authentification;
using GalroVik.FW.Helper;
using GalroVik.FW.Interface;
using MyKernel.BI.Attribut;
using MyKernel.BI.Authentification.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Service.Authentification;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTranslation.FW;

namespace MyKernel.BI.Authentification;
[ClasseAutomatized(Cle = "AuthenticationParameters", HasPostCharger = true, HasPreEnregistrer = true)]
public abstract partial class AuthentificationParametresBase : IAuthentificationParametres, IUri, IEnregistrable, ICopyable
{
    /// <summary>
    /// This is the persisted form of the address. The ServeurURI setter rewrites it, and
    /// Enregistrer refreshes it before saving.
    /// </summary>
    [ProprieteAutomatized(Cle = "ServerURI", ValeurParDefaut = "")]
    private string _serveurUriString;
    /// <summary>
    /// The parsed Uri; every path that assigns it goes through the ServeurURI setter.
    /// </summary>
    private Uri _serveurUri;
    private string _serveur;
    private int _port;
    private EnumProtocole _protocole;

    public Uri ServeurURI
    {
        get
        {
            // When Serveur is set, each read rebuilds the Uri from the current protocol, host and
            // port. If that build throws, SetServeurURI catches it and the previous Uri is
            // returned. When Serveur is null, the last stored Uri is returned as is, for example
            // the one parsed by Charger.
            if (Serveur != null)
            {
                SetServeurURI(EnumProtocoleHelper.GetLibelle(Protocole), Serveur, Port);
            }
            return _serveurUri;
        }
        set
        {
            _serveurUri = value;
            _serveurUriString = _serveurUri.ToString();
        }
    }

    /// <summary>
    /// Throws unless a subclass overrides it.
    /// </summary>
    public virtual EnumTypeAuthentification Type => throw new NotSupportedException();

    protected AuthentificationParametresBase()
    {
        Initialiser();
        // _serveur stays null here, so ServeurURI keeps returning this default Uri until Serveur
        // is assigned or data is loaded.
        ServeurURI = new UriBuilder().Uri;
    }

    /// <summary>
    /// Copies only the Uri (and, through the setter, its string). Initialiser is not called, and
    /// Serveur, Port and Protocole keep their field defaults.
    /// </summary>
    protected AuthentificationParametresBase(IAuthentificationParametres authentificationParametresBase)
    {
        ServeurURI = authentificationParametresBase.ServeurURI;
    }

    /// <summary>
    /// UriBuilder may reject the values, for example a port outside -1..65535 or an invalid scheme.
    /// The exception becomes a failed result, and the Uri is left unchanged.
    /// </summary>
    public IRetourAvecErreur SetServeurURI(string shema, string host, int port)
    {
        try
        {
            ServeurURI = new UriBuilder
            {
                Host = host,
                Port = port,
                Scheme = shema
            }.Uri;
            return RetourAvecErreur.OperationReussie;
        }
        catch (Exception ex)
        {
            return new RetourAvecErreur(ex, false);
        }
    }

    /// <summary>
    /// Parses a full URI string. An empty or whitespace string returns an error without touching
    /// the current Uri.
    /// </summary>
    private IRetourAvecErreur SetServeurURI(string shema)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(shema))
            {
                return new RetourAvecErreur(false, Traduction.rs_UriCantBeEmpty);
            }
            ServeurURI = new Uri(shema);
            return RetourAvecErreur.OperationReussie;
        }
        catch (Exception ex)
        {
            return new RetourAvecErreur(ex, false);
        }
    }

    public string Serveur
    {
        get
        {
            return _serveur;
        }
        set
        {
            _serveur = value;
            // The field is stored first so the rebuild uses the new host with the current protocol
            // and port; Port and Protocole follow the same pattern.
            SetServeurURI(EnumProtocoleHelper.GetLibelle(Protocole), value, Port);
        }
    }

    public int Port
    {
        get
        {
            return _port;
        }
        set
        {
            _port = value;
            SetServeurURI(EnumProtocoleHelper.GetLibelle(Protocole), Serveur, value);
        }
    }

    public EnumProtocole Protocole
    {
        get
        {
            return _protocole;
        }
        set
        {
            _protocole = value;
            SetServeurURI(EnumProtocoleHelper.GetLibelle(value), Serveur, Port);
        }
    }

    /// <summary>
    /// Charger calls this after filling _serveurUriString. If parsing fails, the error is not kept,
    /// and host, port and scheme are read from whatever Uri was stored before. The parts are
    /// written to the fields directly, so the setters do not rebuild the Uri during loading. The
    /// list returned is always empty.
    /// </summary>
    private RetourAvecListErreur InitialiserAvecServeurOrGrayServeur(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
        RetourAvecListErreur ret = new RetourAvecListErreur();
        SetServeurURI(_serveurUriString);
        _serveur = _serveurUri.Host;
        _port = _serveurUri.Port;
        _protocole = EnumProtocoleHelper.GetEnum(_serveurUri.Scheme);
        return ret;
    }

    private void EnregistrerServeur(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {
        // Going through the getter means a Uri rebuilt from the current parts is what gets saved.
        _serveurUriString = ServeurURI.ToString();
    }

    public virtual RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
        // The string is reset first, so a group without "ServerURI" loads as an empty address and
        // gives a parse error that is not reported.
        Initialiser();
        RetourAvecListErreur ret = new RetourAvecListErreur();
        // The key is removed from the group as it is read, with an empty string as default.
        _serveurUriString = groupe.GetProprieteAndRemove("ServerURI", null, string.Empty);
        RetourAvecListErreur retourAvecListErreur = InitialiserAvecServeurOrGrayServeur(groupe, args, isChargerDepuisGray);
        if (!retourAvecListErreur.IsOperationReussie)
        {
            ret.AddRange(retourAvecListErreur);
        }
        return ret;
    }

    public virtual void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {
        EnregistrerServeur(groupe, args);
        // The empty-string default matches the default Charger uses when reading.
        groupe.AjouterValeur(_serveurUriString, "ServerURI", string.Empty);
    }

    public virtual void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
        // Only another AuthentificationParametresBase can be copied; any other type throws
        // InterneException.
        if (!(elementACopier is AuthentificationParametresBase authentificationParametresBase))
        {
            throw new MyCore.FW.Classe.InterneException("type different, à copier: " + elementACopier.GetType() + " à " + GetType());
        }
        _serveurUriString = authentificationParametresBase._serveurUriString;
        // The Uri object is shared rather than rebuilt, which works because System.Uri is
        // immutable.
        _serveurUri = authentificationParametresBase._serveurUri;
        _serveur = authentificationParametresBase._serveur;
        _port = authentificationParametresBase._port;
        _protocole = authentificationParametresBase._protocole;
    }

    protected virtual void Initialiser()
    {
        // Only the persisted string is reset; the Uri and its parts keep their values until
        // Charger re-derives them.
        _serveurUriString = string.Empty;
    }

    public virtual string Cle => "AuthentificationParametres";

    public abstract ICopyable CreerInstance();
}
