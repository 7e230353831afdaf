/*
 * Each of the four IServiceConsoleCallBack methods passes its arguments unchanged to a static
 * ConsoleSessionRegistry member, so all routing and storage happen there. Project addition and
 * secondary-server state both reach Journaliser overloads, which are chosen by the argument types.
 */
using MyKernel.BI.BI.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyServer.RPC;

/// <summary>
/// Relays console server events to ConsoleSessionRegistry; it holds no state of its own.
/// </summary>
internal sealed class ConsoleCallBack : IServiceConsoleCallBack
{
    public void CallBack_Journaliser(string message)
    {
        ConsoleSessionRegistry.Journaliser(message);
    }

    public void CallBack_AjoutProjet(GroupePersistantBinaire backUp, string nomServ, string nomProj)
    {
        ConsoleSessionRegistry.Journaliser(backUp, nomServ, nomProj);
    }

    public void CallBack_SupprimerProjet(string idProj)
    {
        ConsoleSessionRegistry.SupprimerProjet(idProj);
    }

    public void CallBack_EtatServeurSecondaire(GroupePersistantBinaire backUp, EnumEtatConnexion etatServAct)
    {
        ConsoleSessionRegistry.Journaliser(backUp, etatServAct);
    }
}
