using System.ServiceModel;
using MyKernel.BI.Classe;

namespace MyBuilder.Engine.Service
{
	/// <summary>
	/// Interface de retour du service de creation de tableau
	/// </summary>
	public interface IServiceCreationTableauCallBack
	{
		/// <summary>
		/// Retour de progression de la creation du tableau
		/// </summary>
		/// <param name="parametre">Progression de l'execution</param>
		[OperationContract(IsOneWay = true, Name = "CreateReportCallback")]
		void CallBack_CreerTableau(ProgressionExecution parametre);

		/// <summary>
		/// Retour d'annulation de la creation
		/// </summary>
		/// <param name="jetonAnnulation">Jeton d'annulation</param>
		[OperationContract(IsOneWay = true, Name = "ReportCreationCancellationCallback")]
		void CallBack_AnnulationCreation(Jeton jetonAnnulation);
	}
}
