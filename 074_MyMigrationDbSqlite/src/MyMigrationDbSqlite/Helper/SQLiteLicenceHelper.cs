/*
 * Brings the SQLite licence database up to date at startup. VerifierEtatBase asks GetEtatBase for
 * the state of the data file. When the file is missing, it only makes sure the data folder exists.
 * When the stored version parameter is below VersionInfo.MinimumVersion, or cannot be read, it
 * runs MettreBaseDonneeAJour(Version), which applies each version step in ascending order as
 * SQLiteCommand calls on the context's connection. Some steps open their own SerialContext, first
 * back up the file through CopierBase, or chain the numbered helper methods in a fixed order. In
 * every state EF Core Migrate runs last, and the stored version is rewritten once if any step from
 * 1.1.0 upward ran.
 */
using System.Data.SQLite;
using Microsoft.EntityFrameworkCore;
using MyException.FW.Classe;
using GalroVik.FW.Cryptage;
using GalroVik.FW.Helper;
using MyMigrationEntities.Serial;
using MyTranslation.FW;
using MyFile.Data.Helper;

namespace MyMigrationDbSqlite.Helper;

/// <summary>
/// Classe d'encapsulation pour les opérations d'accès aux données.
/// </summary>
public static class SQLiteLicenceHelper
{
    /// <summary>
    /// Result of GetEtatBase: Drix15 when the data file does not exist, Old when the stored version
    /// is below VersionInfo.MinimumVersion or could not be read, Ok otherwise.
    /// </summary>
    private enum UpdateState
    {
        Ok = 0,
        Drix15 = 1,
        Old = 2
    }

    #region Mise à jour BD licences
    /// <summary>
    /// Entry point: dispatches on the state from GetEtatBase, then always applies EF migrations.
    /// For Ok no switch case matches, so only Migrate runs.
    /// </summary>
    public static void VerifierEtatBase()
    {
        Tuple<UpdateState, Version> etatBase = GetEtatBase();
        string repertoire;
        switch (etatBase.Item1)
        {
            case UpdateState.Drix15:
                // For a missing file, only the parent folder of the data path is prepared here;
                // creating the database itself is left to Migrate below.
                repertoire = PathHelper.GetNomDossier(SerialContext.BuildDataPath());
                if (!DirectoryHelper.IsDossierExiste(repertoire))
                    DirectoryHelper.CreerDossierMasqued(repertoire);
                break;
            case UpdateState.Old:
                // Item2 is the version read from the parameters table, or 0.0.0 when reading
                // failed, in which case every version step runs.
                MettreBaseDonneeAJour(etatBase.Item2);
                break;
        }

        // Toujours vérifier (si des migrations EF sont pendantes à l'avenir)
        using SerialContext context = new();
        // Runs after the hand-written SQL steps, so EF migrations apply to the schema those steps
        // produce. Migrate also creates the database when it does not exist yet.
        context.Database.Migrate();
    }

    /// <summary>
    /// Create config parameters for the base
    /// </summary>
    private static void MettreBaseDonneeAJour(SQLiteConnection pConn, bool pLicences)
    {
        // With pLicences true, a suffix is appended to the base table name. In this class the only
        // caller is the 1.3.0 step, which passes true.
        string nomTable = ResourceStrings.agc(1156368920) + (pLicences ? ResourceStrings.agc(1156368906) : string.Empty);
        // The command text joins the table name with six column fragments. Each pair is separated
        // by the same resource fragment that the 1.3.0 step places between Edition and the Active
        // Directory flag.
        string commandText = ResourceStrings.agc(1156369009) + nomTable +
            ResourceStrings.agc(1156368997) + ResourceStrings.agc(1156368978) +
            ResourceStrings.agc(1156370674) + ResourceStrings.agc(1156367801) +
            ResourceStrings.agc(1156370674) + ResourceStrings.agc(1156367768) +
            ResourceStrings.agc(1156370674) + ResourceStrings.agc(1156367843) +
            ResourceStrings.agc(1156370674) + ResourceStrings.agc(1156367810) +
            ResourceStrings.agc(1156370674) + ResourceStrings.agc(1156367659) +
            ResourceStrings.agc(1156370674) + ResourceStrings.agc(1156367622) +
            ResourceStrings.agc(1156370659);
        using var myCommand = new SQLiteCommand(commandText, pConn);
        myCommand.ExecuteNonQuery();
    }

    /// <summary>
    /// Two fixed commands run in order on the given connection. This is the first helper in the
    /// chain run by MettreBaseDonneeAJour10.
    /// </summary>
    private static void MettreBaseDonneeAJour(SQLiteConnection pConn)
    {
        using var myCommand = new SQLiteCommand(ResourceStrings.agc(1156367723), pConn);
        myCommand.ExecuteNonQuery();
        using var myCommand2 = new SQLiteCommand(ResourceStrings.agc(1156368303), pConn);
        myCommand2.ExecuteNonQuery();
    }

    /// <summary>
    /// Single fixed command, run by MettreBaseDonneeAJour10 right after the two-command overload.
    /// </summary>
    private static void MettreBaseDonneeAJour1(SQLiteConnection pConn)
    {
        using var myCommand = new SQLiteCommand(ResourceStrings.agc(1156368380), pConn);
        myCommand.ExecuteNonQuery();
    }

    private static void MettreBaseDonneeAJour2(SQLiteConnection pConn)
    {
        using var myCommand = new SQLiteCommand(ResourceStrings.agc(1156368043), pConn);
        myCommand.ExecuteNonQuery();
    }

    /// <summary>
    /// Runs last in the helper chain of MettreBaseDonneeAJour10, after step 8.
    /// </summary>
    private static void MettreBaseDonneeAJour3(SQLiteConnection pConn)
    {
        using var myCommand = new SQLiteCommand(ResourceStrings.agc(1156366776), pConn);
        myCommand.ExecuteNonQuery();
    }

    /// <summary>
    /// Four commands in order. Besides MettreBaseDonneeAJour10, the 1.1.0 step calls it directly,
    /// so a database below 1.1.0 runs these commands twice when the 1.7.0 step also runs.
    /// </summary>
    private static void MettreBaseDonneeAJour4(SQLiteConnection pConn)
    {
        using var myCommand = new SQLiteCommand(ResourceStrings.agc(1156366697), pConn);
        myCommand.ExecuteNonQuery();
        using var myCommand2 = new SQLiteCommand(ResourceStrings.agc(1156366352), pConn);
        myCommand2.ExecuteNonQuery();
        using var myCommand3 = new SQLiteCommand(ResourceStrings.agc(1156366422), pConn);
        myCommand3.ExecuteNonQuery();
        using var myCommand4 = new SQLiteCommand(ResourceStrings.agc(1156367254), pConn);
        myCommand4.ExecuteNonQuery();
    }

    /// <summary>
    /// Three commands. In MettreBaseDonneeAJour10 it runs before step 4, not in numeric order.
    /// </summary>
    private static void MettreBaseDonneeAJour5(SQLiteConnection pConn)
    {
        using var myCommand = new SQLiteCommand(ResourceStrings.agc(1156367338), pConn);
        myCommand.ExecuteNonQuery();
        using var myCommand2 = new SQLiteCommand(ResourceStrings.agc(1156367067), pConn);
        myCommand2.ExecuteNonQuery();
        using var myCommand3 = new SQLiteCommand(ResourceStrings.agc(1156366894), pConn);
        myCommand3.ExecuteNonQuery();
    }

    /// <summary>
    /// Used only by the below-1.0.0 step. After its two commands, it seeds the parameters table
    /// through a separate SerialContext: the version key gets VersionInfo.MinimumVersion and the
    /// serial key gets the value from NoSerieHelper. Both are saved at once, so the caller's final
    /// version lookup can find the row.
    /// </summary>
    private static void MettreBaseDonneeAJour6(SQLiteConnection pConn)
    {
        using var myCommand = new SQLiteCommand(ResourceStrings.agc(1156366931), pConn);
        myCommand.ExecuteNonQuery();
        using var myCommand2 = new SQLiteCommand(ResourceStrings.agc(1156382207), pConn);
        myCommand2.ExecuteNonQuery();
        using var myContext = new SerialContext();
        myContext.Parametres.Add(new() { Key = ResourceStrings.agc(1156382156), Value = VersionInfo.MinimumVersion.ToString() });
        myContext.Parametres.Add(new() { Key = ResourceStrings.agc(1156382014), Value = NoSerieHelper.GetNoSerie() });
        myContext.SaveChanges();
    }

    /// <summary>
    /// Two fixed commands for the 1.2.0 step.
    /// </summary>
    private static void MettreBaseDonneeAJour7(SQLiteConnection pConn)
    {
        using var myCommand = new SQLiteCommand(ResourceStrings.agc(1156381975), pConn);
        myCommand.ExecuteNonQuery();
        using var myCommand2 = new SQLiteCommand(ResourceStrings.agc(1156381752), pConn);
        myCommand2.ExecuteNonQuery();
    }

    /// <summary>
    /// Single command, called only from MettreBaseDonneeAJour10.
    /// </summary>
    private static void MettreBaseDonneeAJour8(SQLiteConnection pConn)
    {
        using var myCommand = new SQLiteCommand(ResourceStrings.agc(1156381817), pConn);
        myCommand.ExecuteNonQuery();
    }

    /// <summary>
    /// Applies every version step whose threshold is above pLastVersion, in ascending order, so the
    /// steps add up. Example: 1.2.5 skips the 1.0.0, 1.1.0 and 1.2.0 blocks and runs 1.3.0 through
    /// 1.8.0; 0.0.0 runs them all.
    /// </summary>
    private static void MettreBaseDonneeAJour(Version pLastVersion)
    {
        using SerialContext myContext = new();
        // Set by every block from 1.1.0 upward. The stored version is rewritten at the end only
        // when it is true.
        bool hasChanges = false;

        if (pLastVersion < new Version(1, 0, 0))
        {
            // Seeds the version and serial parameters before the extra command. Later blocks read
            // or update those keys.
            MettreBaseDonneeAJour6(myContext.GetConnection());
            using var myCommand = new SQLiteCommand(ResourceStrings.agc(1156382520), myContext.GetConnection());
            myCommand.ExecuteNonQuery();
        }

        if (pLastVersion < new Version(1, 1, 0))
        {
            hasChanges = true;
            MettreBaseDonneeAJour4(myContext.GetConnection());
        }

        if (pLastVersion < new Version(1, 2, 0))
        {
            hasChanges = true;
            MettreBaseDonneeAJour7(myContext.GetConnection());
        }

        if (pLastVersion < new Version(1, 3, 0))
        {
            hasChanges = true;
            // Adds the serial key only when it is absent, since the below-1.0.0 step may already
            // have inserted it. The addition is saved by SaveChanges at the end of this block.
            if (myContext.Parametres.All(pElement => pElement.Key != ResourceStrings.agc(1156382014)))
            {
                myContext.Parametres.Add(new() { Key = ResourceStrings.agc(1156382014), Value = NoSerieHelper.GetNoSerie() });
            }

            MettreBaseDonneeAJour(myContext.GetConnection(), true);
            // The accounts are copied into memory before the next two commands run, so their
            // values are kept whatever those commands change. They are written back below, one
            // command per account.
            List<CompteEF> licences = [.. myContext.Comptes];
            using (var myCommand = new SQLiteCommand(ResourceStrings.agc(1156382547), myContext.GetConnection())) { myCommand.ExecuteNonQuery(); }
            using (var myCommand = new SQLiteCommand(ResourceStrings.agc(1156382536), myContext.GetConnection())) { myCommand.ExecuteNonQuery(); }
            foreach (var licence in licences)
            {
                // Each account's values are concatenated into the command text in this order: Id,
                // CleLicence, NomCompte, Edition as its integer value, IsActiveDirectoryServeur as
                // 1 or 0 (true gives 1), then ActiveDirectory.
                using var myCommand = new SQLiteCommand(ResourceStrings.agc(1156382360) + licence.Id + ResourceStrings.agc(1156382460) + licence.CleLicence +
                    ResourceStrings.agc(1156382460) + licence.NomCompte + ResourceStrings.agc(1156382443) + (int)licence.Edition + ResourceStrings.agc(1156370674) +
                    (licence.IsActiveDirectoryServeur ? 1 : 0) + ResourceStrings.agc(1156382417) + licence.ActiveDirectory + ResourceStrings.agc(1156382431),
                    myContext.GetConnection());
                myCommand.ExecuteNonQuery();
            }

            myContext.SaveChanges();
        }

        if (pLastVersion < new Version(1, 4, 0))
        {
            hasChanges = true;
            // Four fixed commands, run in this order, for the 1.4.0 step.
            using (var myCommand = new SQLiteCommand(ResourceStrings.agc(1156382405), myContext.GetConnection())) { myCommand.ExecuteNonQuery(); }
            using (var myCommand = new SQLiteCommand(ResourceStrings.agc(1156382220), myContext.GetConnection())) { myCommand.ExecuteNonQuery(); }
            using (var myCommand = new SQLiteCommand(ResourceStrings.agc(1156382278), myContext.GetConnection())) { myCommand.ExecuteNonQuery(); }
            using (var myCommand = new SQLiteCommand(ResourceStrings.agc(1156381084), myContext.GetConnection())) { myCommand.ExecuteNonQuery(); }
        }

        if (pLastVersion < new Version(1, 5, 0))
        {
            hasChanges = true;
            using (var myCommand = new SQLiteCommand(ResourceStrings.agc(1156381147), myContext.GetConnection())) { myCommand.ExecuteNonQuery(); }
        }

        if (pLastVersion < new Version(1, 6, 0))
        {
            hasChanges = true;
            using (var myCommand = new SQLiteCommand(ResourceStrings.agc(1156380957), myContext.GetConnection())) { myCommand.ExecuteNonQuery(); }
        }

        if (pLastVersion < new Version(1, 7, 0))
        {
            hasChanges = true;
            // Order matters here. MettreBaseDonneeAJour10 runs first, including its backup;
            // DroPLicenceEtVersion then reads the account rows; the parameterless step runs last.
            // Each opens its own SerialContext while myContext stays open.
            MettreBaseDonneeAJour10();
            DroPLicenceEtVersion();
            MettreBaseDonneeAJour();
        }

        if (pLastVersion < new Version(1, 7))
        {
            hasChanges = true;
        }

        if (pLastVersion < new Version(1, 8, 0))
        {
            // Backs up the file again before its three commands, to the same target path the 1.7.0
            // step uses.
            MettreBaseDonneeAJour9();
            hasChanges = true;
        }

        if (hasChanges)
        {
            // Writes VersionInfo.MinimumVersion to the key GetEtatBase reads, so the next start
            // finds the state Ok. First throws if that key is missing.
            myContext.Parametres.First(pElement => pElement.Key == ResourceStrings.agc(1156382156)).Value = VersionInfo.MinimumVersion.ToString();
            myContext.SaveChanges();
        }
    }

    /// <summary>
    /// Return db version
    /// </summary>
    private static Tuple<UpdateState, Version> GetEtatBase()
    {
        // A missing data file is reported as Drix15 with no version. The caller does not read
        // Item2 in that case.
        if (!FileHelper.IsFichierExiste(SerialContext.BuildDataPath()))
            return Tuple.Create<UpdateState, Version>(UpdateState.Drix15, null!);

        try
        {
            using SerialContext context = new();
            // A missing row (First) or a string that Version cannot parse throws and ends in the
            // catch below.
            Version lastDBVersion = new(context.Parametres.First(pElement => pElement.Key == ResourceStrings.agc(1156382156)).Value);

            // Only a stored version strictly below MinimumVersion counts as Old; an equal or newer
            // one falls through to Ok.
            if (VersionInfo.MinimumVersion > lastDBVersion)
                return Tuple.Create(UpdateState.Old, lastDBVersion);
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            // Any read failure is logged and treated as version 0.0.0, so
            // MettreBaseDonneeAJour(Version) runs every step.
            return Tuple.Create(UpdateState.Old, new Version(0, 0, 0))!;
        }

        return Tuple.Create<UpdateState, Version>(UpdateState.Ok, null!);
    }

    // V1.8.0
    private static void MettreBaseDonneeAJour9()
    {
        // The backup result is discarded, so a missing file does not stop the three commands
        // below.
        _ = CopierBase();
        using (SerialContext myContext = new())
        {
            using var myCommand = new SQLiteCommand(ResourceStrings.agc(1156381000), myContext.GetConnection());
            myCommand.ExecuteNonQuery();
            using var myCommandLog = new SQLiteCommand(ResourceStrings.agc(1156380836), myContext.GetConnection());
            myCommandLog.ExecuteNonQuery();
            using var myCommandInfo = new SQLiteCommand(ResourceStrings.agc(1156380792), myContext.GetConnection());
            myCommandInfo.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// On recupere les info utilisateur dans la base
    /// </summary>
    private static void MettreBaseDonneeAJour10()
    {
        // Backup first; its result is ignored, as in MettreBaseDonneeAJour9.
        _ = CopierBase();
        using SerialContext myContext = new();
        using (var myCommand = new SQLiteCommand(ResourceStrings.agc(1156381576), myContext.GetConnection())) { myCommand.ExecuteNonQuery(); }
        using (var myCommand = new SQLiteCommand(ResourceStrings.agc(1156381656), myContext.GetConnection())) { myCommand.ExecuteNonQuery(); }
        using (var myCommand = new SQLiteCommand(ResourceStrings.agc(1156381480), myContext.GetConnection())) { myCommand.ExecuteNonQuery(); }

        // Helper steps run in this fixed sequence: the overload without a flag, then 1, 2, 5, 4,
        // 8, 3, not numeric order. Keep this sequence when editing.
        MettreBaseDonneeAJour(myContext.GetConnection());
        MettreBaseDonneeAJour1(myContext.GetConnection());
        MettreBaseDonneeAJour2(myContext.GetConnection());
        MettreBaseDonneeAJour5(myContext.GetConnection());
        MettreBaseDonneeAJour4(myContext.GetConnection());
        MettreBaseDonneeAJour8(myContext.GetConnection());
        MettreBaseDonneeAJour3(myContext.GetConnection());

        using (var myCommand = new SQLiteCommand(ResourceStrings.agc(1156381530), myContext.GetConnection())) { myCommand.ExecuteNonQuery(); }
        using (var myCommand = new SQLiteCommand(ResourceStrings.agc(1156381248), myContext.GetConnection())) { myCommand.ExecuteNonQuery(); }
        using (var myCommand = new SQLiteCommand(ResourceStrings.agc(1156379778), myContext.GetConnection())) { myCommand.ExecuteNonQuery(); }
        using (var myCommand = new SQLiteCommand(ResourceStrings.agc(1156379727), myContext.GetConnection())) { myCommand.ExecuteNonQuery(); }
        using (var myCommand = new SQLiteCommand(ResourceStrings.agc(1156380584), myContext.GetConnection())) { myCommand.ExecuteNonQuery(); }

        #region Recupere les infos utilisateur encrypté
        // Recupere les infos utilisateur encrypté
        UserInfoResolver userInfoResolver = new();
        // Each row supplies six columns in order: account name, user name, an auto flag, encrypted
        // info, its key and the Active Directory value.
        using (var myCommandLecture = new SQLiteCommand(ResourceStrings.agc(1156380549), myContext.GetConnection()))
        using (var myReader = myCommandLecture.ExecuteReader())
        {
            while (myReader.Read())
            {
                string nomCompte = myReader[0].ToString()!;
                string userName = myReader[1].ToString()!;
                // The flag is true only when the column text equals one resource value exactly.
                bool auto = myReader[2].ToString() == ResourceStrings.agc(1156380519);
                string infoEncrypte = myReader[3].ToString()!;
                string infoKey = myReader[4].ToString()!;
                string activeDirectory = myReader[5].ToString()!;
                string sid = string.Empty;

                // The sid stays empty unless the result reports success, and that emptiness
                // selects the branch below.
                LdapReturnResult<InfoUtilisateurAdDTO> resultat = userInfoResolver.po(userName, activeDirectory);
                if (resultat.IsOperationReussie) sid = resultat.Retour.Sid!;

                string sql;
                // Three cases build the statement. With a sid found, it uses the re-keyed info and
                // the account name. With no sid and auto set, it uses sid and account name only.
                // Otherwise it uses sid, the re-keyed info and the account name.
                if (!string.IsNullOrEmpty(sid))
                {
                    //Utilisateur local
                    string info = MyDES.Crypter(MyDES.DeCrypter(infoEncrypte, infoKey), userName);
                    sql = ResourceStrings.agc(1156380527) + info + ResourceStrings.agc(1156380338) + nomCompte;
                }
                else if (auto)
                {
                    // Utilisateur autre domaine auto
                    sql = ResourceStrings.agc(1156380326) + sid + ResourceStrings.agc(1156380288) + nomCompte;
                }
                else
                {
                    // Utilisateur autre domaine pas auto
                    string info = MyDES.Crypter(MyDES.DeCrypter(infoEncrypte, infoKey), userName);
                    sql = ResourceStrings.agc(1156380326) + sid + ResourceStrings.agc(1156380405) +
                        info + ResourceStrings.agc(1156380338) + nomCompte;
                }

                // Runs while the reader on the same connection is still open.
                using var myCommand = new SQLiteCommand(sql, myContext.GetConnection());
                myCommand.ExecuteNonQuery();
            }
        }
        #endregion

        myContext.SaveChanges();
    }

    // V1.7.0
    private static void DroPLicenceEtVersion()
    {
        // All accounts are read into a list first (Id from column 0, name from column 1), so the
        // reader is closed before the per-account commands run.
        using var myContext = new SerialContext();
        var listeLicence = new List<(string NomCompte, string Id)>();
        using (var myCommandListe = new SQLiteCommand(ResourceStrings.agc(1156380399), myContext.GetConnection()))
        using (var myReader = myCommandListe.ExecuteReader())
        {
            while (myReader.Read())
                listeLicence.Add((myReader[1].ToString()!, myReader[0].ToString()!));
        }

        foreach (var item in listeLicence)
        {
            // Each of the six names is the account name with spaces turned into underscores, plus
            // a fixed suffix. For example, an account "Poste A" gives "Poste_A" followed by the
            // suffix.
            var nomLicence = item.NomCompte.Replace(' ', '_') + ResourceStrings.agc(1156380223);

            // Built from the name, the account Id and a literal 0, with the same separator and
            // closing fragments as the other five pairs. The second command of each pair reuses
            // the same name.
            var commandText = ResourceStrings.agc(1156380177) + nomLicence + ResourceStrings.agc(1156380242) + item.Id + ResourceStrings.agc(1156370674) + 0 + ResourceStrings.agc(1156370659);
            // The using var declarations in the loop body are disposed at the end of each
            // iteration.
            using var myCommandNomNoyau = new SQLiteCommand(commandText, myContext.GetConnection()); myCommandNomNoyau.ExecuteNonQuery();

            using var myDriveLettre = new SQLiteCommand(ResourceStrings.agc(1156380248) + nomLicence + ResourceStrings.agc(1156370437), myContext.GetConnection()); myDriveLettre.ExecuteNonQuery();

            nomLicence = item.NomCompte.Replace(' ', '_') + ResourceStrings.agc(1156379135);

            commandText = ResourceStrings.agc(1156380177) + nomLicence + ResourceStrings.agc(1156380242) + item.Id + ResourceStrings.agc(1156370674) + 0 + ResourceStrings.agc(1156370659);
            using var myCommandNom = new SQLiteCommand(commandText, myContext.GetConnection()); myCommandNom.ExecuteNonQuery();

            using var myCommandEpxire = new SQLiteCommand(ResourceStrings.agc(1156379088) + nomLicence + ResourceStrings.agc(1156370437), myContext.GetConnection()); myCommandEpxire.ExecuteNonQuery();

            nomLicence = item.NomCompte.Replace(' ', '_') + ResourceStrings.agc(1156378999);

            commandText = ResourceStrings.agc(1156380177) + nomLicence + ResourceStrings.agc(1156380242) + item.Id + ResourceStrings.agc(1156370674) + 0 + ResourceStrings.agc(1156370659);
            using var myCommandVersion = new SQLiteCommand(commandText, myContext.GetConnection()); myCommandVersion.ExecuteNonQuery();

            using var myCommandVersion2 = new SQLiteCommand(ResourceStrings.agc(1156378984) + nomLicence + ResourceStrings.agc(1156370437), myContext.GetConnection()); myCommandVersion2.ExecuteNonQuery();

            nomLicence = item.NomCompte.Replace(' ', '_') + ResourceStrings.agc(1156378767);

            commandText = ResourceStrings.agc(1156380177) + nomLicence + ResourceStrings.agc(1156380242) + item.Id + ResourceStrings.agc(1156370674) + 0 + ResourceStrings.agc(1156370659);
            using var myCommandAjout4 = new SQLiteCommand(commandText, myContext.GetConnection()); myCommandAjout4.ExecuteNonQuery();

            using var myCommandMaj4 = new SQLiteCommand(ResourceStrings.agc(1156378858) + nomLicence + ResourceStrings.agc(1156370437), myContext.GetConnection()); myCommandMaj4.ExecuteNonQuery();

            nomLicence = item.NomCompte.Replace(' ', '_') + ResourceStrings.agc(1156378633);

            commandText = ResourceStrings.agc(1156380177) + nomLicence + ResourceStrings.agc(1156380242) + item.Id + ResourceStrings.agc(1156370674) + 0 + ResourceStrings.agc(1156370659);
            using var myCommandAjout5 = new SQLiteCommand(commandText, myContext.GetConnection()); myCommandAjout5.ExecuteNonQuery();

            using var myCommandMaj5 = new SQLiteCommand(ResourceStrings.agc(1156378727) + nomLicence + ResourceStrings.agc(1156370437), myContext.GetConnection()); myCommandMaj5.ExecuteNonQuery();

            nomLicence = item.NomCompte.Replace(' ', '_') + ResourceStrings.agc(1156379530);

            commandText = ResourceStrings.agc(1156380177) + nomLicence + ResourceStrings.agc(1156380242) + item.Id + ResourceStrings.agc(1156370674) + 0 + ResourceStrings.agc(1156370659);
            using var myCommandAjout6 = new SQLiteCommand(commandText, myContext.GetConnection()); myCommandAjout6.ExecuteNonQuery();

            using var myCommandMaj6 = new SQLiteCommand(ResourceStrings.agc(1156379616) + nomLicence + ResourceStrings.agc(1156370437), myContext.GetConnection()); myCommandMaj6.ExecuteNonQuery();
        }

        // Two fixed commands after the loop. They run even when no account rows were read.
        using var myCommandModele = new SQLiteCommand(ResourceStrings.agc(1156379399), myContext.GetConnection()); myCommandModele.ExecuteNonQuery();
        using var myCommandVersion1 = new SQLiteCommand(ResourceStrings.agc(1156379192), myContext.GetConnection()); myCommandVersion1.ExecuteNonQuery();
    }

    // V1.7
    private static void MettreBaseDonneeAJour()
    {
        using SerialContext myContext = new();
        // Single command, run after DroPLicenceEtVersion in the 1.7.0 block.
        using (var myCommandLog = new SQLiteCommand(ResourceStrings.agc(1156378064), myContext.GetConnection())) { myCommandLog.ExecuteNonQuery(); }
    }

    /// <summary>
    /// Copies the data file into a folder under app data, creating the folder when missing. Returns
    /// a failure with a translated message when there is no file to copy.
    /// </summary>
    private static RetourAvecErreur CopierBase()
    {
        if (!FileHelper.IsFichierExiste(SerialContext.BuildDataPath()))
            return new(false, Traduction.rs_BDDLicencesIntrouvable);

        // Sauvegarde de l'ancien fichier
        var repertoire = PathHelper.Combiner(AppDataHelper.GetCheminAppData(true), ResourceStrings.agc(1156369240));
        if (!DirectoryHelper.IsDossierExiste(repertoire))
            DirectoryHelper.CreerDossier(repertoire);

        // Both callers copy to this same target path.
        FileHelper.CopierFichier(SerialContext.BuildDataPath(), PathHelper.Combiner(repertoire, ResourceStrings.agc(1156378556)), true);
        return RetourAvecErreur.OperationReussie;
    }
    #endregion
}
