namespace MyKernel.BI.BI.Classe
{
  using MyPersistance.FW.Persistance.Classe;

  /// <summary>
  /// The item persistant dico.
  /// </summary>
  public readonly partial struct ItemPersistantDico
  {
    #region Fields

    internal readonly string ItemId;
    internal readonly string ItemName;
    internal readonly GroupePersistantDico Group;

    #endregion

    #region Constructeurs et Destructeurs

    /// <summary>
    /// Initializes a new instance of the <see cref="ItemPersistantDico"/> struct.
    /// </summary>
    /// <param name="idItem">
    /// The id item.
    /// </param>
    /// <param name="nomItem">
    /// The nom item.
    /// </param>
    /// <param name="groupePersistantDico">
    /// le groupe de donnée du'il contient.
    /// </param>
    internal ItemPersistantDico(string idItem, string nomItem, GroupePersistantDico groupePersistantDico)
    {
      ItemId = idItem;
      ItemName = nomItem;
      Group = groupePersistantDico;
    }
    #endregion
  }
}
