/*
 * Edits the domain, login and encrypted password of the project's connection identity. The
 * constructor copies the three values out of IdentifiantConnexion into local fields. Setters
 * change only those fields and raise change notifications. For the undo system, a modification is
 * wrapped in an IdentifiantConnexionAction built from this view-model, the original identity and
 * the project view-model. Creation is not supported.
 */
using System.Windows;
using MyKernel.RUI.VueModele;
using System;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using MyAdministrator.BI.Adapter;
using MyAdministrator.RUI.Resources.Fenetres.Utilisateurs;
using MyAdministrator.RUI.VueModele;
using MyAdministrator.RUI.VueModele.Exceptions;
using MyCore.BI.Extension;
using MyCore.FW;
using MyCore.FW.Helper;
using GalroVik.BI.Extension;
using GalroVik.FW.Cryptage;
using GalroVik.RUI.Resources.FenetreParcourir;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.Interface.Service;
using MyKernel.BI.Extension;
using MyKernel.BI.Helper;
using MyKernel.BI.Securite.Classe;
using MyKernel.BI.Securite.Enum;
using MyKernel.RUI.Extension;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele.Exceptions;
using MyKernel.RUI.VueModele.Extension;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.Interface.IApplication;
using IxbeRix.RUI.Resource.TabItem;
using MyMessenger.BI.BI.Classe;
using MyMessenger.BI.Serveur;
using MyTranslation.FW;

#region LocalNetworkVM

internal sealed class LocalNetworkVM : ProprieteVueModeleDCBase
{
    #region Constructeur

    internal LocalNetworkVM(ProjetAdministratorDC projetAdministratorDC, UndoRedoManager undoRedoManager)
        : base(false, undoRedoManager, true)
    {
        _projetAdministratorDC = projetAdministratorDC;
        _identifiantConnexion = projetAdministratorDC.ObjetBinded.IdentifiantConnexion;

        // These are working copies; the setters below never write back to _identifiantConnexion.
        _domaine = _identifiantConnexion.Domaine;
        _login = _identifiantConnexion.Login;
        _passwordCrypted = _identifiantConnexion.PasswordCrypted;
    }

    #endregion

    #region Properties

    private readonly ProjetAdministratorDC _projetAdministratorDC;
    private readonly IdentifiantConnexion _identifiantConnexion;

    private string _domaine;

    private static readonly string DomaineMemberName = ReflexionHelper<LocalNetworkVM>
        .GetNomMembreAvecAjout(m => m.Domaine);

    public string Domaine
    {
        get => _domaine;

        set
        {
            _domaine = value;
            OnPropertyChanged(DomaineMemberName);
        }
    }

    private string _login;

    private static readonly string LoginMemberName = ReflexionHelper<LocalNetworkVM>
        .GetNomMembreAvecAjout(m => m.Login);

    public string Login
    {
        get => _login;

        set
        {
            // The stored password is tied to the login: DeCrypter runs with the old login and
            // Crypter with the new one, so this line must run before _login is reassigned. For
            // example, renaming from A to B decrypts with A and encrypts with B. It also raises
            // the PasswordCrypted notification.
            PasswordCrypted = MyDES.Crypter(MyDES.DeCrypter(PasswordCrypted, _login), value);
            _login = value;
            OnPropertyChanged(LoginMemberName);
        }
    }

    private string _passwordCrypted;

    private static readonly string PasswordCryptedMemberName = ReflexionHelper<LocalNetworkVM>
        .GetNomMembreAvecAjout(m => m.PasswordCrypted);

    public string PasswordCrypted
    {
        get => _passwordCrypted;

        set
        {
            _passwordCrypted = value;
            OnPropertyChanged(PasswordCryptedMemberName);
        }
    }

    #endregion

    #region Methods

    public override UndoRedoBase CreerUndoRedoPourCreation()
    {
        // Throws NotSupportedException, because this view-model only edits an existing identity.
        throw new NotSupportedException();
    }

    public override UndoRedoBase CreerUndoRedoPourModification()
    {
        return new IdentifiantConnexionAction(this, _identifiantConnexion, _projetAdministratorDC);
    }

    #endregion
}

#endregion
