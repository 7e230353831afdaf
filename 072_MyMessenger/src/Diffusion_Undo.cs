/*
 * Holds undoable actions for the diffusion editor. Each derives from UndoRedoBase and supplies
 * InternalDo, InternalUnDo, a usefulness check and a label. The actions add a diffusion or folder
 * to the project tree, remove a OneDrive access token, remove a recipient from a construction and
 * save a streaming value on the server. They keep view-model lists and their bound business
 * objects in step and write to persistence when it is available. Positions and prior state are
 * captured at construction so that undo can restore them.
 */
using System;
using System.Linq;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.RUI.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Service.Streaming;
using MyKernel.RUI.UndoRedo;
using MyMessenger.BI.BI.Classe;
using MyMessenger.BI.Persistance.Classe;
using MyMessenger.BI.Persistance.Interface;
using MyMessenger.RUI.VueModele;
using MyMessenger.RUI.VueModele.Interface;
using MyMessenger.RUI.VueModele.MyDiffusionVM;
using MyTranslation.FW;

#region Undo
#region GestionnaireDestinataire
/// <summary>
/// Adds a diffusion or folder view model, either at the project root or under its parent, and can
/// also persist it on the server.
/// </summary>
internal sealed class AjouterDiffusionUndoRedo : UndoRedoBase
{
  private readonly IDiffusionBaseVM<DiffusionBase> _DiffusionOuDossier;
  private readonly ProjetMessengerDC _Projet;
  private readonly bool _IsAjouterSurServeur;
  private readonly bool _IsDuplication;
  private readonly PersistanceMySystemClientLectureMessenger _Persistance;

  public AjouterDiffusionUndoRedo(IDiffusionBaseVM<DiffusionBase> diffusionOuDossier, ProjetMessengerDC projet, bool isAjouterSurServeur, bool isDuplication = false)
  {
    _DiffusionOuDossier = diffusionOuDossier;
    _Projet = projet;
    _IsAjouterSurServeur = isAjouterSurServeur;
    _IsDuplication = isDuplication;
    // Persistence is read once, at construction. When it is null, both add and remove touch only
    // the in-memory lists.
    _Persistance = _Projet.GetPersistanceMessengerLecture();
  }

  protected override void InternalDo()
  {
    // A null Parent means a top-level item, so it goes into the project's root collection.
    // OnCollectionChanged is raised by hand after each Add.
    if (_DiffusionOuDossier.Parent == null)
    {
      _Projet.Diffusions.Add(_DiffusionOuDossier);
      _Projet.Diffusions.OnCollectionChanged();

    }
    else
    {
      _DiffusionOuDossier.Parent.Liste.Add(_DiffusionOuDossier);
      _DiffusionOuDossier.Parent.Liste.OnCollectionChanged();

    }
    // Server writes happen only when persistence exists and the caller asked for them. The object
    // is added first, then saved with the method that matches its kind.
    if (_Persistance != null && _IsAjouterSurServeur)
    {
      _Persistance.AjouterDiffusion(_DiffusionOuDossier.ObjetBinded);

      DiffusionLocal diffusion = _DiffusionOuDossier.ObjetBinded as DiffusionLocal;
      if (diffusion != null)
      {
        _Persistance.EnregistrerDiffusion(diffusion);
      }
      else
      {
        // Any bound object that is not a DiffusionLocal is handled as a DiffusionGroupe.
        DiffusionGroupe dossier = _DiffusionOuDossier.ObjetBinded as DiffusionGroupe;

        _Persistance.EnregistrerDossierDiffusion(dossier);
      }
    }
  }


  protected override void InternalPostDo()
  {
    base.InternalPostDo();
    if (_Persistance != null && _IsAjouterSurServeur)
    {
      // The new item is selected only after a server add.
      _DiffusionOuDossier.IsSelected = true;
    }
  }

  protected override void InternalUnDo()
  {
    if (_DiffusionOuDossier.Parent == null)
    {
      _Projet.Diffusions.Remove(_DiffusionOuDossier);
    }
    else
    {
      _DiffusionOuDossier.Parent.Liste.Remove(_DiffusionOuDossier);
    }
    _DiffusionOuDossier.IsSelected = false;

    // Undo deletes through persistence whenever persistence exists, whatever _IsAjouterSurServeur
    // was. An object that is not a group must be a DiffusionLocal for the cast below.
    DiffusionGroupe dossier = _DiffusionOuDossier.ObjetBinded as DiffusionGroupe;
    if (dossier != null)
    {
      _Persistance?.SupprimerDiffusionGroupe(dossier, true);
    }
    else
    {
      DiffusionLocal diffusion = (DiffusionLocal)_DiffusionOuDossier.ObjetBinded;


      _Persistance?.SupprimerDiffusion(diffusion, true);
    }
  }

  protected override bool InternalIsUtile()
  {
    return true;
  }

  public override string GetLibelle()
  {
    bool isdiffusion = _DiffusionOuDossier is DiffusionVM;
    // Duplication takes precedence over the item's kind when choosing the label.
    if (_IsDuplication)
    {
      return Traduction.rs_DuplicationDiffusion;
    }
    else if (isdiffusion)
    {
      return Traduction.rs_AjouterDiffusion;
    }

    return Traduction.rs_AjouterDossier;
  }
}
#endregion

#region OneDrive
/// <summary>
/// Removes a OneDrive token and saves the project's OneDrive properties. Undo puts back the token
/// captured at construction.
/// </summary>
internal sealed class SupprimerTokenOneDriveUndoRedo : UndoRedoBase
{
  private readonly Drive _Drive;
  private readonly TokenBase _Token;
  private readonly string _Id;
  private readonly Action _Callback;
  private readonly Projet _Projet;
  private readonly PersistanceMySystemClientProgramation _Persistance;

  public SupprimerTokenOneDriveUndoRedo(Drive drive, string id, Action callback, Projet projet, PersistanceMySystemClientProgramation persistance)
  {
    _Drive = drive;
    _Callback = callback;
    _Projet = projet;
    _Persistance = persistance;
    _Id = id;
    // The token is captured before Do runs so that undo can restore it with AddToken under the
    // same id.
    _Token = drive.GetToken(_Id, false);
  }

  protected override void InternalDo()
  {
    // Cleans the value of the first user-token entry whose key differs from the project creator's
    // login. First throws if no such entry exists.
    _Drive.TokensUtilisateurs.First(p => p.Key != _Projet.Createur.Login).Value?.Clean();
    RetourAvecErreur ret = _Persistance.EnregistrerProprietesOneDrives(_Projet);

    // A failed save is shown to the user and marks the action aborted, and the callback is
    // skipped. Undo follows the same rule.
    if (!ret.IsOperationReussie)
    {
      Prompt.ShowRetourAvecErreur(ret, string.Empty);
      IsAborted = true;
      return;
    }
    _Callback?.Invoke();
  }

  protected override void InternalUnDo()
  {
    _Drive.AddToken(_Id, _Token, false);

    RetourAvecErreur ret = _Persistance.EnregistrerProprietesOneDrives(_Projet);
    if (!ret.IsOperationReussie)
    {
      Prompt.ShowRetourAvecErreur(ret, string.Empty);
      IsAborted = true;
      return;
    }
    _Callback?.Invoke();
  }

  protected override bool InternalIsUtile()
  {
    return true;
  }

  public override string GetLibelle()
  {
    return Traduction.rs_SuppressionAccesOneDrive;
  }
}
#endregion

#region Construction
#region Destinataires
/// <summary>
/// Removes a recipient from a construction group, in both the view-model list and the bound
/// object's list, then refreshes the group's rules.
/// </summary>
internal sealed class SupprimerDestinataireUndoRedo : UndoRedoBase
{
  private readonly ConstructionDiffusionVM _OwnerGroup;
  private readonly IDestinataireDiffusion _IDestinataireVM;
  private readonly int _Index;
  private readonly int _IndexObjetBinded;

  public SupprimerDestinataireUndoRedo(ConstructionDiffusionVM group, IDestinataireDiffusion destinataire)
  {
    _OwnerGroup = group;
    _IDestinataireVM = destinataire;
    // Both indexes are taken before removal. Undo reinserts at them so each list gets back its
    // earlier order.
    _Index = _OwnerGroup.Destinataires.IndexOf(_IDestinataireVM);
    _IndexObjetBinded = _OwnerGroup.ObjetBinded.Destinataires.IndexOf(_IDestinataireVM.UtilisateurBaseHeritage);
    
  }

  protected override void InternalDo()
  {
    _OwnerGroup.Destinataires.Remove(_IDestinataireVM);
    _OwnerGroup.ObjetBinded.RetirerDestinataire(_IDestinataireVM.UtilisateurBaseHeritage);

    _OwnerGroup.RafraichirRegles();

  }

  protected override void InternalUnDo()
  {
    _OwnerGroup.Destinataires.Insert(_Index, _IDestinataireVM);
    _OwnerGroup.ObjetBinded.InsererDestinataire(_IndexObjetBinded, _IDestinataireVM.UtilisateurBaseHeritage);

    _OwnerGroup.RafraichirRegles();
  }

  protected override bool InternalIsUtile()
  {
    return true;
  }

  public override string GetLibelle()
  {
    return string.Format(Traduction.rs_SuppressionDestinataireX, _IDestinataireVM.Nom);
  }
}
#endregion

#region Streaming
/// <summary>
/// Sends a streaming value to the server through a client that is disposed after the call. Undo is
/// empty, so _ValeurPrecedente is stored but never written back.
/// </summary>
internal sealed class StreamingUndoRedo : UndoRedoBase
{
  private readonly ConfigurationServeur _Configuration;
  private readonly string _NomSource;
  private readonly string _Valeur;
  private readonly string _ValeurPrecedente;

  public StreamingUndoRedo(ConfigurationServeur configuration, string nomSource,
    string valeurPrecedente, string valeur)
  {
    _Configuration = configuration;
    _NomSource = nomSource;
    _Valeur = valeur;
    _ValeurPrecedente = valeurPrecedente;
  }

  protected override void InternalDo()
  {
    using (StreamingClient streamingServiceClient = new StreamingClient(_Configuration, _NomSource))
    {
      // CallAndWait blocks until the asynchronous save has completed.
      ThreadingHelper.CallAndWait(() => streamingServiceClient.EnregistrerStreamingAsync(_Valeur, true));
    }
  }

  protected override void InternalUnDo()
  {
  }

  protected override bool InternalIsUtile()
  {
    return true;
  }

  public override string GetLibelle()
  {
    return Traduction.rs_StreamingConstruction;
  }
}
#endregion
#endregion
#endregion
