using System;
using System.Collections.Generic;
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
using MyTranslation.FW;

internal sealed partial class ReportsFilterVM
{
    /// <summary>
    /// The workbook stays connected while the window is open: the reports' cells are rewritten through it.
    /// </summary>
    private RetourAvecErreurDisposable<TableurBase>? connexion;

    /// <summary>
    /// The workbook's reports (one a sub-report of a multi-report) are listed with their location, source, folder
    /// and model, which the four filters then offer.
    /// </summary>
    internal Task ChargerReports()
    {
        IsTravailEnCours = true;
        try
        {
            connexion = FabriqueTableur.SeConnecter(TableurRUI.TableurPourExecution, default(MyTableur.FW.FW.MyEnum.EnumFiger), true, false);
            if (!connexion.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(connexion);
                return Task.CompletedTask;
            }
            reports.Clear();
            foreach (ItemModificationParLot item in ModificationParLotHelper.InitialiserReports(connexion.Retour))
            {
                var report = new ItemModificationVM(item);
                report.CheckedChanged += (sender, e) => OnPropertyChanged(IsTousReportsSelectedPropertyName);
                reports.Add(report);
            }
            RemplirFiltres(filtreEmplacements, r => r.Cellule.NomFeuille);
            RemplirFiltres(filtreSources, r => r.NomSourceComplet);
            RemplirFiltres(filtreDossiers, r => r.Dossier);
            RemplirFiltres(filtreModeles, r => r.Modele);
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
    /// A filter offers "all" then the distinct values of the reports that the filters before it let through.
    /// </summary>
    private void RemplirFiltres(MyObservableCollectionSimple<ValeurTexteVM> filtre, Func<ItemModificationVM, string> valeur)
    {
        filtre.Clear();
        filtre.Add(new ValeurTexteVM(Traduction.rs_Tout, null));
        foreach (string nom in reports.Where(PasseFiltres).Select(valeur).Where(nom => !string.IsNullOrEmpty(nom)).Distinct().OrderBy(nom => nom))
        {
            filtre.Add(new ValeurTexteVM(nom, null));
        }
    }

    private static bool IsPasse(ValeurTexteVM filtre, string valeur) => filtre == null || filtre.Nom == Traduction.rs_Tout || filtre.Nom == valeur;

    /// <summary>
    /// A report is listed when it matches the four filters.
    /// </summary>
    private bool PasseFiltres(object element) => element is ItemModificationVM report
        && IsPasse(filtreEmplacement, report.Cellule.NomFeuille) && IsPasse(filtreSource, report.NomSourceComplet)
        && IsPasse(filtreDossier, report.Dossier) && IsPasse(filtreModele, report.Modele);

    /// <summary>
    /// A location chosen: the sources, folders and models offered are those of its reports.
    /// </summary>
    private void ChangerEmplacement(ValeurTexteVM emplacement)
    {
        filtreSource = filtreDossier = filtreModele = null;
        RemplirFiltres(filtreSources, r => r.NomSourceComplet);
        ChangerSource(filtreSource);
    }

    private void ChangerSource(ValeurTexteVM source)
    {
        filtreDossier = filtreModele = null;
        RemplirFiltres(filtreDossiers, r => r.Dossier);
        ChangerDossier(filtreDossier);
    }

    private void ChangerDossier(ValeurTexteVM dossier)
    {
        filtreModele = null;
        RemplirFiltres(filtreModeles, r => r.Modele);
        OnPropertyChanged(FiltreSourcePropertyName);
        OnPropertyChanged(FiltreDossierPropertyName);
        OnPropertyChanged(FiltreModelePropertyName);
    }

    /// <summary>
    /// A source may be chosen when its rules hold.
    /// </summary>
    private bool IsSourceSelectionnable(NommableValeurVM<ISourceVM<SourceBase>> source) => source.Valeur != null && source.Valeur.Regles.All(regle => regle.IsRespected);

    /// <summary>
    /// A project source chosen: its published folders are offered, with their models.
    /// </summary>
    private void RemplirDossiers()
    {
        dossiers.Clear();
        modeles.Clear();
        if (selectedSource?.Valeur?.ObjetBinded is SourceProjetBuilder sourceProjet)
        {
            if (sourceProjet.PersistanceProjet.Projet == null)
            {
                sourceProjet.CreerProjet();
            }
            var dossiersVM = sourceProjet.Dossiers.Select(dossier => new DossierPubliedVM(dossier, sourceProjet)).ToList();
            var retour = dossiersVM.Publier(sourceProjet);
            if (!retour.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retour.ToRetourAvecErreur());
            }
            dossiers.AddRange(dossiersVM.Select(dossier => new NommableValeurVM<DossierPubliedVM>(dossier, d => d.Nom)));
        }
    }

    /// <summary>
    /// A folder chosen: its models are offered.
    /// </summary>
    private void RemplirModeles()
    {
        modeles.Clear();
        foreach (var modele in selectedDossier?.Valeur?.ModelesAutorised ?? Enumerable.Empty<ModelePubliedVM>())
        {
            modeles.Add(new NommableValeurVM<ModelePubliedVM>(modele, m => m.Nom));
        }
    }

    /// <summary>
    /// The checked reports take the chosen source, folder and model, in their cells.
    /// </summary>
    private void Appliquer()
    {
        IsTravailEnCours = true;
        try
        {
            ISourceVM<SourceBase> source = selectedSource.Valeur;
            string dossier = selectedDossier?.Valeur?.Nom ?? string.Empty;
            Modele? modele = selectedModele?.Valeur?.ObjetBinded;
            List<ItemModificationVM> coches = reports.Where(r => r.IsChecked).ToList();
            ModificationParLotHelper.Execute(coches.Select(r => r.ObjetBinded), reportContext.GetManagerProjetBuilder(), source.NomServeur, source.ObjetBinded.Nom,
                dossier, modele?.Identifiant ?? string.Empty, modele?.Nom ?? string.Empty);
            foreach (var report in coches)
            {
                report.SetServerName(source.NomServeur);
                report.SetSource(source.ObjetBinded.Nom);
                report.Dossier = dossier;
                report.Modele = modele?.Nom ?? string.Empty;
            }
            RemplirFiltres(filtreSources, r => r.NomSourceComplet);
            RemplirFiltres(filtreDossiers, r => r.Dossier);
            RemplirFiltres(filtreModeles, r => r.Modele);
            ReportsView.Refresh();
        }
        finally
        {
            IsTravailEnCours = false;
        }
    }

    private bool CanAppliquer() => !IsTravailEnCours && selectedSource?.Valeur != null && reports.Any(r => r.IsChecked);

    /// <summary>
    /// The window closes and lets the workbook go.
    /// </summary>
    private void Fermer()
    {
        connexion?.Dispose();
        connexion = null;
        WindowManager.CloseWindow(this, false, true);
    }
}
