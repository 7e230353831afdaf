/*
 * Records an undoable change to a project's SMTP server settings. The constructor snapshots two
 * states: the model's current sender, protocol, server, port and authentication values, and the
 * same values as entered in the SmtpServerEditor. InternalDo applies the editor snapshot to the
 * model, and InternalUnDo applies the model snapshot back. Each first sets the authentication
 * type, then fills the fields of whichever parameters object matches it. InternalIsUtile compares
 * the two snapshots field by field.
 */
using System;
using System.Linq;
using App.Views;
using MyAdministrator.RUI.Vue.Serveur;
using MyAdministrator.RUI.VueModele.Serveur;
using MyCore.FW.Helper;
using GalroVik.FW.Authentification;
using GalroVik.FW.Helper;
using GalroVik.FW.Interface;
using MyKernel.BI.Authentification;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.Helper;
using MyKernel.RUI.Menu;
using MyKernel.RUI.UndoRedo;
using MyTranslation.FW;

internal class ServeurSmtpUndoRedo : UndoRedoBase
{
    private readonly ServeurSMTP _serveurSMTP;

    #region System Variable SMTP

    private readonly string _protocole;
    private readonly string _serveur;
    private readonly int _port;
    private readonly string _email;
    private readonly string _nom;
    private readonly EnumTypeAuthentification _typeAuthentification;
    private readonly string _login;
    private readonly string _motDePasseCrypted;

    private readonly string _clientId;
    private readonly string _clientSecret;
    private readonly string _authorityUri;
    private readonly string _scope;


    #endregion

    #region Variable VueModele

    private readonly string _serveurVueModele;
    private readonly string _protocoleVueModele;
    private readonly int _portVueModele;
    private readonly string _emailExpediteurVueModele;
    private readonly string _nomExpediteurVueModele;
    private readonly EnumTypeAuthentification _typeAuthentificationVueModele;
    private readonly string _loginVueModele;
    private readonly string _motDePasseCryptedVueModele;

    private readonly string _clientIdVueModele;
    private readonly string _clientSecretVueModele;
    private readonly string _authorityUriVueModele;
    private readonly string _scopeVueModele;


    #endregion

    //Pour la modification on précise l'objet a recuperer plutot que des parametre qui ne sont pas obligatoirement null a la création
    internal ServeurSmtpUndoRedo(SmtpServerEditor vueModeleConfigurationEmail, Projet projet)
    {
        _serveurSMTP = projet.ServeurSMTP;

        // The protocol is kept as its label text and converted back to EnumProtocole with GetEnum
        // when applied.
        _protocole = _serveurSMTP.AuthentificationParametres.Protocole.GetLibelle();
        _serveur = _serveurSMTP.AuthentificationParametres.Serveur;
        _port = _serveurSMTP.AuthentificationParametres.Port;
        _email = _serveurSMTP.EmailExpediteur;
        _nom = _serveurSMTP.NomExpediteur;
        _typeAuthentification = _serveurSMTP.AuthentificationParametres.Type;
        // Only the fields of the current authentication kind are filled; the other credential
        // fields stay null. An unknown parameters type stops construction with
        // ArgumentOutOfRangeException.
        switch (_serveurSMTP.AuthentificationParametres)
        {
            case AucuneAuthentificationParametres _:
                break;
            case AuthentificationLoginMotDePasseParametresSMTP authentificationLoginMotDePasseParametres:
                _login = authentificationLoginMotDePasseParametres.Login;
                _motDePasseCrypted = authentificationLoginMotDePasseParametres.MotDePasseCrypted;
                break;
            case AuthentificationClientCredentialParametresSMTP clientCredentialParametres:
                _clientId = clientCredentialParametres.ClientId;
                _clientSecret = clientCredentialParametres.ClientSecret;
                _authorityUri = clientCredentialParametres.AutorityUri;
                // Scopes are joined with ';' into one string, so scopes "a" and "b" give "a;b".
                // That string is what SetScopesFromString receives on undo.
                _scope = string.Join(';', clientCredentialParametres.Scope);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        _protocoleVueModele = vueModeleConfigurationEmail.ConfigurationUrlVM.SelectedProtocol.Valeur.GetLibelle();
        _serveurVueModele = vueModeleConfigurationEmail.ConfigurationUrlVM.Serveur;
        _portVueModele = vueModeleConfigurationEmail.ConfigurationUrlVM.Port;
        _emailExpediteurVueModele = vueModeleConfigurationEmail.EmailExpediteur;
        _nomExpediteurVueModele = vueModeleConfigurationEmail.NomExpediteur;
        _typeAuthentificationVueModele = vueModeleConfigurationEmail.SelectedTypeAuthentification.Item;
        // An unrecognised editor authentication view model returns early. Only the editor's
        // credential fields are left unset, because sender, protocol, server and port were
        // captured above.
        switch (vueModeleConfigurationEmail.AuthentificationVM)
        {
            case NoAuthenticationVM _:
                break;
            case LoginPasswordAdapter login:
                _loginVueModele = login.Login;
                _motDePasseCryptedVueModele = login.MotDePasseCrypted;
                break;
            case ClientCredentialsVM clientCrendentialVM:
                _clientIdVueModele = clientCrendentialVM.ClientId;
                _clientSecretVueModele = clientCrendentialVM.ClientSecret;
                _authorityUriVueModele = clientCrendentialVM.UriAutorite;
                _scopeVueModele = clientCrendentialVM.Scope;
                break;
            default:
                return;
        }
    }



    #region UndoRedoBase

    #region implements


    protected override void InternalDo()
    {
        _serveurSMTP.EmailExpediteur = _emailExpediteurVueModele;
        _serveurSMTP.NomExpediteur = _nomExpediteurVueModele;
        // The type is set before protocol, server and port, so those values are written onto the
        // parameters object that is current after the type change. The switch below picks its case
        // from that same object.
        _serveurSMTP.SetTypeAuthentificationParametres(_typeAuthentificationVueModele);
        _serveurSMTP.AuthentificationParametres.Protocole = _protocoleVueModele.GetEnum<EnumProtocole>();
        // An empty server name is replaced by the translated not-filled placeholder rather than
        // stored empty.
        _serveurSMTP.AuthentificationParametres.Serveur = _serveurVueModele.IsStringNullOrEmpty() ? Traduction.rs_CleServeurNonRenseigner : _serveurVueModele;
        _serveurSMTP.AuthentificationParametres.Port = _portVueModele;
        // There is no default branch, so parameters of any other type keep their credential fields
        // untouched.
        switch (_serveurSMTP.AuthentificationParametres)
        {
            case AucuneAuthentificationParametres _:
                break;
            case AuthentificationLoginMotDePasseParametresSMTP authentificationLoginMotDePasseParametres:
                authentificationLoginMotDePasseParametres.Login = _loginVueModele;
                authentificationLoginMotDePasseParametres.MotDePasseCrypted = _motDePasseCryptedVueModele;
                break;
            case AuthentificationClientCredentialParametresSMTP clientCredentialParametres:
                clientCredentialParametres.ClientId = _clientIdVueModele;
                clientCredentialParametres.ClientSecret = _clientSecretVueModele;
                clientCredentialParametres.AutorityUri = _authorityUriVueModele;
                clientCredentialParametres.SetScopesFromString(_scopeVueModele);
                break;

        }
    }

    protected override void InternalUnDo()
    {
        _serveurSMTP.EmailExpediteur = _email;
        _serveurSMTP.NomExpediteur = _nom;
        // Undo repeats the same order: restore the type first, then write the captured values onto
        // the resulting parameters object.
        _serveurSMTP.SetTypeAuthentificationParametres(_typeAuthentification);
        _serveurSMTP.AuthentificationParametres.Protocole = _protocole.GetEnum<EnumProtocole>();
        _serveurSMTP.AuthentificationParametres.Serveur = _serveur.IsStringNullOrEmpty() ? Traduction.rs_CleServeurNonRenseigner : _serveur;
        _serveurSMTP.AuthentificationParametres.Port = _port;
        switch (_serveurSMTP.AuthentificationParametres)
        {
            case AucuneAuthentificationParametres _:
                break;
            case AuthentificationLoginMotDePasseParametresSMTP authentificationLoginMotDePasseParametres:
                authentificationLoginMotDePasseParametres.Login = _login;
                authentificationLoginMotDePasseParametres.MotDePasseCrypted = _motDePasseCrypted;
                break;
            case AuthentificationClientCredentialParametresSMTP clientCredentialParametres:
                clientCredentialParametres.ClientId = _clientId;
                clientCredentialParametres.ClientSecret = _clientSecret;
                clientCredentialParametres.AutorityUri = _authorityUri;
                clientCredentialParametres.SetScopesFromString(_scope);
                break;

        }
    }


    protected override bool InternalIsUtile()
    {
        // Returns true when any captured value differs. For example, a model scope list "a","b" is
        // joined to "a;b", so an editor scope of "a;b" counts as unchanged while "a; b" counts as
        // a change. Switching from login to no authentication also returns true, through the type
        // and login fields.
        return _serveur != _serveurVueModele
                || _protocole != _protocoleVueModele
                || _port != _portVueModele
                || _email != _emailExpediteurVueModele
                || _nom != _nomExpediteurVueModele
                || _typeAuthentification != _typeAuthentificationVueModele
                || _login != _loginVueModele
                || _motDePasseCrypted != _motDePasseCryptedVueModele
                || _clientId != _clientIdVueModele
                || _clientSecret != _clientSecretVueModele
                || _authorityUri != _authorityUriVueModele
                || _scope != _scopeVueModele;
    }

    public override string GetLibelle()
    {
        return Traduction.rs_ModificationServeurSMTP;
    }
    #endregion

    #endregion
}
