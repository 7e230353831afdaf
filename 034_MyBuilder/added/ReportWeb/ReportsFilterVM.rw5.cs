using System;
using System.Linq;
using System.Threading.Tasks;
using App.Views;
using GalroVik.FW.Classe;
using GalroVik.RUI.Vue;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Helper;
using MyBuilder.RUI.VueModele;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.Commun;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.MyEnum;
using MyTranslation.FW;

/// <summary>
/// The batch change of the workbook's reports: the reports are read from the workbook's cells, shown behind the four
/// filters, and the checked ones take the chosen source, folder and model.
/// </summary>
internal sealed partial class ReportsFilterVM
{
    /// <summary>
    /// The window is shown: the workbook's reports, and sub-reports, are read from its cells and the filters list their
    /// values.
    /// </summary>
    internal Task jli()
    {
        IsTravailEnCours = true;
        try
        {
            using RetourAvecErreurDisposable<TableurBase> connexion = FabriqueTableur.SeConnecter(TableurRUI.TableurPourExecution, EnumFiger.NeRienFaire, true, false);
            if (!connexion.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(connexion);
                return Task.CompletedTask;
            }

            reports.Clear();
            foreach (ItemModificationParLot item in ModificationParLotHelper.InitialiserReports(connexion.Retour))
            {
                var report = new ItemModificationVM(item);
                report.CheckedChanged += (_, _) => OnPropertyChanged(IsTousReportsSelectedPropertyName);
                reports.Add(report);
            }

            RemplirFiltre(filtreEmplacements, Emplacement, _ => true);
            filtreEmplacement = null;
            OnPropertyChanged(FiltreEmplacementPropertyName);
            cvn(filtreEmplacement);
            ReportsView.Refresh();
            OnPropertyChanged(IsTousReportsSelectedPropertyName);
        }
        finally
        {
            IsTravailEnCours = false;
        }
        return Task.CompletedTask;
    }

    /// <summary>
    /// A report is shown when it matches the four filters; a filter on its first entry, or on none, keeps every report.
    /// </summary>
    private bool cvn(object item) => item is ItemModificationVM report
        && Correspond(filtreEmplacement, Emplacement(report))
        && Correspond(filtreSource, report.NomSourceComplet)
        && Correspond(filtreDossier, report.Dossier)
        && Correspond(filtreModele, report.Modele);

    /// <summary>
    /// A location is chosen: the source filter lists the sources of the reports there, and starts again on all.
    /// </summary>
    private void cvn(ValeurTexteVM emplacement)
    {
        RemplirFiltre(filtreSources, report => report.NomSourceComplet, report => Correspond(emplacement, Emplacement(report)));
        filtreSource = null;
        OnPropertyChanged(FiltreSourcePropertyName);
        cvo(filtreSource);
    }

    /// <summary>
    /// A source to apply is chosen: it is loaded first, and the choice is refused when it does not load.
    /// </summary>
    private bool cvn(NommableValeurVM<ISourceVM<SourceBase>> source) => source?.Valeur == null || reportContext.ManagerConfigurationBuilderVM.ChargerSource2(source.Valeur.ObjetBinded, false);

    /// <summary>
    /// A source is filtered: the folder filter lists the folders of the reports shown, and starts again on all.
    /// </summary>
    private void cvo(ValeurTexteVM source)
    {
        RemplirFiltre(filtreDossiers, report => report.Dossier, report => Correspond(filtreEmplacement, Emplacement(report)) && Correspond(source, report.NomSourceComplet));
        filtreDossier = null;
        OnPropertyChanged(FiltreDossierPropertyName);
        cvp(filtreDossier);
    }

    /// <summary>
    /// A folder is filtered: the model filter lists the models of the reports shown, and starts again on all.
    /// </summary>
    private void cvp(ValeurTexteVM dossier)
    {
        RemplirFiltre(filtreModeles, report => report.Modele, report => Correspond(filtreEmplacement, Emplacement(report)) && Correspond(filtreSource, report.NomSourceComplet) && Correspond(dossier, report.Dossier));
        filtreModele = null;
        OnPropertyChanged(FiltreModelePropertyName);
    }

    /// <summary>
    /// The source to apply changed: its published folders are offered, and the folder and model are chosen again.
    /// </summary>
    private void jlj()
    {
        dossiers.Clear();
        SelectedDossier = null;
        if (selectedSource?.Valeur is SourceProjetBuilderVM sourceProjet)
        {
            if (sourceProjet.Dossiers.Count == 0)
            {
                foreach (DossierPublied dossier in sourceProjet.ObjetBinded.Dossiers)
                    sourceProjet.Dossiers.Add(new DossierPubliedVM(dossier, sourceProjet.ObjetBinded));
            }
            RetourAvecListErreur retour = sourceProjet.Dossiers.Publier(sourceProjet.ObjetBinded);
            if (!retour.IsOperationReussie)
                Prompt.ShowRetourAvecErreur(retour.ToRetourAvecErreur());
            dossiers.AddRange(sourceProjet.Dossiers.Select(dossier => new NommableValeurVM<DossierPubliedVM>(dossier, d => d.Nom, null)));
        }
    }

    /// <summary>
    /// The folder to apply changed: its models that the user may use are offered.
    /// </summary>
    private void cvo()
    {
        modeles.Clear();
        SelectedModele = null;
        if (selectedDossier?.Valeur != null)
        {
            foreach (ModelePubliedVM modele in selectedDossier.Valeur.ModelesAutorised)
                modeles.Add(new NommableValeurVM<ModelePubliedVM>(modele, m => m.Nom, null));
        }
    }

    /// <summary>
    /// The checked reports take the chosen source, and for a project its folder and model, in their cells' comments;
    /// the workbook's reports are then read again.
    /// </summary>
    private void cvp()
    {
        SourceBase source = selectedSource.Valeur.ObjetBinded;
        Modele modele = selectedModele?.Valeur?.ObjetBinded;
        ModificationParLotHelper.Execute(reports.Where(report => report.IsChecked).Select(report => report.ObjetBinded).ToList(), reportContext.jgx(),
            source.Connexion.Nom, source.Nom, selectedDossier?.Valeur?.Nom, modele?.Identifiant, modele?.Nom);
        jli();
    }

    /// <summary>
    /// Applying needs a checked report and a source, with a model for a project source.
    /// </summary>
    private bool jlk() => !IsTravailEnCours && reports.Any(report => report.IsChecked) && selectedSource?.Valeur != null && (IsSourceFichierSelected || selectedModele?.Valeur != null);

    private void cvq() => WindowManager.CloseWindow(this, false, true);

    private static string Emplacement(ItemModificationVM report) => report.Cellule?.NomFeuille;

    private static bool Correspond(ValeurTexteVM filtre, string valeur) => filtre == null || filtre.Nom == Traduction.rs_Tous || filtre.Nom == (valeur ?? string.Empty);

    /// <summary>
    /// The filter lists "all", then the distinct values of the reports that pass, in order.
    /// </summary>
    private void RemplirFiltre(MyObservableCollectionSimple<ValeurTexteVM> filtre, Func<ItemModificationVM, string> valeur, Func<ItemModificationVM, bool> isRetenu)
    {
        filtre.Clear();
        filtre.Add(new ValeurTexteVM(Traduction.rs_Tous, null));
        foreach (string nom in reports.Where(isRetenu).Select(report => valeur(report) ?? string.Empty).Distinct().OrderBy(nom => nom, StringComparer.CurrentCultureIgnoreCase))
            filtre.Add(new ValeurTexteVM(nom, null));
    }
}
