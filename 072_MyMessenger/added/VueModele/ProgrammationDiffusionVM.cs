using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyMessenger.BI.Persistance.Classe;
using MyMessenger.RUI.VueModele.MyDiffusionVM;

namespace MyMessenger.RUI.VueModele;

/// <summary>
/// A program of the project as seen from one diffusion: ticking it adds the diffusion to the
/// program through an undoable ProgrammationToggleAction.
/// </summary>
public sealed class ProgrammationDiffusionVM : VueModeleBase<Programmation>
{
    private readonly DiffusionVM _diffusion;
    private readonly UndoRedoManager _undoRedoManager;
    private readonly PersistanceMySystemClientLectureMessenger _persistance;

    public ProgrammationDiffusionVM(Programmation programmation, DiffusionVM diffusion, UndoRedoManager undoRedoManager, PersistanceMySystemClientLectureMessenger persistance) : base(programmation)
    {
        _diffusion = diffusion;
        _undoRedoManager = undoRedoManager;
        _persistance = persistance;
    }

    public string Nom => ObjetBinded.Nom;

    public bool IsActif
    {
        get => ObjetBinded.Programmes.Contains(_diffusion.ObjetBinded);
        set
        {
            if (value != IsActif)
                _undoRedoManager.AjouterEtDo(new ProgrammationToggleAction(_diffusion.ObjetBinded, this, value, _persistance));
        }
    }

    /// <summary>
    /// The program sends the diffusion to the Center's public.
    /// </summary>
    public bool IsDiffusionPublic => IsActif && ObjetBinded.IsPublic;

    /// <summary>
    /// The program sends the diffusion and is locked by the project it inherits from.
    /// </summary>
    public bool IsHeriteVerrouillee => IsActif && ObjetBinded.InfoExtension.Heritage.IsItemVerrouilled;

    internal void RafraichirProgrammes() => OnPropertyChanged(nameof(IsActif));
}
