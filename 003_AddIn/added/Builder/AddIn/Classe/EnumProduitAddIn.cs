namespace Builder.AddIn.Classe
{
    /// <summary>The products that the add-in finds beside it and starts.</summary>
    public enum EnumProduitAddIn
    {
        Builder,
        Cyritia,
        Messenger,
        Center
    }
}
