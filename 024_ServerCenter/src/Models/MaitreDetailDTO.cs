using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace ServerCenter.Models
{
	/// <summary>
	/// Request for a master-detail link between a master chart and a detail report.
	/// </summary>
	[DataContract]
	public sealed class MaitreDetailDTO
	{
		/// <summary>
		/// Crée une instance de la classe <see cref="MaitreDetailDTO"/>
		/// </summary>
		public MaitreDetailDTO()
		{
		}

		#region Properties

		/// <summary>
		/// Récupère ou définit l'identifiant du graphique maître détail
		/// </summary>
		[Required]
		[DataMember(Name = "reportId")]
		public string ReportId { get; set; }

		/// <summary>
		/// True pour réinitialiser les champs du document
		/// </summary>
		[Required]
		[DataMember(Name = "reset")]
		public bool Reinitialiser { get; set; }

		/// <summary>
		/// Liste des valeurs nécessaires à la création de la connexion maître détail
		/// </summary>
		[Required]
        [DataMember(Name = "values")]
        public List<ValeurMaitreDetailDTO> Valeurs { get; set; }
		#endregion Properties
	}
}
