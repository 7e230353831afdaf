/*
 * Edit-screen data for the default error email. Recipient, subject and body are copied from the
 * saved EmailInformation and edited as plain fields. Edits are not written back here:
 * CreerUndoRedoPourModification packages this object with the saved email, the view model to
 * update and the persistence layer into one undo/redo command, and creation reuses that path. A
 * validation rule checks the recipient at construction and after each recipient change.
 */
using System.Linq.Expressions;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Regle;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Persistance.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele.Regle;
using MyCore.FW.Interface;
using MyCore.FW.Helper;
using MyTranslation.FW;

namespace MyKernel.RUI.VueModele;

public sealed class EmailErreurParDefautDC : ProprieteVueModeleDCBase, IValidatable, IUndoRedoEnabled
{
    #region Fields
    /// <summary>
    /// Saved values: the source of the initial field copies and of the rule's multiple-recipient
    /// flag.
    /// </summary>
    private readonly EmailInformation _sauvegardeEmailErreurParDefaut;
    private readonly EmailInformationVM _emailErreurAMettreAJour;
    private readonly PersistanceMySystemClientProgramation _persistanceMySystem;

    #region Champs pour les informations d'email

    private static readonly string _EmailDestinataireUndoRedoChanged = ReflexionHelper<EmailErreurParDefautDC>.GetNomMembreAvecAjout(c => c.EmailDestinataireUndoRedo);
    private string _emailDestinataireUndoRedo;

    private readonly RegleEmailsMultiplesValides _regleEmailsMultiplesValides;

    private static readonly string _ObjetUndoRedoChanged = ReflexionHelper<EmailErreurParDefautDC>.GetNomMembreAvecAjout(c => c.ObjetUndoRedo);
    private string _objetUndoRedo;

    private static readonly string _CorpsUndoRedoChanged = ReflexionHelper<EmailErreurParDefautDC>.GetNomMembreAvecAjout(c => c.CorpsUndoRedo);
    private string _corpsUndoRedo;
    #endregion
    #endregion
    #region Constructeur

    public EmailErreurParDefautDC(EmailInformation emailErreurParDefaut, EmailInformationVM emailErreurAMettreAJour, UndoRedoManager undoRedoManager, PersistanceMySystemClientProgramation persistanceMySystem) : base(false, undoRedoManager, false)
    {
        _sauvegardeEmailErreurParDefaut = emailErreurParDefaut;
        _emailErreurAMettreAJour = emailErreurAMettreAJour;
        _persistanceMySystem = persistanceMySystem;

        _emailDestinataireUndoRedo = emailErreurParDefaut.Destinataire;
        _objetUndoRedo = emailErreurParDefaut.Objet;
        _corpsUndoRedo = emailErreurParDefaut.Corps;

        // Both lambdas are evaluated at each check, so the rule sees the current recipient text.
        // The multiple-recipient flag comes from the saved email, not from edits.
        _regleEmailsMultiplesValides = new RegleEmailsMultiplesValides(() => EmailDestinataireUndoRedo, () => emailErreurParDefaut.IsEmailDestinataireMultipleAutorise);
        // Run once at construction so the rule's state matches the initial recipient before any
        // edit.
        RegleEmailDestinataire.Verifier();

        Regles.Add(RegleEmailDestinataire);
    }
    #endregion
    #region Properties

    public RegleEmailsMultiplesValides RegleEmailDestinataire => _regleEmailsMultiplesValides;

    #region Section email information pour la section erreur

    public string EmailDestinataireUndoRedo
    {
        get => _emailDestinataireUndoRedo;
        set
        {
            // The value is stored first, then verified, then announced, so the rule is checked
            // against the new value before listeners are notified.
            _emailDestinataireUndoRedo = value;

            RegleEmailDestinataire?.Verifier();
            OnPropertyChanged(_EmailDestinataireUndoRedoChanged);
        }
    }

    public string ObjetUndoRedo
    {
        get => _objetUndoRedo;
        set
        {
            // No rule applies to the subject or body; their setters only notify.
            _objetUndoRedo = value;

            OnPropertyChanged(_ObjetUndoRedoChanged);
        }
    }

    public string CorpsUndoRedo
    {
        get => _corpsUndoRedo;
        set
        {
            _corpsUndoRedo = value;

            OnPropertyChanged(_CorpsUndoRedoChanged);
        }
    }

    /// <summary>
    /// Fixed for this screen, which always reports EmailMessenger.
    /// </summary>
    public EnumTypeVariables TypeVariables => EnumTypeVariables.EmailMessenger;
    #endregion
    #endregion
    #region Fonctions public

    public override UndoRedoBase CreerUndoRedoPourModification()
    {
        return new EmailDefaultErrorUndoRedo(this, _sauvegardeEmailErreurParDefaut, _emailErreurAMettreAJour, _persistanceMySystem);
    }

    /// <summary>
    /// The screen only modifies the default e-mail (it is built out of creation mode).
    /// </summary>
    public override UndoRedoBase CreerUndoRedoPourCreation() => CreerUndoRedoPourModification();
    #endregion
}
