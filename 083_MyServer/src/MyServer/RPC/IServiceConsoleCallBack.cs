/*
 * Defines the callbacks the server pushes to a console client: log messages, added or removed
 * projects, and secondary server connection state. Every operation is one-way, so the server never
 * waits for a reply.
 */
using MyKernel.BI.BI.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using System.ServiceModel;


namespace MyServer.RPC
{
	public interface IServiceConsoleCallBack
	{
		/// <summary>
		/// Name fixes the operation name on the wire, so the C# method can be renamed without
		/// changing the contract.
		/// </summary>
		[OperationContract(IsOneWay = true, Name = "LogCallback")]
		void CallBack_Journaliser(string message);

		[OperationContract(IsOneWay = true, Name = "AddProjectCallback")]
		void CallBack_AjoutProjet(GroupePersistantBinaire groupe, string nomProjet, string nomFichierPersistance);
		[OperationContract(IsOneWay = true, Name = "RemoveProjectCallback")]
		void CallBack_SupprimerProjet(string nomProjet);

		[OperationContract(IsOneWay = true, Name = "StateSecondServer")]
		void CallBack_EtatServeurSecondaire(GroupePersistantBinaire serveurSecondaire, EnumEtatConnexion etatConnexion);
	}

	public interface IServiceConsoleDeconnexionCallBack: IServiceConsoleCallBack
	{
		void OnFaulted();
	}
}
