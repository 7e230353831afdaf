/*
 * Carries a machine's available CPU and memory as two floats in a serializable data contract. The
 * values are set only through the constructor and read back through the two properties.
 */
#region Using Directives

using System.Runtime.Serialization;

#endregion

namespace MyKernel.BI.BI.Classe
{
	/// <summary>
	/// Contient la disponibilité d'une machine en CPU et Mémoire
	/// </summary>
	[DataContract(Name = "Disponibilite", Namespace = "TelbeZa.DataContract")]
	public sealed class Disponibilite
	{
		#region Members

		[DataMember]
		private readonly float cpu;

		[DataMember]
		private readonly float memoire;

		#endregion

		#region Constructeurs

		/// <summary>
		/// Leaves both values at 0.
		/// </summary>
		public Disponibilite()
		{
		}

		public Disponibilite(float cpu, float memoire)
		{
			this.cpu = cpu;
			this.memoire = memoire;
		}

		#endregion

		#region Properties

		public float CPUDisponible => cpu;
		public float MemoireDisponible => memoire;

		#endregion
	}
}
