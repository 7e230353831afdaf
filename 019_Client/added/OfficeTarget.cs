namespace MyBuilder.Engine.Client.ExportPourOffice
{
    /// <summary>The Office application that a copied Excel range or chart is pasted into.</summary>
    internal enum OfficeTarget
    {
        PowerPoint,
        Word
    }
}
