using MyKernel.BI.BI.Classe;

namespace MyData.RUI.VueModele;

// The keys under which a copied model travels in the clipboard (ProjetDataDC's copy and paste): the paste reads the
// key to choose the folders that may take the model.

/// <summary>A model copied from under the datawarehouse connection.</summary>
internal static class ModeleDataWareHouse
{
    internal const string CLE_MODELE_DATAWAREHOUSE = nameof(ModeleDataWareHouse);
}

/// <summary>A model that triggers the datawarehouse's ETL.</summary>
internal static class ModeleTriggerETL
{
    internal static class TriggerETLCle
    {
        internal const string CLETRIGGERETL_ISUPDATE = nameof(ModeleTriggerETL);
    }
}

/// <summary>A model of dimension parameters, which needs no connection.</summary>
internal static class ParameterDimensions
{
    internal const string PARAMETER_DIMENSIONS_CLE = nameof(ParameterDimensions);
}

/// <summary>A model of variable parameters, which needs no connection.</summary>
internal static class ParameterVariables
{
    internal const string PARAMETER_VARIABLES_CLE = nameof(ParameterVariables);
}

/// <summary>Table models: a table created through a non-database connection, or a database's table (a Simple model's key).</summary>
internal static class ModeleTable
{
    internal const string TableCreationCle = "TableCreation";
    internal const string TableCleInterface = nameof(Modele);
}

/// <summary>A query on a database's tables (a Simple model's key).</summary>
internal static class ModeleRequete
{
    internal const string RequeteCleInterface = nameof(Modele);
}
