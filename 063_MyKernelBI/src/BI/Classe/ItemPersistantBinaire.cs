namespace MyKernel.BI.BI.Classe
{
  using System.Diagnostics;
  using System.Runtime.Serialization;
  using MyPersistance.FW.Persistance.Classe;

  /// <summary>
  /// Item persistant binaire.
  /// </summary>
  [DebuggerDisplay("NomItem = {NomItem}, NomDossier = {NomDossier}")]
  [DataContract(Name = "PersistentItem", Namespace = "TelbeZa.DataContract")]
  public readonly partial struct ItemPersistantBinaire
  {
			/// <summary>
			/// Identifiant de l'item.
			/// </summary>
      [DataMember(Name = "Id")]
      public readonly string IdentifiantItem;

      /// <summary>
      /// Nom de l'item.
      /// </summary>
      [DataMember(Name = "ItemName")]
      public readonly string NomItem;

			/// <summary>
			/// Nom de la dossier.
			/// </summary>
      [DataMember(Name = "FolderName")]
      public readonly string NomDossier;

			/// <summary>
			/// Identifiant du parent.
			/// </summary>
      [DataMember(Name = "ParentId")]
      public readonly string IdParent;

			/// <summary>
			/// Groupe demandé.
			/// </summary>
      [DataMember(Name = "Group")]
      public readonly GroupePersistantBinaire Groupe;

    /// <summary>
    /// Initializes a new instance of the <see cref="ItemPersistantBinaire"/> struct.
    /// </summary>
    /// <param name="identifiantItem">
    /// L'identifiant de l'item.
    /// </param>
    /// <param name="nomItem">
    /// Le nom de l'item.
    /// </param>
    /// <param name="nomdossier">
    /// Le nom de la dossier.
    /// </param>
    /// <param name="idParent">
    /// Le parent de l'item.
    /// </param>
    /// <param name="groupe">
    /// Le groupe demande.
    /// </param>
    public ItemPersistantBinaire(string identifiantItem, string nomItem, string nomdossier, string idParent, GroupePersistantBinaire groupe)
    {
      IdentifiantItem = identifiantItem;
      NomItem = nomItem;
      NomDossier = nomdossier;
      IdParent = idParent;
      Groupe = groupe;
    }
  }
}
