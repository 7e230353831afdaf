using GalroVik.FW.Classe;
using MyKernel.RPC.Client.Converters;
using MyIdentity.Service.Converters;
using MyPersistance.FW.Persistance.Classe;
using MyTranslation.FW;
using TelbeZa.RPC;
using Jeton = MyKernel.BI.Classe.Jeton;

/// <summary>
/// A mapping table changed by a session: refused while another session holds the mapping tables, else announced to the
/// project's other sessions; and the FTP servers that a session saved, announced the same way.
/// </summary>
internal static partial class PersistanceSessionRegistry
{
    internal static void VerifierSiTableEstVerrouille(string nomTable, Jeton jeton)
    {
        VerifierTablesLibres(jeton);
        Notifier(jeton, new CallBackResponsePersistanceMySystem { SupprimerTableCorrespondance = new CallBack_SupprimerTableCorrespondanceProto { NomTableCorresp = nomTable ?? string.Empty } });
    }

    internal static void VerifierSiTableEstVerrouille(string nomTable, GroupePersistantBinaire groupe, Jeton jeton)
    {
        VerifierTablesLibres(jeton);
        Notifier(jeton, new CallBackResponsePersistanceMySystem { AjouterTableCorrespondance = new CallBack_TableCorrespondanceProto { TableNom = nomTable ?? string.Empty, Groupe = groupe.ToProto() } });
    }

    internal static void VerifierSiTableEstVerrouille(string ancienNom, string nouveauNom, Jeton jeton)
    {
        VerifierTablesLibres(jeton);
        Notifier(jeton, new CallBackResponsePersistanceMySystem { RenommerTableCorrespondance = new CallBack_RenommerTableCorrespondanceProto { AncienNom = ancienNom ?? string.Empty, NouveauNom = nouveauNom ?? string.Empty } });
    }

    private static void VerifierTablesLibres(Jeton jeton)
    {
        var (verrouille, detenteur) = IsTablesCorrespondancesVerrouilled();
        if (verrouille && !EstMemeSession(detenteur, jeton))
            throw new System.InvalidOperationException(string.Format(Traduction.rs_TableCorrespondanceVerrouillePar0, detenteur?.NomUtilisateur));
    }

    internal static void EnregistrerServeursFTP(GroupePersistantList serveurs, CleSession cleSession) =>
        NotifierDepuis(cleSession, jeton => new CallBackResponsePersistanceMySystem { EnregistrerServeursFTP = new CallBack_GroupeJetonProto { Groupe = serveurs.ToGroupePersistantBinaire().ToProto(), Jeton = jeton.ToProto() } });
}

internal static partial class PersistanceSessionRegistry
{
    /// <summary>
    /// A mapping table that a session saved, announced to the project's other sessions.
    /// </summary>
    internal static void EnregistrerTableAutresUsers(string nomTable, GroupePersistantBinaire groupe, Jeton jeton) =>
        Notifier(jeton, new CallBackResponsePersistanceMySystem { EnregistrerTableCorrespondance = new CallBack_TableCorrespondanceProto { TableNom = nomTable ?? string.Empty, Groupe = groupe.ToProto() } });
}

/// <summary>
/// The names under which the server announces a saved item to its served project (ProjetServeur.OnEnregistrerItem).
/// </summary>
internal static class CacheClient
{
    internal static class NomVariable
    {
        internal const string TableCorrespondance = nameof(TableCorrespondance);
    }
}

internal static partial class PersistanceSessionRegistry
{
    /// <summary>
    /// The OAuth tokens that a session saved, announced to the project's other sessions (they reload them).
    /// </summary>
    internal static void EnregistrerTokensOAuth(CleSession cleSession) =>
        NotifierDepuis(cleSession, new CallBackResponsePersistanceMySystem { EnregistrerTokensOAuth = new Empty() });
}
