namespace MyKernel.BI.BI.Classe
{
  #region Using Directives

  using System.Collections.Generic;
  using System.Runtime.Serialization;

  #endregion
  /// <summary>
  /// Informations complémentaire des données à remplir
  /// </summary>
  [DataContract(Name = "InfoGetData", Namespace = "TelbeZa.DataContract")]
  [KnownType(typeof(InfoGetDonneesExcel))]
  public class InfoGetDonnees
  {
    #region Fields

    [DataMember(Name = "Data")]
    private readonly object[][] _donnees;
    [DataMember(Name = "Columns")]
    private readonly List<string> _colonnes;

    #endregion

    #region Constructeur

    /// <summary>
    /// Initializes a new instance of the <see cref="InfoGetDonnees"/> class.
    /// </summary>
    /// <param name="donnees">
    /// The donnees.
    /// </param>
    public InfoGetDonnees(object[][] donnees)
    {
      _donnees = donnees;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="InfoGetDonnees"/> class.
    /// </summary>
    /// <param name="donnees">
    /// The donnees.
    /// </param>
    public InfoGetDonnees(object[][] donnees, List<string> colonnes)
    {
      _donnees = donnees;
      _colonnes = colonnes;
    }
    #endregion

    #region Properties

    public List<string> Colonnes
    {
      get
      {
        return _colonnes;
      }
    }

    /// <summary>
    /// Gets Donnees
    /// </summary>
    public object[][] Donnees
    {
      get { return _donnees; }
    }

    #endregion
  }

  /// <summary>
  /// Informations complémentaire des données à remplir
  /// </summary>
  [DataContract(Name = "InfoGetDataExcel", Namespace = "TelbeZa.DataContract")]
  public sealed class InfoGetDonneesExcel : InfoGetDonnees
  {
    #region Fields

    [DataMember(Name = "OffsetRow")]
    private readonly int _decallageLigne;
    [DataMember(Name = "OffsetColumn")]
    private readonly int _decallageColonne;
    [DataMember(Name = "CountNamesField")]
    private readonly int _nombreChampZone;
    [DataMember(Name = "IsListing")]
    private readonly bool _isListing;

    #endregion

    #region Constructeur

    /// <summary>
    /// Initializes a new instance of the <see cref="InfoGetDonneesExcel"/> class.
    /// </summary>
    /// <param name="donnees">
    /// The donnees.
    /// </param>
    /// <param name="decallageLigne">
    /// The decallage ligne.
    /// </param>
    /// <param name="decallageColonne">
    /// The decallage colonne.
    /// </param>
    /// <param name="isListing">
    /// The is Listing.
    /// </param>
    /// <param name="nbchampZone">Nombre de champ zone pour le remplissage des informations</param>
    public InfoGetDonneesExcel(object[][] donnees, int decallageLigne, int decallageColonne, bool isListing, int nbchampZone) :
      base(donnees)
    {
      _decallageLigne = decallageLigne;
      _decallageColonne = decallageColonne;
      _isListing = isListing;
      this._nombreChampZone = nbchampZone;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets DecallageLigne
    /// </summary>
    public int DecallageLigne
    {
      get { return _decallageLigne; }
    }

    /// <summary>
    /// Gets DecallageColonne
    /// </summary>
    public int DecallageColonne
    {
      get { return _decallageColonne; }
    }

    /// <summary>
    /// Nombre de champ Zone 
    /// </summary>
    public int NombreChampZone { get { return _nombreChampZone; } }

    /// <summary>
    /// Gets a value indicating whether is listing
    /// </summary>
    public bool IsListing
    {
      get { return _isListing; }
    }

    #endregion
  }
}
