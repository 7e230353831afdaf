using System.Runtime.Serialization;
using MyKernel.BI.BI.Classe;
using GalroVik.FW;

namespace MyBuilder.Engine.Service
{
    /// <summary>
    /// tat de l'avanement du traitement d'un tableau.
    /// </summary>
    [DataContract(IsReference = true, Name = "ExecutionProgress", Namespace = "TelbeZa.DataContract")]
    public sealed class ProgressionExecution
	{
		/// <summary>
		/// Id du libelle de la sous tape en cours d'excution.
		/// </summary>
		[DataMember(Name = "SubStageLabel")]
        private readonly MessageRessource libelleSousEtape;

        /// <summary>
        /// Pourcentage d'avancement de l'excution.
        /// </summary>
        [DataMember(Name = "ProgressValue")]
        private readonly int progression;

		/// <summary>
		/// Indique si on est entrain d'interroger.
		/// </summary>
		[DataMember(Name = "IsQuerying")]
        private readonly bool isRequeteEnCours;

        /// <summary>
        /// Permet d'initialiser la classe.
        /// </summary>
        /// <param name="libelleSousEtape">Id du libelle de la sous tape en cours d'excution.</param>
        /// <param name="progression">Pourcentage d'avancement de l'excution.</param>
        /// <param name="isRequeteEnCours">Indique si on est entrain d'interroger.</param>
        public ProgressionExecution(MessageRessource libelleSousEtape, int progression, bool isRequeteEnCours = false)
		{
			// The fields are readonly and set only here, so an instance never changes once built
			// and can be shared across callbacks.
			this.libelleSousEtape = libelleSousEtape;
			// Stored as given, with no clamping to a 0 to 100 range; senders must keep the
			// percentage in range themselves.
			this.progression = progression;
			// Defaults to false, so progress built without this argument never reports a query in
			// progress.
			this.isRequeteEnCours = isRequeteEnCours;
		}

		#region Accesseurs

		/// <summary>
		/// Id du libelle de la sous tape en cours d'excution.
		/// </summary>
		public MessageRessource LibelleSousEtape
		{
			// These getters expose the private DataMember fields whose wire names differ from the
			// C# names; renaming the fields is harmless, but changing the Name values breaks the
			// contract.
			get { return this.libelleSousEtape; }
		}

		/// <summary>
		/// Pourcentage d'avancement de l'excution.
		/// </summary>
		public int Progression
		{
			get { return this.progression; }
		}

		/// <summary>
		/// Indique si on est entrain d'interroger.
		/// </summary>
		public bool IsRequeteEnCours
		{
			get { return this.isRequeteEnCours; }
		}
		#endregion
	}
}
