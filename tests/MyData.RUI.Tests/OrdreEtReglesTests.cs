using System.Collections.Generic;
using System.Linq;

using MyData.RUI;
using MyDatabase.Interface.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.UndoRedo;

using Xunit;

public class OrdreEtReglesTests
{
    // The execution-order window's action on a consolidation model: done, then undone.
    [Fact]
    public void The_tables_execution_order_is_applied_then_undone()
    {
        ModeleConso modele = new ModeleConso("Conso", null, false);
        foreach (string nom in new[] { "A", "B", "C" })
        {
            modele.CreerTable(false, nom, null, true, nom);
        }
        OrdreExecutionUndoRedo action = new OrdreExecutionUndoRedo(modele, new List<string> { "C", "A", "B" });

        UndoRedoManager.Do(action);
        Assert.Equal(new[] { "C", "A", "B" }, modele.Tables.Select(t => t.Nom));
        UndoRedoManager.UnDo(action);
        Assert.Equal(new[] { "A", "B", "C" }, modele.Tables.Select(t => t.Nom));
    }

    // The ETL program's rule: inserting row by row needs a filter; any other mode does not look at it.
    [Fact]
    public void Row_by_row_insertion_without_a_filter_breaks_the_rule()
    {
        InsertionModeFormulaRule parLigne = new InsertionModeFormulaRule(() => null, () => EnumModeInsertion.MiseAJourLigneInsertion, "filtre requis");
        InsertionModeFormulaRule sansMode = new InsertionModeFormulaRule(() => null, () => null, "filtre requis");

        parLigne.Verifier();
        sansMode.Verifier();

        Assert.False(parLigne.IsRespected);
        Assert.Equal("filtre requis", parLigne.Description);
        Assert.True(sansMode.IsRespected);
    }
}

public class ConnectionConfigurationRuleTests
{
    private static bool Verifier(EnumConnexion type, bool isCharged)
    {
        ConnexionBaseDeDonnee connexion = new ConnexionBaseDeDonnee("Ventes", null) { ConnexionType = type, IsCharged = isCharged };
        ConnectionConfigurationRule regle = new ConnectionConfigurationRule(connexion);
        regle.Verifier();
        return regle.IsRespected;
    }

    // The model editor's check of a connection: the types no longer served, and an unset type once loaded, break it.
    [Fact]
    public void A_connection_of_a_type_no_longer_served_or_unset_once_loaded_breaks_the_rule()
    {
        Assert.True(Verifier(EnumConnexion.SQLServer, true));
        Assert.False(Verifier(EnumConnexion.Informix, true));
        Assert.False(Verifier(EnumConnexion.OracleClient, true));
        Assert.False(Verifier(EnumConnexion.Undefined, true));
        Assert.True(Verifier(EnumConnexion.Undefined, false));
    }
}
