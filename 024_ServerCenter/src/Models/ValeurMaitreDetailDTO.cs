using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace ServerCenter.Models
{
	/// <summary>
	/// One value passed from the master chart to a detail field.
	/// </summary>
	[DataContract]
	public sealed class ValeurMaitreDetailDTO
	{
		/// <summary>
		/// Crée une instance de la classe <see cref="ValeurMaitreDetailDTO"/>
		/// </summary>
		public ValeurMaitreDetailDTO()
		{
		}

		#region Properties

		/// <summary>
		/// Récupère ou définit l'identifiant du champ du graphique détail
		/// </summary>
		[Required]
		[DataMember(Name = "fieldId")]
		public string ChampId { get; set; }

		/// <summary>
		/// Récupère ou définit la valeur du champ du graphique maître
		/// </summary>
		[DataMember(Name = "value", IsRequired = true)]
		public string Valeur { get; set; }

		#endregion Properties
	}
}
