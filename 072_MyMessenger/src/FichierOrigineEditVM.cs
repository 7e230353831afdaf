/*
 * Edit view model for an email attachment's source file. The constructor builds a
 * ConfigurationFichierOrigineVM from the diffused file, the email diffusion's unique folder name
 * and its list of diffused files. It then registers that configuration's rules as validation
 * errors, plus one as a warning. Applying raises IsUploadEnCours around the base apply when a
 * server upload is configured. Creation and modification each produce undo actions, with creation
 * wrapping the modification as a sub-action.
 */
using System.Linq;
using MyCore.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyMessenger.BI.Service;
using MyMessenger.RUI.VueModele;

internal sealed partial class FichierOrigineEditVM : ProprieteVueModeleDCBase
{
  /// <summary>
  /// The property name is computed once from the lambda, so change notifications avoid a literal
  /// string.
  /// </summary>
  private static readonly string _NomProprieteIsUploadEnCours = ReflexionHelper<FichierOrigineEditVM>.GetNomMembreAvecAjout(p => p.IsUploadEnCours);

  private readonly DiffusionEmailVM _DiffusionEmailVM;
  private readonly ConfigurationServeur _Configuration;
  private readonly string _NomSource;
  private readonly FichierDiffusedVM _FichierDiffusedVM;
  private readonly ConfigurationFichierOrigineVM _ConfigurationFichierOrigine;
  private bool _IsUploadEnCours;

  internal FichierDiffusedVM GetFichierDiffused() => _FichierDiffusedVM;

  internal FichierOrigineEditVM(FichierDiffusedVM fichierDiffusedVM, bool isFichierRapport, DiffusionEmailVM diffusionEmailVM,
    UndoRedoManager redoManager, SourceProjetClient source)
    : base(isFichierRapport, redoManager, false)
  {
    _FichierDiffusedVM = fichierDiffusedVM;
    _DiffusionEmailVM = diffusionEmailVM;
    _Configuration = source.Configuration;
    _NomSource = source.Nom;
    // The expedition service client is passed only when the diffusion's expedition service is
    // active. Otherwise the configuration receives null.
    ServiceExpeditionClient serviceExpeditionClient = null;
    if (_DiffusionEmailVM.GetDiffusionVM().IsServiceExpeditionActif())
    {
      serviceExpeditionClient = _DiffusionEmailVM.GetDiffusionVM().GetServeurMessenger().ServiceExpeditionClient;
    }
    _ConfigurationFichierOrigine = new ConfigurationFichierOrigineVM(EnumTypeDiffusion.Email, fichierDiffusedVM.ObjetBinded,
      diffusionEmailVM.ObjetBinded.GetNomDossierDiffusionUnique(), diffusionEmailVM.ListeFichierDiffused.Select(p => p.ObjetBinded),
      source.PersistanceProjet, _DiffusionEmailVM.GetDiffusionVM(), serviceExpeditionClient, () => { }, null);
    // These rules are checked as errors, while the graph-type rule added last is only a warning.
    Regles.Add(ConfigurationFichierOrigine.RegleFichierExiste);
    Regles.Add(ConfigurationFichierOrigine.RegleFichierDiffusedUniqueSurServeur);
    Regles.Add(ConfigurationFichierOrigine.RegleFichierEdionProduit);
    Regles.Add(ConfigurationFichierOrigine.RegleNomFichierValide);
    Regles.Add(ConfigurationFichierOrigine.RegleDelimiteurCSV);
    Regles.Add(ConfigurationFichierOrigine.RegleDelimiteurDecimales);
    Regles.Add(ConfigurationFichierOrigine.RegleDelimiteurMilliers);
    Regles.Add(ConfigurationFichierOrigine.RegleDelimiteurDates);
    Regles.Add(ConfigurationFichierOrigine.RegleFormatDate);
    Avertissements.Add(ConfigurationFichierOrigine.RegleFichierContientTypeGrapheIndiffusable);
  }

  public ConfigurationFichierOrigineVM ConfigurationFichierOrigine
  {
    get { return _ConfigurationFichierOrigine; }
  }

  public bool IsUploadEnCours
  {
    get { return _IsUploadEnCours; }
    set
    {
      // Raises a change notification on every set, even when the value is unchanged.
      _IsUploadEnCours = value; 
      OnPropertyChanged(_NomProprieteIsUploadEnCours);
    }
  }

  protected override void Appliquer()
  {
    // IsUploadServeur is read both before and after the base apply. If base.Appliquer throws, the
    // flag stays true.
    if (ConfigurationFichierOrigine.IsUploadServeur)
    {
      IsUploadEnCours = true;
    }
    base.Appliquer();
    if (ConfigurationFichierOrigine.IsUploadServeur)
    {
      IsUploadEnCours = false;
    }
  }

  /// <summary>
  /// Creation adds the file to the email's list, and the modification runs as a sub-action of the
  /// same undo step.
  /// </summary>
  public override UndoRedoBase CreerUndoRedoPourCreation()
  {
    AjouterFichierDiffusedUndoRedo undoAjout = new AjouterFichierDiffusedUndoRedo(GetFichierDiffused(), _DiffusionEmailVM.ListeFichierDiffused, _DiffusionEmailVM);
    undoAjout.AddSousAction(CreerUndoRedoPourModification());
    return undoAjout;
  }

  public override UndoRedoBase CreerUndoRedoPourModification()
  {
    return new ModifyAttachmentAction(this, _Configuration, _DiffusionEmailVM, _NomSource);
  }
}
