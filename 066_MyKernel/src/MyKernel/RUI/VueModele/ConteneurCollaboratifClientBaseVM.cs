/*
 * Base view model for a collaborative item: it reads and writes the modifier token and the in-use
 * flag on ObjetBinded.Collaboratif, and after each write it raises a change notice for the
 * abstract lock tooltip so the UI refreshes it.
 */
using MyCore.FW.Helper;
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Classe;

namespace MyKernel.RUI.VueModele;

public abstract class ConteneurCollaboratifClientBaseVM<T> : VueModeleBase<T>
    where T : IIdentifiable, INom, ICollaboratif
{
    protected readonly T _Contenu;
    protected ConteneurCollaboratifClientBaseVM(T item) : base(item) => _Contenu = item;

    protected Jeton _Modificateur => ObjetBinded.Collaboratif.Modificateur;
    public void SetModificateur(Jeton jetonModificateur) {
        ObjetBinded.Collaboratif.Modificateur = jetonModificateur;
        OnPropertyChanged(_ToolTipCadenatName);
    }
    /// <summary>
    /// Static, so it is computed once for each closed generic type.
    /// </summary>
    protected static readonly string _ToolTipCadenatName = ReflexionHelper<ConteneurCollaboratifClientBaseVM<T>>.GetNomMembreAvecAjout(vm => vm.ToolTipCadenat);
    public abstract string ToolTipCadenat { get; }

    public bool IsUtilised {
        get => ObjetBinded.Collaboratif.IsUtilised;
        set => SetIsUtilised(value);
    }

    /// <summary>
    /// Overrides that skip base lose the tooltip notification.
    /// </summary>
    protected virtual void SetIsUtilised(bool nouvelle) {
        ObjetBinded.Collaboratif.IsUtilised = nouvelle;
        OnPropertyChanged(_ToolTipCadenatName);
    }
}
