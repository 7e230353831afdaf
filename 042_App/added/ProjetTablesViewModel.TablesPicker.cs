using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GalroVik.FW.Classe;
using MyData.RUI.VueModele;
using MyData.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele;

/// <summary>
/// The tables picker: the tables of the selected connection, with the databases that lack each of them, the table
/// names that the user types for the connection, and the tables dragged onto the edited model.
/// </summary>
internal sealed partial class ProjetTablesViewModel
{
    private static bool IsNomTableCorrespondant(object item, string texteRecherche) =>
        string.IsNullOrEmpty(texteRecherche) || item is NomTablesAvecInfosVM nomTable && nomTable.Valeur.Nom.Contains(texteRecherche, StringComparison.OrdinalIgnoreCase);

    /// <summary>The database connection selected in the project tree.</summary>
    private ConnexionBaseDeDonnee GetConnexionSelectionnee() => (ProjetData.SelectedItemProjet as IItemProjetVM<ItemProjetBase>)?.ObjetBinded as ConnexionBaseDeDonnee;

    private void SelecteurItemProjet_SelectionChanged(object sender, SelectionEventArgs e)
    {
        OnPropertyChanged(s_proprieteSelectedItemProjet);
        OnPropertyChanged(s_proprieteIsVoirListeTablesUtile);
    }

    private void RafraichirTables() => _ = RafraichirTablesAsync();

    private void RafraichirItemModele(ItemModeleDataVM itemModele) => itemModele.MettreAJourIconeModele();

    /// <summary>The connection's tables, without their databases' details until RafraichirInfos reads them.</summary>
    private void MettreAJourNomTables()
    {
        NomTables.Clear();
        ConnexionBaseDeDonnee connexion = GetConnexionSelectionnee();
        if (connexion == null)
            return;
        foreach (ItemTable table in connexion.GetTables(true))
            NomTables.Add(new NomTablesAvecInfosVM(table, [], connexion.BaseDeDonnees.Count, m_selecteurNomTables));
        IsRafraichirInfoPossible = connexion.BaseDeDonnees.Count > 1;
    }

    private void MettreAJourNomTablesPersonnalisees()
    {
        NomTablesPersonnalisees.Clear();
        ConnexionBaseDeDonnee connexion = GetConnexionSelectionnee();
        if (connexion == null)
            return;
        foreach (string nomTable in connexion.NomTablesPersonnalisees)
            NomTablesPersonnalisees.Add(new NomTablesAvecInfosVM(nomTable, [], connexion.BaseDeDonnees.Count, m_selecteurNomTables));
    }

    /// <summary>The databases that lack each table are read in the background.</summary>
    private void RafraichirInfos()
    {
        ConnexionBaseDeDonnee connexion = GetConnexionSelectionnee();
        if (connexion != null && !m_worker.IsBusy)
            m_worker.RunWorkerAsync(connexion);
    }

    private void Worker_DoWork(object sender, DoWorkEventArgs e)
    {
        ConnexionBaseDeDonnee connexion = (ConnexionBaseDeDonnee)e.Argument;
        e.Result = connexion.GetTables(true)
            .Select(table => new NomTablesAvecInfosVM(table,
                connexion.BaseDeDonnees.Where(baseDeDonnee => !baseDeDonnee.NomTables.Any(t => t.GetNomComplet() == table.GetNomComplet())).Select(baseDeDonnee => baseDeDonnee.Nom).ToList(),
                connexion.BaseDeDonnees.Count, m_selecteurNomTables))
            .ToList();
    }

    private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
        if (e.Error != null)
        {
            Prompt.ShowException(e.Error, true, null);
            return;
        }
        if (e.Cancelled || e.Result is not List<NomTablesAvecInfosVM> nomTables)
            return;
        NomTables.Clear();
        foreach (NomTablesAvecInfosVM nomTable in nomTables)
            NomTables.Add(nomTable);
    }

    private bool CanAddNewTablePerso(string nomTable)
    {
        ConnexionBaseDeDonnee connexion = GetConnexionSelectionnee();
        return connexion != null && !string.IsNullOrWhiteSpace(nomTable) && !connexion.NomTablesPersonnalisees.Contains(nomTable);
    }

    /// <summary>A table name typed by the user is kept with the connection.</summary>
    private void AddNewTablePerso(string nomTable)
    {
        GetConnexionSelectionnee().NomTablesPersonnalisees.Add(nomTable);
        NewTablePerso = string.Empty;
        MettreAJourNomTablesPersonnalisees();
    }

    private bool CanSupprimerTablePerso(NomTablesAvecInfosVM nomTable) => nomTable != null && GetConnexionSelectionnee() != null;

    private void SupprimerTablePerso(NomTablesAvecInfosVM nomTable)
    {
        GetConnexionSelectionnee().NomTablesPersonnalisees.Remove(nomTable.Valeur.Nom);
        MettreAJourNomTablesPersonnalisees();
    }

    private bool CanAjouterVariable(string variable) => !string.IsNullOrEmpty(variable);

    /// <summary>The variable replaces the selected text of the typed name, at the caret.</summary>
    private void AjouterVariable(string variable)
    {
        string texte = NewTablePerso ?? string.Empty;
        int debut = Math.Min(NewTablePersoCaretIndex, texte.Length);
        int longueur = Math.Min(NewTablePersoSelectionLength, texte.Length - debut);
        NewTablePerso = texte.Remove(debut, longueur).Insert(debut, variable);
        NewTablePersoCaretIndex = debut + variable.Length;
        NewTablePersoSelectionLength = 0;
    }

    private bool CanSwitchInsertionVariableVisible() => IsAnyVariable;

    private void SwitchInsertionVariableVisible() => IsInsertionVariableVisible = !IsInsertionVariableVisible;

    private bool CanAjouter() => CanAddNewTablePerso(NewTablePerso);

    private void Ajouter() => AddNewTablePerso(NewTablePerso);

    private bool CanOk() => true;

    /// <summary>A name still typed is added, and the list of the connection's tables is shown again.</summary>
    private void Ok()
    {
        if (CanAjouter())
            Ajouter();
        IsTablesPersosVisible = false;
    }

    private bool CanSwitchTablesPersosVisibility() => GetConnexionSelectionnee() != null;

    private void SwitchTablesPersosVisibility()
    {
        IsTablesPersosVisible = !IsTablesPersosVisible;
        if (IsTablesPersosVisible)
            MettreAJourNomTablesPersonnalisees();
    }

    private void ClearRecherche() => TexteRechercheItemProjet = string.Empty;

    /// <summary>Tables are dragged onto a model being edited that isn't locked.</summary>
    private bool IsTablesDraggables(List<NomTablesAvecInfosVM> tables) => tables.Count > 0 && ProjetData.ConstructionModele is { IsVerrouilled: false };
}
