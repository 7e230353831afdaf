/*
 * An IServiceConsoleCallBack whose four callbacks all do nothing, so every notification the server
 * pushes to the console is dropped.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Service;
using MyPersistance.FW.Persistance.Classe;
using TelbeZa.RPC;

namespace MyServer.RPC.ServiceConsole;

/// <summary>
/// It has no fields, so one instance can be shared by several clients.
/// </summary>
public sealed class ServiceConsoleCallbackBouchon : IServiceConsoleCallBack
{
    public void CallBack_Journaliser(string message)
    {
    }


    public void CallBack_AjoutProjet(GroupePersistantBinaire groupe, string nomProjet, string nomFichierPersistance)
    {
    }

    public void CallBack_SupprimerProjet(string nomProjet)
    {
    }

    public void CallBack_EtatServeurSecondaire(GroupePersistantBinaire serveurSecondaire, EnumEtatConnexion etatConnexion)
    {
    }
}
