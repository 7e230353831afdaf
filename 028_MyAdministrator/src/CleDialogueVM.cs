/*
 * Backs a key dialog that shows a registration key, accepts an activation key and reports errors.
 * The constructor fixes the title, the mode, the visibility flags and an optional validation
 * callback. The activation key and the three error properties stay editable, and each of their
 * setters raises a change notification. Four commands are created lazily and route to the
 * OnCopier, OnActiver, OnFermer and OnAnnuler handlers of the partial class.
 */
using System;
using System.Windows.Input;
using MyCore.FW.Helper;
using GalroVik.RUI.VueModele;
using MyKernel.BI.Securite.Classe;
using MyKernel.RUI.Interface;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;

internal sealed partial class CleDialogueVM : VueModeleBaseDC
{
    #region Constructeur

    public CleDialogueVM(string titre, bool isActivation, string cleEnregistrement, bool isShowCleEnregistrement, bool isShowCleActivation, bool isAfficherAide, Func<CleDialogueVM, bool, bool> onValiderCle)
    {
        Titre = titre;
        IsActivation = isActivation;
        CleEnregistrement = cleEnregistrement;
        IsShowCleEnregistrement = isShowCleEnregistrement;
        IsShowCleActivation = isShowCleActivation;
        IsAfficherAide = isAfficherAide;
        _onValiderCle = onValiderCle;
        // The activate button is shown only when a validation callback was supplied, and the copy
        // button only when the registration key is non-empty. Both flags are fixed at
        // construction.
        _isAfficherActiver = _onValiderCle != null;
        _isAfficherCopier = !string.IsNullOrEmpty(CleEnregistrement);
    }
    #endregion
    #region Membres
    private readonly Func<CleDialogueVM, bool, bool> _onValiderCle;
    private readonly bool _isAfficherActiver;
    private readonly bool _isAfficherCopier;
    private string _cleActivation;
    private bool _hasErreur;
    private string _messageErreur;
    private string _detailErreur;

    /// <summary>
    /// Property names are resolved once per type from lambda expressions and reused by the setters
    /// below.
    /// </summary>
    private static readonly string CleActivationPropertyName = ReflexionHelper<CleDialogueVM>.GetNomMembreAvecAjout(vm => vm.CleActivation);
    private static readonly string HasErreurPropertyName = ReflexionHelper<CleDialogueVM>.GetNomMembreAvecAjout(vm => vm.HasErreur);
    private static readonly string MessageErreurPropertyName = ReflexionHelper<CleDialogueVM>.GetNomMembreAvecAjout(vm => vm.MessageErreur);
    private static readonly string DetailErreurPropertyName = ReflexionHelper<CleDialogueVM>.GetNomMembreAvecAjout(vm => vm.DetailErreur);

    #endregion
    #region Accesseurs

    public string Titre { get; }

    public bool IsActivation { get; }

    public bool IsShowCleEnregistrement { get; }

    public bool IsShowCleActivation { get; }

    public bool IsAfficherAide { get; }

    public bool IsAfficherCopier => _isAfficherCopier;

    public bool IsAfficherActiver => _isAfficherActiver;

    public string CleEnregistrement { get; }



    /// <summary>
    /// When IsActivation is false, the copy button is labelled for copying the deactivation key;
    /// otherwise it is labelled for the registration key.
    /// </summary>
    public string LibelleBoutonCopier
    {
        get
        {
            if (!IsActivation)
            {
                return MyTranslation.FW.Traduction.rs_CopierCleDesactivation;
            }
            return MyTranslation.FW.Traduction.rs_CopierCleEnregistrement;
        }
    }

    /// <summary>
    /// The help text embeds the current copy-button label into the translated format string, so it
    /// follows the same mode.
    /// </summary>
    public string TexteAide { get { return string.Format(MyTranslation.FW.Traduction.rs_CommentObtenirMaCleActivationReponseLibelleBouton, LibelleBoutonCopier); } }

    public string CleActivation
    {
        get => _cleActivation;
        // The setter notifies on every assignment, even when the value is unchanged. HasErreur,
        // MessageErreur and DetailErreur behave the same way.
        set
        {
            _cleActivation = value;
            OnPropertyChanged(CleActivationPropertyName);
        }
    }

    
    public bool HasErreur
    {
        get => _hasErreur;
        set
        {
            _hasErreur = value;
            OnPropertyChanged(HasErreurPropertyName);
        }
    }

    public string MessageErreur
    {
        get => _messageErreur;
        set
        {
            _messageErreur = value;
            OnPropertyChanged(MessageErreurPropertyName);
        }
    }

    public string DetailErreur
    {
        get => _detailErreur;
        set
        {
            _detailErreur = value;
            OnPropertyChanged(DetailErreurPropertyName);
        }
    }
    #endregion
    #region Commandes

    private ICommand _copierCommand;

    /// <summary>
    /// Command Copier
    /// </summary>
    public ICommand CopierCommand
    {
        get
        {
            // The command is created on first read and cached, so bindings always receive the same
            // instance.
            return _copierCommand ?? (_copierCommand = new DelegateCommand(OnCopier));
        }
    }

    private ICommand _activerCommand;

    /// <summary>
    /// Command Activer
    /// </summary>
    public ICommand ActiverCommand
    {
        get
        {
            return _activerCommand ?? (_activerCommand = new DelegateCommand(OnActiver));
        }
    }


    private ICommand _fermerCommand;

    /// <summary>
    /// Command Fermer
    /// </summary>
    public ICommand FermerCommand
    {
        get
        {
            return _fermerCommand ?? (_fermerCommand = new DelegateCommand(OnFermer));
        }
    }

    private ICommand _annulerCommand;
    /// <summary>
    /// Command Annuler
    /// </summary>
    public ICommand AnnulerCommand
    {
        get
        {
            return _annulerCommand ?? (_annulerCommand = new DelegateCommand(OnAnnuler));
        }
    }


    #endregion
}
