using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using GalroVik.FW.Classe;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele;
using MyMessenger.BI.BI.Classe;
using MyMessenger.BI.Persistance.Classe;
using MyMessenger.BI.Persistance.Interface;
using MyMessenger.RUI.VueModele.Interface;
using MyMessenger.RUI.VueModele.MyDiffusionVM;
using MyTranslation.FW;

namespace MyMessenger.RUI.VueModele;

/// <summary>
/// What the diffusion editor, the Center wizard and the sending window ask of the project.
/// </summary>
public sealed partial class ProjetMessengerDC
{
    private List<IDiffusionBaseVM> _diffusionsAplaties = [];
    private ICommand? _supprimerDiffusionCommand;

    /// <summary>
    /// Set when a diffusion was renamed from the wizard, so that the saving applies the
    /// project's persistence properties.
    /// </summary>
    public bool DoApplyProprietesPersistance { get; set; }

    public PersistanceMySystemClientLectureMessenger GetPersistanceMessengerLecture() => GetPersistance();

    /// <summary>
    /// Reads a diffusion's content (files, recipients, conditions) from the server, once.
    /// </summary>
    public void ChargerListeInstructionDiffusion(DiffusionLocal diffusion)
    {
        var retour = GetPersistance().ChargerDiffusion(diffusion, ObjetBinded.Projet, _source.PersistanceProjet);
        if (!retour.IsOperationReussie)
            Prompt.ShowRetourAvecErreur(retour);
    }

    /// <summary>
    /// A diffusion chosen for sending is read in full first.
    /// </summary>
    public void SetObservableCollection(DiffusionLocal diffusion) => ChargerListeInstructionDiffusion(diffusion);

    /// <summary>
    /// The sending window hands over every diffusion and group of the tree that it shows.
    /// </summary>
    public void SetObservableCollection(List<IDiffusionBaseVM> diffusions) => _diffusionsAplaties = diffusions;

    /// <summary>
    /// Undoes every change made since the project was opened; the history is then emptied when
    /// asked.
    /// </summary>
    public void UndoModificationDiffusion(bool isViderHistorique)
    {
        while (UndoRedoManager.AnnulerCommand.CanExecute(null))
            UndoRedoManager.AnnulerCommand.Execute(null);
        if (isViderHistorique)
            UndoRedoManager.ViderUndoRedo();
    }

    /// <summary>
    /// A new Center diffusion at the top of the tree, added on the server through its undoable
    /// action, selected and opened when asked.
    /// </summary>
    public DiffusionVM AjouterDiffusionCenterBE(bool forceOuvrir)
    {
        string nom = DiffusionHelper.Aplatir(Diffusions).Select(d => d.Nom).NouveauNom(Traduction.rs_Diffusion, false, false, 1);
        DiffusionLocal diffusion = FabriqueDiffusion.Creer(EnumTypeDiffusion.CenterBE, nom, null);
        DiffusionVM diffusionVM = new(diffusion, null, this, DiffusionsSelecteur);
        UndoRedoManager.AjouterEtDo(new AjouterDiffusionUndoRedo(diffusionVM, this, true));
        if (forceOuvrir)
        {
            DiffusionsSelecteur.SelectedItem = diffusionVM;
            diffusionVM.IsOuvert = true;
        }
        return diffusionVM;
    }

    /// <summary>
    /// Deletes the selected diffusion through its undoable action.
    /// </summary>
    public ICommand SupprimerDiffusionCommand => _supprimerDiffusionCommand ??= new DelegateCommand(
        () => UndoRedoManager.AjouterEtDo(new DiffusionDeleteAction((IDiffusionBaseVM<DiffusionBase>)SelectedDiffusion!, this, _source.Configuration, true)),
        () => SelectedDiffusion is { IsVerrouilled: false });
}
