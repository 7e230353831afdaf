namespace ServerCenter.DTO.DashboardIndex
{
	/// <summary>
	/// Common fields of every node in the tree; the concrete class sets TypeItem in its
	/// constructor.
	/// </summary>
	[System.Runtime.Serialization.DataContract]
	public abstract class ElementIndexDTOBase
	{
		#region Properties

		/// <summary>
		/// Récupère ou définit le nom de l'élément
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name = "name")]
		public string Name { get; set; }

		/// <summary>
		/// Récupère ou définit l'id de l'élément
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name = "id")]
		public string Id { get; set; }

		/// <summary>
		/// Récupère ou définit le type de l'élément
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name = "typeItem")]
		public VelmeRex.BI.Classe.DTO.Enum.EnumTypeItemDTO TypeItem { get; set; }

		/// <summary>
		/// Récupère ou définit les informations complémentaires de l'élément
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name = "infoExtension")]
		public VelmeRex.BI.Classe.DTO.CenterInfoExtensionDTO InfoExtension { get; set; }

		/// <summary>
		/// Récupère ou définit si l'élément est en favori
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name = "isFavori")]
		public bool IsFavori { get; set; }

		#endregion Properties
	}
}
