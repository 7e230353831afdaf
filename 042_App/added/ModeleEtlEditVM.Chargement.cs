using System.Linq;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.FW.MyEnum;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele;

internal sealed partial class ModeleEtlEditVM
{
    /// <summary>
    /// The insertion modes offered, each shown with the kernel's label of the mode that does the same steps.
    /// </summary>
    private static readonly (EnumModeInsertion Mode, EnumModeInsertion Libelle)[] ModesInsertion =
    {
        (EnumModeInsertion.InsertionTotale, EnumModeInsertion.SuppressionTable),
        (EnumModeInsertion.Suppression, EnumModeInsertion.Cumul),
        (EnumModeInsertion.Selection, EnumModeInsertion.MiseAJourLigneInsertion),
        (EnumModeInsertion.MAJ, EnumModeInsertion.InsertUpdate),
    };

    /// <summary>Fills the load modes once and selects the given one; null (models that differ) selects none.</summary>
    private void ChargementETLChanged(EnumChargementETL? chargement)
    {
        if (m_ListChargements.Count == 0)
        {
            foreach (var valeur in new[] { EnumChargementETL.Automatique, EnumChargementETL.AvecETL, EnumChargementETL.SansETL })
            {
                m_ListChargements.Add(new NommableValeurTraduisibleVM<EnumChargementETL>(valeur, o => o.GetLibelle()));
            }
        }
        m_NommableChargementETL = m_ListChargements.FirstOrDefault(o => o.Valeur == chargement);
        OnPropertyChanged(NommableChargementETLProperty);
        OnPropertyChanged(IsAvecChargementProperty);
    }

    /// <summary>Fills the insertion modes once and selects the given one; null (models that differ) selects none.</summary>
    private void ModeInsertionChanged(EnumModeInsertion? mode)
    {
        if (m_ListeModeInsertion.Count == 0)
        {
            foreach (var (valeur, libelle) in ModesInsertion)
            {
                m_ListeModeInsertion.Add(new NommableValeurTraduisibleVM<EnumModeInsertion>(valeur, _ => libelle.GetLibelle()));
            }
        }
        m_NommableModeInsertion = m_ListeModeInsertion.FirstOrDefault(o => o.Valeur == mode);
        if (m_NommableModeInsertion is not null)
        {
            ReinitialiserETLChanged(m_ListModele.First().ObjetBinded.IsReinitialiserETL, m_NommableModeInsertion.Valeur);
        }
        OnPropertyChanged(NommableModeInsertionProperty);
        OnPropertyChanged(IsSupprLigneInsertProperty);
        OnPropertyChanged(IsSupprTableProperty);
        OnPropertyChanged(IsAfficherFiltreProperty);
        OnPropertyChanged(IsCumulProperty);
        OnPropertyChanged(LibelleFiltreProperty);
    }

    /// <summary>
    /// The ETL reset only applies to the modes that keep the table's rows (selection and update); a model that
    /// asks for it keeps it checked.
    /// </summary>
    private void ReinitialiserETLChanged(bool isReinitialiserETL, EnumModeInsertion mode)
    {
        IsReinitialiserETLEnabled = mode.IsIn(EnumModeInsertion.Selection, EnumModeInsertion.MAJ);
        IsReinitialiserETL = isReinitialiserETL || (IsReinitialiserETLEnabled && m_IsReinitialiserETL);
    }

    /// <summary>A new filter asks again whether the model's ETL must be reset, for the selected mode.</summary>
    private void ReinitialiserETLChanged(Modele modele)
    {
        if (NommableModeInsertion is not null)
        {
            ReinitialiserETLChanged(modele.IsReinitialiserETL, NommableModeInsertion.Valeur);
        }
    }

    private void IsReinitialiserETLCommandExecute() => IsReinitialiserETL = !IsReinitialiserETL;

    /// <summary>Chooses the CSV file that the ETL writes.</summary>
    private void ChercherCheminCommandExecute()
    {
        if (Prompt.ShowSaveFileDialog(MyTranslation.FW.Traduction.rs_FichierCSV, CheminDestinationCSV, ".csv", "CSV|*.csv", false, out string chemin) == EnumDialogResult.Ok)
        {
            CheminDestinationCSV = chemin;
        }
    }

    /// <summary>Chooses the folder where an existing CSV file is moved before the ETL writes a new one.</summary>
    private void ChercherCheminExistantCommandExecute()
    {
        if (Prompt.ShowFolderBrowserDialog(MyTranslation.FW.Traduction.rs_FichierCSV, out string repertoire, AncienFichier) == EnumDialogResult.Ok)
        {
            AncienFichier = repertoire;
        }
    }

    private void NaviquerVersAideCDataExecute() => ProcessHelper.Start(CDataHelper.ParametresEtConstantes.Rest.URL_AIDE_CDATA_ADONET, string.Empty, true);

    private void VoirSchemaRsdCommandExecute() => VoirRsd(false);

    private bool VoirSchemaRsdCommandCanExecute() => CanVoirSchemaRsd;

    private void VoirDonneesBrutesCommandExecute() => VoirRsd(true);

    private bool VoirDonneesBrutesCommandCanExecute() => CanVoirSchemaRsd;

    /// <summary>The offset parameter is needed by an offset pagination whose schema is not read automatically.</summary>
    private IRetourAvecErreur VerifierPageoffsetparam() => !IsRsdModeAuto && IsOffset && string.IsNullOrEmpty(Pageoffsetparam)
        ? new RetourAvecErreur(false, MyTranslation.FW.Traduction.rs_ParametrePaginationObligatoire) : RetourAvecErreur.OperationReussie;

    private IRetourAvecErreur VerifierPagenumberparam() => !IsRsdModeAuto && IsPage && string.IsNullOrEmpty(Pagenumberparam)
        ? new RetourAvecErreur(false, MyTranslation.FW.Traduction.rs_ParametrePaginationObligatoire) : RetourAvecErreur.OperationReussie;

    private IRetourAvecErreur VerifierPagesize() => !IsRsdModeAuto && IsPageOrOffset && Pagesize <= 0
        ? new RetourAvecErreur(false, MyTranslation.FW.Traduction.rs_ParametrePaginationObligatoire) : RetourAvecErreur.OperationReussie;

    private IRetourAvecErreur VerifierPageurlpath() => !IsRsdModeAuto && IsURL && string.IsNullOrEmpty(PageUrlPath)
        ? new RetourAvecErreur(false, MyTranslation.FW.Traduction.rs_ParametrePaginationObligatoire) : RetourAvecErreur.OperationReussie;
}
