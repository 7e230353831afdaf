/*
 * Folder node of the dashboard index, tagged as a Dossier item by its constructor.
 */
namespace ServerCenter.DTO.DashboardIndex
{
	[System.Runtime.Serialization.DataContract]
	public sealed class DossierIndexDTO : ElementIndexDTOBase
	{
		public DossierIndexDTO()
		{
			TypeItem = VelmeRex.BI.Classe.DTO.Enum.EnumTypeItemDTO.Dossier;
		}

		#region Properties

		/// <summary>
		/// Accepts any index entry, including nested folders; the list itself cannot be replaced.
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name = "items")]
		public System.Collections.Generic.List<ElementIndexDTOBase> Liste { get; } = [];

		#endregion Properties
	}
}
