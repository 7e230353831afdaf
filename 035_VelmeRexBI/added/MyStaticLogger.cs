namespace VelmeRex.BI.Helper
{
    /// <summary>The debug logger that ReportCenter writes to (called signature only).</summary>
    public sealed class MyStaticLogger
    {
        private static readonly MyStaticLogger _Instance = new MyStaticLogger();

        public static MyStaticLogger GetInstance() => _Instance;

        public void Log(string message, EnumDebCat categorie)
        {
        }
    }

    public enum EnumDebCat
    {
        Debug
    }
}
