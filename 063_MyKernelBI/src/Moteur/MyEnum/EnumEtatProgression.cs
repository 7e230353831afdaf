/*
 * Progress states a run can report, serialized by data contract under English names; members take
 * implicit integers from zero in declared order.
 */
using System.Runtime.Serialization;

namespace MyKernel.BI.Moteur.MyEnum
{
	/// <summary>
	/// Changing an EnumMember value changes the serialized text that peers must match.
	/// </summary>
	[DataContract(Name = "ProgressionState", Namespace = "TelbeZa.DataContract")]
	public enum EnumEtatProgression
	{
		[EnumMember(Value = "Unknown")] Inconnu,
		[EnumMember(Value = "Running")] EnCours,
		[EnumMember(Value = "Completed")] Termine,
		[EnumMember(Value = "Warning")] Probleme,
		[EnumMember(Value = "CompletedWithWarning")] TermineAvecProbleme,
		[EnumMember(Value = "Error")] Erreur,
		[EnumMember(Value = "CompletedWithError")] TermineAvecErreur,
		[EnumMember(Value = "Cancelled")] Annule,
		[EnumMember(Value = "Pause")] EnPause,
		[EnumMember(Value = "Pending")] EnAttente,
		[EnumMember(Value = "PauseMemory")] EnPauseMemoire,
		[EnumMember(Value = "ResourceLimit")] LimitationDesRessourcesPhysiquesDuPC
	}
}
