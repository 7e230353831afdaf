namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Les clés des réglages persistés d'un modèle TelbeZa.
    /// </summary>
    public static class TableTelbeZa
    {
        public const string ChargerLeModeleParmi = "ChargerLeModeleParmi";
        public const string DescriptionTableTelbeZa = "DescriptionTableTelbeZa";
        public const string ModeleSourcePourETL = "ModeleSourcePourETL";
        public const string Queries = "Queries";
        public const string TableList = "TableList";
        public const string VerrouillerTableTelbeZa = "VerrouillerTableTelbeZa";
    }
}
