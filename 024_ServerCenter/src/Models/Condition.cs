using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace ServerCenter.Models
{
	/// <summary>
	/// Filter condition sent by the client: an id and the values to match.
	/// </summary>
	[DataContract]
	public sealed class Condition
	{
		/// <summary>
		/// Crée une instance de la classe <see cref="Condition"/>
		/// </summary>
		public Condition()
		{
		}

		#region properties

		/// <summary>
		/// Récupère ou définit l'identifiant de la condition
		/// </summary>
		[Required]
		[DataMember(Name = "conditionId")]
		public string ConditionId { get; set; }

		/// <summary>
		/// Récupère ou définit la valeur de la condition
		/// </summary>
		[Required]
		[DataMember(Name = "values")]
		public System.Collections.Generic.List<object> Values { get; set; }

		#endregion properties
	}
}
