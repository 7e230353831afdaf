/*
 * Reads and writes dashboard files and folders under the configured dashboard directory, and backs
 * up the user-management file. It also forwards audit settings and audit log entries to the log
 * persistence layer. Each dashboard can be stored as up to four files: a base file and a JSO file,
 * each with a plain form and an encrypted form, all named after its id with either an extension or
 * a "_revision" suffix. Most methods rebuild paths from `_Configuration.GetCheminDashboard()`
 * after normalising separators and wrap each file access in a `LockerFichier`. Errors come back as
 * `RetourAvecErreur`, and exceptions are usually logged through `Journal` before being returned.
 */
using System.IO;
using MyException.FW.Classe;
using MyFile.Data.Helper;
using GalroVik.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.Classe;
using MyKernel.BI.Helper;
using MyKernel.BI.Persistance.Helper;
using MyKernel.BI.Persistance.MyEnum;
using MyKernel.BI.Service.Persistance;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Helper;
using MyPersistance.FW.Persistance.Interface;
using System;
using System.Collections.Generic;
using MyKernel.BI.Service.Log;
using MyTranslation.FW;

namespace MyKernel.BI.Service.Persistance;

internal sealed partial class FilePersistenceService : ServicePersistanceMySystemFichierBase
{
    /// <summary>
    /// Builds the dashboard index as a group named `NomVariableHelper.groupe`. A missing dashboard
    /// directory gives an empty group and counts as success. Only an invalid or absent
    /// `CheminMySystem` is rejected up front.
    /// </summary>
    public override RetourAvecErreur<GroupePersistantBinaire> ChargerDashboardIndex()
    {
        // When `CheminMySystem` is null or empty, the message holds only the translated text
        // because nothing is appended to it.
        if (string.IsNullOrEmpty(_Configuration.CheminMySystem) || !MyFile.Data.Helper.DirectoryHelper.IsDossierExiste(_Configuration.CheminMySystem))
            return new RetourAvecErreur<GroupePersistantBinaire>(Traduction.rs_CheminMySystemInvalide + _Configuration.CheminMySystem);

        GroupePersistantDico groupe = new GroupePersistantDico(NomVariableHelper.groupe);

        string chemin = _Configuration.GetCheminDashboard();
        // The dashboard directory is created only when a dashboard is saved, so its absence here
        // means nothing has been saved yet and is not treated as an error.
        if (MyFile.Data.Helper.DirectoryHelper.IsDossierExiste(chemin))
        {
            var retourIndexDashboard = RemplirGroupePersistantIndexFichier(groupe, chemin);
            // On failure the partly filled group is still returned together with the error, so
            // callers may receive some entries alongside the message.
            if (!retourIndexDashboard.IsOperationReussie)
                return RetourAvecErreurHelper.CreateAvecErreur(groupe.ToGroupePersistantBinaire(), retourIndexDashboard.MessageErreur, retourIndexDashboard.DetailErreur);
        }

        return RetourAvecErreurHelper.Create(groupe.ToGroupePersistantBinaire());
    }

    /// <summary>
    /// Merges every dashboard file that exists for `id` and `revision` into one dictionary. The
    /// base file is read as XML and the encrypted base file is read as binary. JSO content goes
    /// into separate `dicJSO` children. Files that are absent are skipped, so a dashboard with no
    /// files yields a dictionary holding only the id.
    /// </summary>
    public override RetourAvecErreur<GroupePersistantBinaire> ChargerDashboard(string id, string nomDossier, int revision, string source)
    {
        try
        {
            // Separators are normalised before `nomDossier` is combined into any path below, so
            // callers may pass either separator style.
            nomDossier = MyFile.Data.Helper.PathHelper.ChangerSeparateurs(nomDossier);

            // Vérification du fichier réseau
            if (string.IsNullOrEmpty(_Configuration.CheminMySystem) || !MyFile.Data.Helper.DirectoryHelper.IsDossierExiste(_Configuration.CheminMySystem))
                return new RetourAvecErreur<GroupePersistantBinaire>(default(GroupePersistantBinaire), false, Traduction.rs_CheminMySystemInvalide);

            GroupePersistantDico dic = new GroupePersistantDico(NomVariableHelper.dico);
            // The id is added first, so it is present even when none of the files below exist.
            dic.AjouterValeur(id, NomVariableHelper.nom);

            // For revision 0 the file name is `id` plus the `mysy` extension. For revision 3 it is
            // `id` + "_3". For any nonzero revision the plain and encrypted suffixes are both
            // "_3", so both paths point to the same file.
            string revisionTxt = revision == 0 ? ExtensionHelper.mysy : "_" + revision;
            string revisionEncTxt = revision == 0 ? ExtensionHelper.mysyenc : "_" + revision;
            string cheminFichier = MyFile.Data.Helper.PathHelper.Combiner(_Configuration.GetCheminDashboard(), nomDossier, id + revisionTxt);
            string cheminFichierEnc = MyFile.Data.Helper.PathHelper.Combiner(_Configuration.GetCheminDashboard(), nomDossier, id + revisionEncTxt);

            // The plain file is read first, and the encrypted content is merged on top of what it
            // loaded.
            if (MyFile.Data.Helper.FileHelper.IsFichierExiste(cheminFichier))
            {
                using (new LockerFichier(cheminFichier, true))
                {
                    // A failed XML load ends the method at once and returns that error; later
                    // files are not read.
                    var retour = ChargerXML(cheminFichier, dic);
                    if (!retour.IsOperationReussie)
                        return new RetourAvecErreur<GroupePersistantBinaire>(retour);
                }
            }

            // The encrypted file is read through `GetStreamCharger` and `ChargerBinaire`. Its
            // result is cast to `GroupePersistantDico`, so any other type throws and lands in the
            // catch below.
            if (MyFile.Data.Helper.FileHelper.IsFichierExiste(cheminFichierEnc))
            {
                using (new LockerFichier(cheminFichierEnc, true))
                {
                    using (var st = GetStreamCharger(cheminFichierEnc))
                    {
                        GroupePersistantDico dicSource = (GroupePersistantDico)ChargerBinaire(st);
                        // Serialising the loaded group to XML and refilling `dic` from it merges
                        // the entries into the existing dictionary rather than replacing it.
                        dic.RemplirFromXML(dicSource.ToStringXML());
                    }
                }
            }

            // The JSO files follow the same naming rule as the base files: an extension for
            // revision 0, otherwise "_revision".
            string revisionJsoTxt = revision == 0 ? ExtensionHelper.mysyjso : "_" + revision;
            string revisionJsoEncTxt = revision == 0 ? ExtensionHelper.mysyjsoenc : "_" + revision;

            string cheminFichierJSO = MyFile.Data.Helper.PathHelper.Combiner(_Configuration.GetCheminDashboard(), nomDossier, id + revisionJsoTxt);
            string cheminFichierJSOEnc = MyFile.Data.Helper.PathHelper.Combiner(_Configuration.GetCheminDashboard(), nomDossier, id + revisionJsoEncTxt);

            // JSO content is kept in its own `dicJSO` child instead of being merged flat, which
            // keeps its keys apart from the base dashboard keys.
            if (MyFile.Data.Helper.FileHelper.IsFichierExiste(cheminFichierJSO))
            {
                using (new LockerFichier(cheminFichier, true))
                {
                    GroupePersistantDico dicJSO = new GroupePersistantDico(NomVariableHelper.dicJSO);
                    var retour = ChargerXML(cheminFichierJSO, dicJSO);
                    if (!retour.IsOperationReussie)
                        return new RetourAvecErreur<GroupePersistantBinaire>(retour);

                    dic.Add(dicJSO);
                }
            }

            // When both JSO forms exist, `dic` receives two `dicJSO` children, one from each file.
            if (MyFile.Data.Helper.FileHelper.IsFichierExiste(cheminFichierJSOEnc))
            {
                using (new LockerFichier(cheminFichier, true))
                {
                    using (var st = GetStreamCharger(cheminFichierJSOEnc))
                    {
                        GroupePersistantDico dicSource = (GroupePersistantDico)ChargerBinaire(st);
                        GroupePersistantDico dicJSO = new GroupePersistantDico(NomVariableHelper.dicJSO);
                        dicJSO.RemplirFromXML(dicSource.ToStringXML());
                        dic.Add(dicJSO);
                    }
                }
            }

            // Success is returned even when no file was found, with a dictionary holding only the
            // id.
            return RetourAvecErreurHelper.Create(dic.ToGroupePersistantBinaire());

        }
        catch (Exception ex)
        {
            // Any exception, including an invalid cast or an I/O error, is logged and returned as
            // an error result instead of being thrown.
            Journal.EcrireException(ex);
            return new RetourAvecErreur<GroupePersistantBinaire>(ex, true);
        }
    }

    /// <summary>
    /// `DecoupeGroupeItem` splits the item into an array that is indexed at 0 and 1. Each part is
    /// saved through the overload with its own extension type. The second part is written only if
    /// the first save succeeded.
    /// </summary>
    public override RetourAvecErreur EnregistrerDashboardLocal(ItemPersistantBinaire itemBinaire, int revision = 0, EnumTypeStockageFichier enumTypeStockage = EnumTypeStockageFichier.XML)
    {
        (ItemPersistantDico itemDashboard, EnumTypeExtentionFichier enumTypeExtention)[] tabitems = DecoupeGroupeItem(itemBinaire, true);

        RetourAvecErreur retour = EnregistrerDashboardLocal(tabitems[0].itemDashboard, tabitems[0].enumTypeExtention, revision, enumTypeStockage);
        if (!retour.IsOperationReussie)
            return retour;

        retour = EnregistrerDashboardLocal(tabitems[1].itemDashboard, tabitems[1].enumTypeExtention, revision, enumTypeStockage);
        if (!retour.IsOperationReussie)
            return retour;

        return RetourAvecErreur.OperationReussie;
    }

    /// <summary>
    /// Makes sure the system directory, the dashboard directory and the
    /// `&lt;NomDossier&gt;/&lt;NomItem&gt;` folder exist, creating any that are missing. It then
    /// replaces the `NomItem` index file in that folder with the XML of `itemBinaire.Groupe`.
    /// </summary>
    public override RetourAvecErreur EnregistrerDashboardDossier(ItemPersistantBinaire itemBinaire, EnumTypeStockageFichier enumTypeStockage = EnumTypeStockageFichier.XML, int revision = 0)
    {
        // `locker` is declared outside the try so the finally block can release it whether the
        // write succeeds or throws. It stays null if a step fails before the lock is created.
        LockerFichier locker = null;
        try
        {
            if (!MyFile.Data.Helper.DirectoryHelper.IsDossierExiste(_Configuration.CheminMySystem))
                MyFile.Data.Helper.DirectoryHelper.CreerDossier(_Configuration.CheminMySystem);

            if (!MyFile.Data.Helper.DirectoryHelper.IsDossierExiste(_Configuration.GetCheminDashboard()))
                MyFile.Data.Helper.DirectoryHelper.CreerDossier(_Configuration.GetCheminDashboard());

            // dossier ou le dashboard doit etre enregistré
            string cheminCombineDossier = MyFile.Data.Helper.PathHelper.Combiner(_Configuration.GetCheminDashboard(), MyFile.Data.Helper.PathHelper.ChangerSeparateurs(itemBinaire.NomDossier), itemBinaire.NomItem);

            if (!MyFile.Data.Helper.DirectoryHelper.IsDossierExiste(cheminCombineDossier))
                MyFile.Data.Helper.DirectoryHelper.CreerDossier(cheminCombineDossier);

            string chemin = MyFile.Data.Helper.PathHelper.Combiner(cheminCombineDossier, itemBinaire.NomItem + ExtensionHelper.mysyindex);

            // The lock is taken before the delete, so it covers both the removal of the old index
            // file and the writing of the new one.
            locker = new LockerFichier(chemin, false);

            // Suppression du fichier si il est existant
            if (MyFile.Data.Helper.FileHelper.IsFichierExiste(chemin))
                MyFile.Data.Helper.FileHelper.SupprimerFichier(chemin);

            // enregistrement dans le répertoire approprié du dashboard
            using (var st = GetStreamEnregistrer(chemin))
                EnregistrerXML(st, itemBinaire.Groupe);

            return RetourAvecErreur.OperationReussie;
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex, true);
        }
        finally
        {
            locker?.Dispose();
        }
    }

    /// <summary>
    /// Deletes the base file and the JSO file for `revision`, then calls itself with `revision - 1`
    /// until it reaches 0. For example, revision 2 deletes the "_2" files, then the "_1" files,
    /// then the files named by extension. The recursion depth equals the revision number.
    /// </summary>
    public override RetourAvecErreur SupprimerDashboard(string id, string nomDossier, string source, Jeton jeton, int revision = 0)
    {
        string cheminFichier;
        try
        {
            nomDossier = MyFile.Data.Helper.PathHelper.ChangerSeparateurs(nomDossier);

            if (string.IsNullOrEmpty(_Configuration.CheminMySystem) || !MyFile.Data.Helper.DirectoryHelper.IsDossierExiste(_Configuration.CheminMySystem))
                return new RetourAvecErreur(false, Traduction.rs_CheminMySystemInvalide);

            string revisionTxt = revision == 0 ? ExtensionHelper.mysy : "_" + revision;

            cheminFichier = MyFile.Data.Helper.PathHelper.Combiner(_Configuration.GetCheminDashboard(), nomDossier, id + revisionTxt);
            // The encrypted name is tried only when the plain file is missing, so each call
            // deletes at most one file from each base/encrypted pair.
            if (!MyFile.Data.Helper.FileHelper.IsFichierExiste(cheminFichier))
            {
                string revisionEncTxt = revision == 0 ? ExtensionHelper.mysyenc : "_" + revision;
                cheminFichier = MyFile.Data.Helper.PathHelper.Combiner(_Configuration.GetCheminDashboard(), nomDossier, id + revisionEncTxt);
            }

            // A file that exists under neither name is skipped silently; that is not an error.
            if (MyFile.Data.Helper.FileHelper.IsFichierExiste(cheminFichier))
            {
                using (new LockerFichier(cheminFichier, false))
                {
                    MyFile.Data.Helper.FileHelper.SupprimerFichier(cheminFichier);
                }
            }

            string revisionJsoTxt = revision == 0 ? ExtensionHelper.mysyjso : "_" + revision;

            cheminFichier = MyFile.Data.Helper.PathHelper.Combiner(_Configuration.GetCheminDashboard(), nomDossier, id + revisionJsoTxt);
            if (!MyFile.Data.Helper.FileHelper.IsFichierExiste(cheminFichier))
            {
                string revisionJsoEncTxt = revision == 0 ? ExtensionHelper.mysyjsoenc : "_" + revision;
                cheminFichier = MyFile.Data.Helper.PathHelper.Combiner(_Configuration.GetCheminDashboard(), nomDossier, id + revisionJsoEncTxt);
            }

            if (MyFile.Data.Helper.FileHelper.IsFichierExiste(cheminFichier))
            {
                using (new LockerFichier(cheminFichier, false))
                {
                    MyFile.Data.Helper.FileHelper.SupprimerFichier(cheminFichier);
                }
            }

            // An error from a lower revision, such as an invalid system path, is passed back as
            // this call's result.
            if (revision > 0)
                return SupprimerDashboard(id, nomDossier, source, jeton, revision - 1);

            return RetourAvecErreur.OperationReussie;
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex, true);
        }
    }

    /// <summary>
    /// Normalises both folder names and forwards them to the overload that has no `Source`
    /// parameter, returning its error unchanged.
    /// </summary>
    public override RetourAvecErreur DeplacerDashboard(string nomDossier, string nouveauNomDossier, string id, string Source, Jeton jeton)
    {
        // Traitement des noms et anti path traversal 
        nomDossier = MyFile.Data.Helper.PathHelper.ChangerSeparateurs(nomDossier);
        nouveauNomDossier = MyFile.Data.Helper.PathHelper.ChangerSeparateurs(nouveauNomDossier);

        // Déplacement
        RetourAvecErreur retourD = DeplacerDashboard(nomDossier, nouveauNomDossier, id, jeton);
        if (retourD != RetourAvecErreur.OperationReussie)
            return retourD;

        return RetourAvecErreur.OperationReussie;
    }

    /// <summary>
    /// Moves a dashboard folder by copying it recursively and then deleting the source. The folder
    /// keeps its last path segment: "A/B" moved to "C" becomes `&lt;dashboards&gt;/C/B`, and moved
    /// to an empty path becomes `&lt;dashboards&gt;/B`.
    /// </summary>
    public override RetourAvecErreur DeplacerDossierDashboard(string cheminDossier, string nouveauCheminDossier, string id, string Source, Jeton jeton)
    {
        // Traitement des noms et anti path traversal 
        cheminDossier = MyFile.Data.Helper.PathHelper.ChangerSeparateurs(cheminDossier);
        nouveauCheminDossier = MyFile.Data.Helper.PathHelper.ChangerSeparateurs(nouveauCheminDossier);

        string spath = MyFile.Data.Helper.PathHelper.Combiner(_Configuration.GetCheminDashboard(), cheminDossier);
        string nomDossier = MyFile.Data.Helper.DirectoryHelper.GetNomDossier(cheminDossier);

        string destination = nouveauCheminDossier.Equals(string.Empty, StringComparison.OrdinalIgnoreCase) ? MyFile.Data.Helper.PathHelper.Combiner(_Configuration.GetCheminDashboard(), nomDossier)
            : MyFile.Data.Helper.PathHelper.Combiner(_Configuration.GetCheminDashboard(), nouveauCheminDossier, nomDossier);

        // A missing source folder gives the "folder not found on server" error and makes no
        // change.
        if (MyFile.Data.Helper.DirectoryHelper.IsDossierExiste(spath))
        {
            // The copy runs before the delete, so a failed copy leaves the source intact. A failed
            // delete after the copy leaves the folder in both places. Exceptions here are returned
            // without being written to `Journal`.
            try
            {
                MyFile.Data.Helper.DirectoryHelper.CopieDossierRecursif(spath, destination);
                MyFile.Data.Helper.DirectoryHelper.SupprimerDossier(spath, true);
            }
            catch (Exception ex)
            {
                return new RetourAvecErreur(ex, false);
            }

            return RetourAvecErreur.OperationReussie;
        }

        return new RetourAvecErreur(false, false, Traduction.rs_DossierIntrouvableServeur);
    }

    /// <summary>
    /// Recursively deletes `&lt;dashboards&gt;/&lt;cheminDossier&gt;/&lt;nomDossier&gt;`. A folder
    /// that does not exist counts as success.
    /// </summary>
    public override RetourAvecErreur SupprimerDashboardDossier(string nomDossier, string cheminDossier, List<string> liste, Jeton jeton, string nomFichier)
    {
        try
        {
            cheminDossier = MyFile.Data.Helper.PathHelper.ChangerSeparateurs(cheminDossier);

            string spath = MyFile.Data.Helper.PathHelper.Combiner(_Configuration.GetCheminDashboard(), cheminDossier, nomDossier);

            if (MyFile.Data.Helper.DirectoryHelper.IsDossierExiste(spath))
                MyFile.Data.Helper.DirectoryHelper.SupprimerDossier(spath, true);

            return RetourAvecErreur.OperationReussie;
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex, true);
        }
    }

    /// <summary>
    /// Renames the folder `nomDossier` under `cheminDossier` to `nouveauNomDossier`. The index file
    /// inside the folder is renamed first, then the whole folder is moved. If the folder does not
    /// exist, nothing changes and success is returned.
    /// </summary>
    protected override RetourAvecErreur RenommerDashboardDossier(string nouveauNomDossier, string nomDossier, string cheminDossier)
    {
        try
        {
            cheminDossier = MyFile.Data.Helper.PathHelper.ChangerSeparateurs(cheminDossier);

            string cheminSource = MyFile.Data.Helper.PathHelper.Combiner(_Configuration.GetCheminDashboard(), cheminDossier);
            // Source and destination start as the same parent directory; each then gets its own
            // folder name appended below.
            string destination = MyFile.Data.Helper.PathHelper.Combiner(_Configuration.GetCheminDashboard(), cheminDossier);

            // Mise à jour du fichier
            if (MyFile.Data.Helper.DirectoryHelper.IsDossierExiste(MyFile.Data.Helper.PathHelper.Combiner(cheminSource, nomDossier)))
            {
                cheminSource = MyFile.Data.Helper.PathHelper.Combiner(cheminSource, nomDossier);
                destination = MyFile.Data.Helper.PathHelper.Combiner(destination, nouveauNomDossier);

                // The index file is renamed while it is still inside the source folder, so the
                // folder move that follows carries it to the destination.
                string sfile = MyFile.Data.Helper.PathHelper.Combiner(cheminSource, nomDossier + ExtensionHelper.mysyindex);
                string nomfile = MyFile.Data.Helper.PathHelper.Combiner(cheminSource, nouveauNomDossier + ExtensionHelper.mysyindex);


                if (MyFile.Data.Helper.FileHelper.IsFichierExiste(sfile))
                    MyFile.Data.Helper.FileHelper.DeplacerFichier(sfile, nomfile);

                MyFile.Data.Helper.DirectoryHelper.DeplacerDossier(cheminSource, destination);
            }

            return RetourAvecErreur.OperationReussie;
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex, true);
        }
    }

    /// <summary>
    /// Renames the four files of a dashboard, taking a separate lock for each. Files that are
    /// missing are skipped, so a partial set of files is still renamed without error. Only the
    /// extension-named files are renamed; "_revision" files keep their names.
    /// </summary>
    protected override RetourAvecErreur RenommerDashboard(string nouveauNomDashboard, string nomDashboard, string dossier)
    {
        try
        {
            // An empty `dossier` means the dashboard sits directly in the dashboard root.
            if (string.IsNullOrEmpty(dossier))
            {
                string sfile = MyFile.Data.Helper.PathHelper.Combiner(_Configuration.GetCheminDashboard(), nomDashboard + ExtensionHelper.mysy);
                string nomfile = MyFile.Data.Helper.PathHelper.Combiner(_Configuration.GetCheminDashboard(), nouveauNomDashboard + ExtensionHelper.mysy);

                using (new LockerFichier(sfile, false))
                {
                    if (MyFile.Data.Helper.FileHelper.IsFichierExiste(sfile))
                        MyFile.Data.Helper.FileHelper.DeplacerFichier(sfile, nomfile);
                }

                string sfileJso = MyFile.Data.Helper.PathHelper.Combiner(_Configuration.GetCheminDashboard(), nomDashboard + ExtensionHelper.mysyjso);
                string nomfileJso = MyFile.Data.Helper.PathHelper.Combiner(_Configuration.GetCheminDashboard(), nouveauNomDashboard + ExtensionHelper.mysyjso);

                using (new LockerFichier(sfileJso, false))
                {
                    if (MyFile.Data.Helper.FileHelper.IsFichierExiste(sfileJso))
                        MyFile.Data.Helper.FileHelper.DeplacerFichier(sfileJso, nomfileJso);
                }

                string sfileEnc = MyFile.Data.Helper.PathHelper.Combiner(_Configuration.GetCheminDashboard(), nomDashboard + ExtensionHelper.mysyenc);
                string nomfileEnc = MyFile.Data.Helper.PathHelper.Combiner(_Configuration.GetCheminDashboard(), nouveauNomDashboard + ExtensionHelper.mysyenc);

                using (new LockerFichier(sfileEnc, false))
                {
                    if (MyFile.Data.Helper.FileHelper.IsFichierExiste(sfileEnc))
                        MyFile.Data.Helper.FileHelper.DeplacerFichier(sfileEnc, nomfileEnc);
                }

                string sfileJsoEnc = MyFile.Data.Helper.PathHelper.Combiner(_Configuration.GetCheminDashboard(), nomDashboard + ExtensionHelper.mysyjsoenc);
                string nomfileJsoEnc = MyFile.Data.Helper.PathHelper.Combiner(_Configuration.GetCheminDashboard(), nouveauNomDashboard + ExtensionHelper.mysyjsoenc);

                using (new LockerFichier(sfileJsoEnc, false))
                {
                    if (MyFile.Data.Helper.FileHelper.IsFichierExiste(sfileJsoEnc))
                        MyFile.Data.Helper.FileHelper.DeplacerFichier(sfileJsoEnc, nomfileJsoEnc);
                }
            }
            else
            {
                // For a subfolder, separators are normalised and the folder is created if missing
                // before any file is moved into it.
                dossier = MyFile.Data.Helper.PathHelper.ChangerSeparateurs(dossier);
                string path = MyFile.Data.Helper.PathHelper.Combiner(_Configuration.GetCheminDashboard(), dossier);

                if (!MyFile.Data.Helper.DirectoryHelper.IsDossierExiste(path))
                    MyFile.Data.Helper.DirectoryHelper.CreerDossier(path);

                string sfile = MyFile.Data.Helper.PathHelper.Combiner(_Configuration.GetCheminDashboard(), dossier, nomDashboard + ExtensionHelper.mysy);
                string nomfile = MyFile.Data.Helper.PathHelper.Combiner(_Configuration.GetCheminDashboard(), dossier, nouveauNomDashboard + ExtensionHelper.mysy);

                using (new LockerFichier(sfile, false))
                {
                    if (MyFile.Data.Helper.FileHelper.IsFichierExiste(sfile))
                        MyFile.Data.Helper.FileHelper.DeplacerFichier(sfile, nomfile);
                }

                string sfileJso = MyFile.Data.Helper.PathHelper.Combiner(_Configuration.GetCheminDashboard(), dossier, nomDashboard + ExtensionHelper.mysyjso);
                string nomfileJso = MyFile.Data.Helper.PathHelper.Combiner(_Configuration.GetCheminDashboard(), dossier, nouveauNomDashboard + ExtensionHelper.mysyjso);

                using (new LockerFichier(sfileJso, false))
                {
                    if (MyFile.Data.Helper.FileHelper.IsFichierExiste(sfileJso))
                        MyFile.Data.Helper.FileHelper.DeplacerFichier(sfileJso, nomfileJso);
                }

                string sfileEnc = MyFile.Data.Helper.PathHelper.Combiner(_Configuration.GetCheminDashboard(), dossier, nomDashboard + ExtensionHelper.mysyenc);
                string nomfileEnc = MyFile.Data.Helper.PathHelper.Combiner(_Configuration.GetCheminDashboard(), dossier, nouveauNomDashboard + ExtensionHelper.mysyenc);

                using (new LockerFichier(sfileEnc, false))
                {
                    if (MyFile.Data.Helper.FileHelper.IsFichierExiste(sfileEnc))
                        MyFile.Data.Helper.FileHelper.DeplacerFichier(sfileEnc, nomfileEnc);
                }

                string sfileJsoEnc = MyFile.Data.Helper.PathHelper.Combiner(_Configuration.GetCheminDashboard(), dossier, nomDashboard + ExtensionHelper.mysyjsoenc);
                string nomfileJsoEnc = MyFile.Data.Helper.PathHelper.Combiner(_Configuration.GetCheminDashboard(), dossier, nouveauNomDashboard + ExtensionHelper.mysyjsoenc);

                using (new LockerFichier(sfileJsoEnc, false))
                {
                    if (MyFile.Data.Helper.FileHelper.IsFichierExiste(sfileJsoEnc))
                        MyFile.Data.Helper.FileHelper.DeplacerFichier(sfileJsoEnc, nomfileJsoEnc);
                }
            }

            return RetourAvecErreur.OperationReussie;
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex, true);
        }

    }

    /// <summary>
    /// Copies the XML user-management file into its own directory under a name stamped with the
    /// local time to the minute. A missing source file gives an error before any copy is attempted.
    /// </summary>
    public override RetourAvecErreur BackUpGestionUtilisateurs()
    {
        string cheminFichierOrigine = _Configuration.GetCheminBinaireUtilisateurs(EnumTypeStockageFichier.XML);

        if (!MyFile.Data.Helper.FileHelper.IsFichierExiste(cheminFichierOrigine))
            return new RetourAvecErreur(false, string.Format(Traduction.rs_FichierNexistePas, cheminFichierOrigine));

        try
        {
            var date = DateTime.Now;
            // The date parts are not zero-padded, so the file names do not sort chronologically as
            // text. Two backups in the same minute map to the same name.
            string cheminFichierDestination = MyFile.Data.Helper.PathHelper.Combiner(Path.GetDirectoryName(cheminFichierOrigine),
                $"BackUP_GestionUtilisateur_{date.Year}_{date.Month}_{date.Day}_{date.Hour}_{date.Minute}.xml");

            // If a backup with this name already exists, the copy is skipped and the call still
            // reports success.
            if (!File.Exists(cheminFichierDestination))
                File.Copy(cheminFichierOrigine, cheminFichierDestination);

            return RetourAvecErreur.OperationReussie;
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            // Unlike most methods here, the exception result is built with the flag set to false.
            return new RetourAvecErreur(ex, false);
        }
    }

    #region AuditLog

    #region ChampsModifies
    /// <summary>
    /// The audit setters and getters in this region each create a log persistence object through
    /// `FabriquePersistanceLog.Fabriquer()` for `CheminMySystem`. They log any failure message and
    /// return the result unchanged.
    /// </summary>
    public override RetourAvecErreur<bool> GetIsAuditActived()
    {
        var retour = FabriquePersistanceLog.Fabriquer().GetIsAuditActived(_Configuration.CheminMySystem);

        if (!retour.IsOperationReussie)
            Journal.EcrireJournal(retour.MessageErreur);

        return retour;
    }

    public override RetourAvecErreur SetIsAuditActived(bool isActive)
    {
        var retour = FabriquePersistanceLog.Fabriquer().SetIsAuditActived(_Configuration.CheminMySystem, isActive);

        if (!retour.IsOperationReussie)
            Journal.EcrireJournal(retour.MessageErreur);

        return retour;
    }

    public override RetourAvecErreur<int> GetAuditDureeConservationEnJours()
    {
        var retour = FabriquePersistanceLog.Fabriquer().GetAuditDureeConservationEnJours(_Configuration.CheminMySystem);

        if (!retour.IsOperationReussie)
            Journal.EcrireJournal(retour.MessageErreur);

        return retour;
    }

    /// <summary>
    /// The value is passed through without a range check here, so whether zero or a negative number
    /// is accepted depends on the log persistence layer.
    /// </summary>
    public override RetourAvecErreur SetAuditDureeConservationEnJours(int dureeEnJours)
    {
        var retour = FabriquePersistanceLog.Fabriquer().SetAuditDureeConservationEnJours(_Configuration.CheminMySystem, dureeEnJours);

        if (!retour.IsOperationReussie)
            Journal.EcrireJournal(retour.MessageErreur);

        return retour;
    }

    /// <summary>
    /// A failed write is only logged, with the number of entries. The caller always receives
    /// `OperationReussie`, so audit failures never stop the calling operation.
    /// </summary>
    public override RetourAvecErreur EnregistrerAuditChamp(List<DetailedFieldLogsDTO> detailedFieldLogsLastest)
    {
        var retour = FabriquePersistanceLog.Fabriquer().EnregistrerAuditChamp(_Configuration.CheminMySystem, detailedFieldLogsLastest);

        if (!retour.IsOperationReussie)
            Journal.EcrireJournal("Erreur lors de l'enregistrement du log de champ pour " + detailedFieldLogsLastest.Count.ToString() + "éléments");

        return RetourAvecErreur.OperationReussie;
    }

    /// <summary>
    /// As for field audits, a failure is logged with the entry count and the method still reports
    /// success.
    /// </summary>
    public override RetourAvecErreur EnregistrerAuditDiffusionProgrammation(List<DetailedDistributionLogsDTO> detailedDistributionLogDTOs)
    {
        var retour = FabriquePersistanceLog.Fabriquer().EnregistrerAuditDiffusionProgrammation(_Configuration.CheminMySystem, detailedDistributionLogDTOs);

        if (!retour.IsOperationReussie)
            Journal.EcrireJournal("Erreur lors de l'enregistrement du distribution pour " + detailedDistributionLogDTOs.Count.ToString() + "éléments");

        return RetourAvecErreur.OperationReussie;
    }

    /// <summary>
    /// Dashboard audit entries follow the same rule: a failure is logged and the caller still
    /// receives success.
    /// </summary>
    public override RetourAvecErreur EnregistrerAuditDashboard(List<DetailedDashboardLogsDTO> detailedDashboardlogs)
    {
        var retour = FabriquePersistanceLog.Fabriquer().EnregistrerAuditDashboard(_Configuration.CheminMySystem, detailedDashboardlogs);

        if (!retour.IsOperationReussie)
            Journal.EcrireJournal("Erreur lors de l'enregistrement du dashboard log pour " + detailedDashboardlogs.Count.ToString() + "éléments");

        return RetourAvecErreur.OperationReussie;
    }

    #endregion

    #endregion

}
