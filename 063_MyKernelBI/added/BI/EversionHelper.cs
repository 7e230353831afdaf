namespace MyKernel.BI.BI.Helper
{
    /// <summary>
    /// Les clés des éditions que les règles Starter ne comptent pas comme des produits distincts.
    /// </summary>
    public static class EversionHelper
    {
        public const string BrariroAdvanced = "BrariroAdvanced";
        public const string BrariroStd = "BrariroStd";
        public const string DecisionRestrainte = "DecisionRestrainte";
        public const string Starter = "Starter";
    }
}
