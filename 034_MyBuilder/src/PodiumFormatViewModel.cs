/*
 * View model for editing a podium format's colors, italic, underline, bold and size through
 * bindings. Each setter stores the value and raises PropertyChanged with a name held in a static
 * field, which is computed once per type from a lambda through ReflexionHelper. The reset command
 * is created lazily on first access. Undo support comes from a new FormatChangeAction tied to this
 * view model and the format name.
 */
#nullable enable
using MyBuilder.BI.BI.Classe;
using MyBuilder.RUI.View.Onglets;
using MyBuilder.RUI.VueModele.Interface;
using MyCore.FW.Helper;
using GalroVik.FW.Classe;
using GalroVik.FW.Interface;
using GalroVik.RUI.Classe;
using GalroVik.RUI.VueModele;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyTableur.FW.FW.Interface;
using MyTranslation.FW;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq.Expressions;
using System.Windows.Data;
using System.Windows.Input;
using Font = System.Drawing.Font;

internal sealed partial class PodiumFormatViewModel : ProprieteVueModeleIsValideBase, IFormatPodiumVM
{
    #region Variables d'instance

    /// <summary>
    /// Passed to each FormatChangeAction so the undo entry knows which format it changes.
    /// </summary>
    private readonly string nomFormat;
    private readonly Format format;
    private readonly IReadOnlyFormat formatPodium;

    #endregion

    #region Propriétés

    public ObservableCollection<int> Tailles { get; }

    public ListCollectionView BackColorControl { get; }

    private System.Windows.Media.Color backColor;
    /// <summary>
    /// Resolving the name from a lambda keeps it in step with the property if renamed, and doing it
    /// statically avoids repeating the work per instance.
    /// </summary>
    private static readonly string nomProprieteBackColor = ReflexionHelper<PodiumFormatViewModel>.GetNomMembreAvecAjout(vm => vm.BackColor);
    public System.Windows.Media.Color BackColor
    {
        set
        {
            // Notification is raised even when the new color equals the old one.
            backColor = value;
            OnPropertyChanged(nomProprieteBackColor);
        }
        get => backColor;
    }

    public ListCollectionView ForeColorControl { get; }

    private System.Windows.Media.Color foreColor;
    private static readonly string nomProprieteForeColor = ReflexionHelper<PodiumFormatViewModel>.GetNomMembreAvecAjout(vm => vm.ForeColor);
    public System.Windows.Media.Color ForeColor
    {
        get => foreColor;
        set
        {
            foreColor = value;
            OnPropertyChanged(nomProprieteForeColor);
        }
    }

    private bool isItalic;
    private static readonly string nomProprieteIsItalic = ReflexionHelper<PodiumFormatViewModel>.GetNomMembreAvecAjout(vm => vm.IsItalic);
    public bool IsItalic
    {
        get => isItalic;
        set
        {
            isItalic = value;
            OnPropertyChanged(nomProprieteIsItalic);
        }
    }

    private bool isSouligne;
    private static readonly string nomProprieteIsSouligne = ReflexionHelper<PodiumFormatViewModel>.GetNomMembreAvecAjout(vm => vm.IsSouligne);
    public bool IsSouligne
    {
        get => isSouligne;
        set
        {
            isSouligne = value;
            OnPropertyChanged(nomProprieteIsSouligne);
        }
    }

    private bool isGras;
    private static readonly string nomProprieteIsGras = ReflexionHelper<PodiumFormatViewModel>.GetNomMembreAvecAjout(vm => vm.IsGras);
    public bool IsGras
    {
        get => isGras;
        set
        {
            isGras = value;
            OnPropertyChanged(nomProprieteIsGras);
        }
    }

    private int size;
    private static readonly string nomProprieteSize = ReflexionHelper<PodiumFormatViewModel>.GetNomMembreAvecAjout(vm => vm.Size);
    public int Size
    {
        get => size;
        set
        {
            // No range check is made here; any int is stored and notified.
            size = value;
            OnPropertyChanged(nomProprieteSize);
        }
    }

    #endregion

    #region Commandes

    private ICommand? reinitialiserCommand;
    /// <summary>
    /// Built on first read and then reused; Reinitialiser runs only when PeutReinitialiser allows
    /// it.
    /// </summary>
    public ICommand ReinitialiserCommand => reinitialiserCommand ?? (reinitialiserCommand = new DelegateCommand(Reinitialiser, PeutReinitialiser));

    #endregion

    #region Méthodes

    /// <summary>
    /// Each call creates a fresh action, so every modification gets its own undo entry.
    /// </summary>
    public UndoRedoBase CreerUndoRedoPourModification() => new FormatChangeAction(this, nomFormat);

    #endregion
}
