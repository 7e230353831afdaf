namespace ServerCenter.DTO.DashboardIndex
{
	/// <summary>
	/// Distribution entry of the dashboard tree, serialised as JSON with the camelCase names given
	/// in each DataMember.
	/// </summary>
	[System.Runtime.Serialization.DataContract]
	public sealed class DistributionIndexDTO : ElementIndexDTOBase
	{
		/// <summary>
		/// Constructeur
		/// </summary>
		public DistributionIndexDTO()
		{
			// The discriminator is fixed here so a client can tell a distribution from a folder in
			// a mixed "items" list.
			TypeItem = VelmeRex.BI.Classe.DTO.Enum.EnumTypeItemDTO.Distribution;

			// Both lists start empty rather than null, so callers can add to them at once and an
			// empty distribution serialises as empty arrays.
			Createurs = new System.Collections.Generic.List<string>();
			Versions = new System.Collections.Generic.List<VelmeRex.BI.Classe.DTO.DistributionVersionDTO>();
		}

		/// <summary>
		/// Récupère ou définit la description de la distribution
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name = "description")]
		public string Description { get; set; }

		/// <summary>
		/// Récupère ou définit la liste des créateurs
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name = "owners")]
		public System.Collections.Generic.List<string> Createurs { get; set; }

		/// <summary>
		/// Récupère ou définit le type de fichier de la distribution
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name = "fileType")]
		public VelmeRex.BI.Classe.DTO.Enum.EnumFileType FileType { get; set; }

		/// <summary>
		/// Récupère ou définit la liste des versions téléchargées sur le serveur
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name = "versions")]
		public System.Collections.Generic.List<VelmeRex.BI.Classe.DTO.DistributionVersionDTO> Versions { get; set; }
	}
}
