using MyKernel.BI.BI.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyServer.RPC;

/// <summary>
/// Relays console server events to SessionRegistry2; it holds no state of its own.
/// </summary>
internal sealed class ConsoleCallBack : IServiceConsoleCallBack
{
    public void CallBack_Journaliser(string message)
    {
        SessionRegistry2.Journaliser(message);
    }

    public void CallBack_AjoutProjet(GroupePersistantBinaire backUp, string nomServ, string nomProj)
    {
        // Project additions are routed through the Journaliser overload taking a backup and the
        // server and project names.
        SessionRegistry2.Journaliser(backUp, nomServ, nomProj);
    }

    public void CallBack_SupprimerProjet(string idProj)
    {
        SessionRegistry2.SupprimerProjet(idProj);
    }

    public void CallBack_EtatServeurSecondaire(GroupePersistantBinaire backUp, EnumEtatConnexion etatServAct)
    {
        SessionRegistry2.Journaliser(backUp, etatServAct);
    }
}
