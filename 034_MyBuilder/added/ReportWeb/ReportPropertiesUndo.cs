using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.MyEnum;
using MyBuilder.RUI.VueModele;
using MyBuilder.RUI.VueModele.Ribbon;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyPersistance.FW.Persistance.Classe;
using MyTranslation.FW;

/// <summary>
/// The report's general properties take the values of their panel (time stamp, rows and columns added, fit, breaks,
/// prompts, master and detail sheets, segments, report zone, pivot table, indicators' alignment); undo gives back
/// their copy taken before.
/// </summary>
internal sealed class ReportPropertiesUndo : UndoRedoBase
{
    private readonly ProprieteGeneraleDC _panneau;
    private readonly ProprieteGenerale _propriete;
    private readonly ProprieteGenerale _avant;

    internal ReportPropertiesUndo(ProprieteGeneraleDC panneau, ReportVM reportVM)
    {
        _panneau = panneau;
        _propriete = ((VueModeleBase<ReportExecutableBase>)reportVM).ObjetBinded.ProprieteGenerale;
        _avant = Cloneur.Cloner(_propriete);
    }

    protected override void InternalDo()
    {
        _propriete.IsHorodate = _panneau.IsHorodate;
        _propriete.IsHorodateMax = _panneau.IsHorodateMax;
        _propriete.IsAjoutSupprLigne = _panneau.IsAjoutSupprLigne;
        _propriete.IsAjoutSupprColonne = _panneau.IsAjoutSupprColonne;
        _propriete.IsAutoFit = _panneau.IsAutoFit;
        _propriete.ReserverEspaceRuptureVide = _panneau.ReserverEspaceRuptureVide;
        _propriete.IsAfficherNomInvite = _panneau.IsAfficherNomInvite;
        _propriete.IsMaitre = _panneau.IsMaitre;
        _propriete.IsDetail = _panneau.IsDetail;
        _propriete.FeuillesDetail.Clear();
        _propriete.FeuillesDetail.AddRange(_panneau.FeuillesDetails.Where(f => f.IsSelected).Select(f => f.Nom));
        _propriete.IsForcerCalcul = _panneau.IsForcerCalcul;
        _propriete.DistanceLargeurRupture = _panneau.DistanceLargeurRupture;
        _propriete.DistanceHauteurRupture = _panneau.DistanceHauteurRupture;
        _propriete.HauteurSegment = _panneau.HauteurSegment;
        _propriete.LargeurSegment = _panneau.LargeurSegment;
        if (_panneau.SelecteurPositionSegment.SelectedItem != null)
        {
            _propriete.PositionSegment = _panneau.SelecteurPositionSegment.SelectedItem.Valeur;
        }
        _propriete.HasZoneReport = _panneau.HasZoneReport;
        _propriete.NomZoneReport = _panneau.NomZoneReport;
        _propriete.IsTcd = _panneau.HasTcd;
        if (_panneau.SelectedNommablePositionTcd != null)
        {
            _propriete.PositionTcd = _panneau.SelectedNommablePositionTcd.Valeur;
        }
        _propriete.FeuillePositionTcd = _panneau.SelectedFeuillePositionTcd?.Nom ?? string.Empty;
        _propriete.IsAgregerDonneesListingTCD = _panneau.IsAgregerDonneesListingTCD;
        if (_panneau.IsLigne || _panneau.IsColonne)
        {
            _propriete.AlignementIndicateur = _panneau.IsLigne ? EnumAlignementIndicateur.Ligne : EnumAlignementIndicateur.Colonne;
        }
    }

    protected override void InternalUnDo() => _propriete.Copy(_avant, CopyArgs.Defaut);

    protected override bool InternalIsUtile() => true;

    public override string GetLibelle() => Traduction.rs_Proprietes;
}
