/*
 * View model for a podium format. It wraps the bound format with two palette view models, one for
 * the fill color and one for the text color. Each palette starts from the format's current color
 * and has its own single-selection selector. CreerUndoRedoPourModification returns a color-format
 * undo action built over this view model and its bound format.
 */
namespace MyPage.RUI.VueModele;

using MyBuilder.RUI.VueModele.Interface;

using VelmeRex.BI.Classe;
using VelmeRex.BI.Classe.Theme.Nuancier;

using GalroVik.RUI.VueModele.Interface;

using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;

internal sealed class PodiumFormatVM : VueModeleBase<FormatPodiumCenter>, IFormatPodiumVM
{
    private readonly string           _description;

    #region Constructors

    public PodiumFormatVM(FormatPodiumCenter themeFormatPodium,
        NuancierPodium nuancierRemplissage,
        NuancierPodium nuancierTexte,
        bool isAfficherCouleurTexte,
        string           description) : base(themeFormatPodium)
    {
        _description         = description;
        _isAfficherCouleurTexte = isAfficherCouleurTexte;
        // The fill and text palettes each get a separate selector instance, given the name of
        // NuancierVM.SelectedCouleurNuancier.
        _nuancierRemplissage  = new NuancierVM(themeFormatPodium.CouleurRemplissage, nuancierRemplissage, new SelecteurUnique<CouleurNuancierVM>(nameof(NuancierVM.SelectedCouleurNuancier)));
        _nuancierTexte        = new NuancierVM(themeFormatPodium.CouleurTexte, nuancierTexte, new SelecteurUnique<CouleurNuancierVM>(nameof(NuancierVM.SelectedCouleurNuancier)));
    }
    #endregion Constructors

    #region Properties

    private readonly NuancierVM                  _nuancierRemplissage;
    public NuancierVM NuancierRemplissage   => _nuancierRemplissage;

    private readonly NuancierVM _nuancierTexte;
    public NuancierVM NuancierTexte    => _nuancierTexte;

    private readonly bool                        _isAfficherCouleurTexte;
    public bool IsAfficherCouleurTexte => _isAfficherCouleurTexte;

    #endregion Properties
    #region Methods

    public UndoRedoBase CreerUndoRedoPourModification()
    {
        // Each call creates a new action that holds this view model and the bound format.
        return new ColorFormatUndoAction(this, ObjetBinded);
    }
    #endregion Methods
}
