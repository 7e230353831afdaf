/*
 * Drive selection for an existing drive owner, where each change goes through the undo manager:
 * choosing a drive, authenticating and removing a token all become undoable actions. Tokens are
 * not stored here. They are read from and written to the selected drive, keyed by a user id. The
 * token found at construction is kept as OldToken.
 */
using System;
using System.Collections;
using GalroVik.FW.Classe;
using GalroVik.FW.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Persistance.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyMessenger.BI.BI.Classe;
using MyTranslation.FW;

internal sealed partial class SelectionDriveOwnerVM : SelectionDriveVM
{
  private readonly SourceProjetClient _Source;
  private readonly UndoRedoManager _UndoRedoManager;
  private TokenBase _OldToken;

  public SelectionDriveOwnerVM(IDriveOwner driveOwner, Projet projet, Func<string> getId, Action callbackSelection, Action callbackToken,
    SourceProjetClient source, UndoRedoManager undoRedoManager, ConfigurationServeur configuration)
    : base(driveOwner, projet, getId, callbackSelection, callbackToken,
      (PersistanceMySystemClientProgramation)source.PersistanceProjet.GetPersistance(), false, configuration)
  {
    _Source = source;
    _UndoRedoManager = undoRedoManager;
    _IsNewModel = false;
    // Token's setter writes the drive's current token back under GetIdUtilisateur() before
    // OldToken records it. Initialiser runs only after these fields are set.
    Token = SelectedDrive?.Valeur.GetToken(_GetId(), false);
    OldToken = Token;
    Initialiser();
  }

  public override bool HasToken
  {
    get
    {
      TokenBase token = Token;
      // A token counts only if it exists and is not empty. IsCanAuthentifierDrive returns the
      // exact opposite.
      return token != null && !token.IsVide();
    }
  }

  public override bool IsCanAuthentifierDrive
  {
    get
    {
      TokenBase token = Token;
      return token == null || token.IsVide();
    }
  }

  public override NommableValeurVM<Drive> SelectedDriveUndoRedo
  {
    get { return SelectedDrive; }
    set
    {
      ChangerPropriete<SelectionDriveVM, NommableValeurVM<Drive>> changement = new ChangerPropriete<SelectionDriveVM, NommableValeurVM<Drive>>(
        this, (vm, drive) => vm.SelectedDrive = drive, SelectedDrive, value, Traduction.rs_SelectionOneDrive, false);
      // Choosing a OneDrive drive that has no token for the current id also records an
      // authentication as a sub-action, so a single undo reverts both.
      if (value != null && value.Valeur.GetToken(_GetId(), false) == null && value.Valeur.TypeDeDrive == EnumTypeDrive.OneDrive)
      {
        changement.AddSousAction(CreerAuthentificationUndo(value));
      }
      _UndoRedoManager.AjouterEtDo(changement);
    }
  }

  public override TokenBase Token
  {
    get { return SelectedDrive?.Valeur.GetToken(_GetId(), false); }
    protected set { SelectedDrive?.Valeur.AddToken(GetIdUtilisateur(), value, false); }
  }

  public TokenBase OldToken
  {
    get { return _OldToken; }
    private set { _OldToken = value; }
  }

  protected override void AuthentificationExecute()
  {
    OneDriveTokenAction authentification = CreerAuthentificationUndo(SelectedDrive);
    _UndoRedoManager.AjouterEtDo(authentification);
  }

  protected override void SupprimerTokenExecute()
  {
    // SetToken is passed as the callback, so it runs after the removal, and after its undo,
    // whenever the save succeeds.
    SupprimerTokenOneDriveUndoRedo suppression = new SupprimerTokenOneDriveUndoRedo(SelectedDrive.Valeur, GetIdUtilisateur(), SetToken, _Projet, _Persistance);
    _UndoRedoManager.AjouterEtDo(suppression);
  }

  public override bool IsAnnulerSelection(IList selection)
  {
    // Confirmation is asked only when exactly one API is selected and it differs from the current
    // one. Answering No cancels the switch. The owner is cast to DiffusionLocal to show its
    // creator's login.
    if (selection.Count == 1)
    {
      NommableValeurVM<EnumTypeToken> api = selection[0] as NommableValeurVM<EnumTypeToken>;
      if (api != null && SelectedAPI != null && api != SelectedAPI
        && Prompt.ShowQuestion(string.Format(Traduction.rs_ConfirmationSwitchAPIMessenger, ((DiffusionLocal)_DriveOwner).Createur.Login, api.Nom), null) == EnumDialogResult.Non)
      {
        return true;
      }
    }
    return false;
  }
}
