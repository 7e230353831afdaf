using GalroVik.RUI.Vue;
using MyData.RUI.VueModele;
using MyKernel.BI.BI.Classe;

/// <summary>
/// The tables window of a chosen connection: the model selected in the project tree shows its connection's tables.
/// </summary>
internal sealed partial class ProjetTablesViewModel
{
    /// <summary>The connection's tables and its own table names are listed; none without a connection.</summary>
    internal void SetConnexion(ConnexionBaseDeDonnee connexion)
    {
        NomTables.Clear();
        NomTablesPersonnalisees.Clear();
        if (connexion == null)
            return;
        foreach (ItemTable table in connexion.GetTables(true))
            NomTables.Add(new NomTablesAvecInfosVM(table, [], connexion.BaseDeDonnees.Count, m_selecteurNomTables));
        foreach (string nomTable in connexion.NomTablesPersonnalisees)
            NomTablesPersonnalisees.Add(new NomTablesAvecInfosVM(nomTable, [], connexion.BaseDeDonnees.Count, m_selecteurNomTables));
        IsRafraichirInfoPossible = connexion.BaseDeDonnees.Count > 1;
    }

    /// <summary>The open window is brought to the front.</summary>
    internal void ShowWindow() => WindowManager.MettreAuPremierPlan(this);

    /// <summary>The window lists the tables of the connection now selected.</summary>
    internal void UpdateDataHasChanged(ConnexionBaseDeDonnee connexion) => SetConnexion(connexion);

    /// <summary>The window lists the tables of the model's connection.</summary>
    internal void UpdateDataHasChanged(Modele modele) => SetConnexion(modele?.GetConnexionBaseDeDonneeParent());
}
