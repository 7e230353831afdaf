namespace MyOffice.FW.FW.Classe;

public abstract partial class TableurExportBase
{
  /// <summary>Name of the tag that holds a pasted report's link to its workbook.</summary>
  public const string TagLiaisonOffice = nameof(LiaisonOffice);

  /// <summary>The link of a pasted report, read by ParserLien from the attributes of its element.</summary>
  protected sealed class LiaisonOffice
  {
    public string Chemin { get; set; }
    public bool IsGraphe { get; set; }
    public string NomFeuille { get; set; }
    public string Adresse { get; set; }
    public bool IsRedimensionnerDansExcel { get; set; }
  }
}
