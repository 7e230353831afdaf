/*
 * View model that pairs a published folder with its source model, exposes their display names with
 * fallbacks, and holds a collection of linked reports.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.VueModele;
using MyKernel.BI.MyEnum;
using MyTranslation.FW;
using MyPage.RUI.Vue.Fenetres;

namespace Dialogs;

internal sealed class PublishedDossierVM : SelectedEnabledBaseVM
{
    private readonly IDossierPublied _dossier;
    private readonly IModeleSource _modele;


    public MyObservableCollectionSimple<LinkedReportVM> LinkedReports { get; } = new MyObservableCollectionSimple<LinkedReportVM>();
    
    internal PublishedDossierVM( IDossierPublied pDossier, IModeleSource pModele ) : base(null)
    {
        _dossier = pDossier;
        _modele = pModele;
    }

    internal IDossierPublied GetDossier() => _dossier;

    internal IModeleSource GetModelSource() => _modele;

    internal IDossierPublied NomReportModele => _dossier;

    /// <summary>
    /// A null folder or a null model falls back to the resource strings instead of failing.
    /// </summary>
    public string NomDossier => string.Format(AffG.rs_Dossier, GetDossier()?.Nom ?? AffG.ot_DossierDeModele);
    public string NomModele => GetModelSource()?.GetModelName() ?? Traduction.rs_ModeleSupprimedOuDepublied;
}
