/*
 * Loads users and groups from the XML and binary storage files under the configured system folder.
 * Each public method first checks that the configuration and its folder exist. It then takes a
 * LockerFichier on the file it reads and walks the records with an XmlReader, passing each element
 * to LireGroupeXML and stopping at the first record that fails to parse. Matching records are
 * converted with ToGroupePersistantBinaire and returned inside a RetourAvecErreur. An XmlException
 * is logged with the file path and returned as an error result, and the two single-record loaders
 * also log and wrap any other exception.
 */
using MyException.FW;
using MyException.FW.Classe;
using MyException.FW.Helper;
using MyCore.FW.Helper;
using MyFile.Data.Helper;
using GalroVik.FW.Helper;
using MyIdentity.BI.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.Classe;
using MyKernel.BI.Helper;
using MyKernel.BI.Interface;
using MyKernel.BI.Persistance;
using MyKernel.BI.Persistance.Helper;
using MyKernel.BI.Persistance.MyEnum;
using MyKernel.BI.Service.Persistance;
using MyPersistance.FW.Persistance.Classe;
using MyTranslation.FW;
using System.Collections.Concurrent;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using KellermanSoftware.CompareNetObjects;
using FileHelper = MyFile.Data.Helper.FileHelper;

namespace MyKernel.BI.Service.Persistance;

/// <summary>
/// Classe qui gère la persistance des données du système.
/// </summary>
internal sealed partial class FilePersistenceService : ServicePersistanceMySystemFichierBase
{
    /// <summary>
    /// Permet de charger un <see cref="GroupePersistantDicoBase" /> à partir du login.
    /// </summary>
    /// <param name="login">Le login de l'utilisateur.</param>
    /// <param name="aChargerAssociation">Charger les associations.</param>
    /// <param name="aChargerTous"><c>true</c> pour chercher dans le fichier des utilisateurs ; sinon, <c>false</c>.</param>
    /// <param name="aCaseSensitif">Indique si la comparaison est sensible à la casse.</param>
    /// <param name="isModeTest">Indique si le mode est un test.</param>
    /// <returns>L'utilisateur.</returns>
    public override RetourAvecErreur<GroupePersistantBinaire> ChargerUtilisateurOuGroupe(string login, bool aChargerAssociation, bool aChargerTous, bool aCaseSensitif, bool isModeTest)
    {
        // Declared outside the try so the XmlException handler can name the file that failed; it
        // is still null if the error comes before a path is chosen.
        string chemin = null;
        List<GroupePersistantDico> toutLesUtilisateurs;

        try
        {
            // The configuration and its folder must both exist; otherwise a configuration error
            // with a default value is returned before any file is opened.
            if (string.IsNullOrEmpty(_Configuration?.CheminMySystem)
                || !DirectoryHelper.IsDossierExiste(_Configuration.CheminMySystem))
            {
                return new(MyTranslation.FW.Traduction.rs_ConfigurationIncorrectOuIncomplete, default);
            }

            // When aChargerTous is true, the user file is searched as a sequence of Dico elements;
            // otherwise the XML storage file is searched as a sequence of Groupe elements.
            if (aChargerTous)
            {
                chemin = _Configuration.GetCheminFichierUtilisateur();

                if (!FileHelper.IsFichierExiste(chemin))
                {
                    return new(string.Format(MyTranslation.FW.Traduction.rs_FichierNexistePas, chemin), default);
                }

                using LockerFichier verrou = new(chemin, true);
                // The lock declared just above lasts to the end of this branch, so it also covers
                // the second full read of the same path made by LireTousDicoXML.
                using (StreamReader fileReader = new(chemin, true))
                using (XmlReader reader = XmlReader.Create(fileReader))
                {
                    // Puts the reader on the first Dico element; the do-while then uses
                    // ReadToNextSibling to visit each following Dico at the same depth.
                    reader.ReadToDescendant(WordingEnum.Dico.ToString());

                    // Every record read is kept, matching or not.
                    toutLesUtilisateurs = [];
                    do
                    {
                        // A record that fails to parse ends the whole search, and its error is
                        // returned retyped to the method's result type.
                        RetourAvecErreur<GroupePersistantDico> resultat = LireGroupeXML(reader, WordingEnum.Dico.ToString());

                        if (!resultat.TryGetRetour(out GroupePersistantDico? groupe))
                        {
                            return resultat.ToRetour<GroupePersistantBinaire>();
                        }
                        toutLesUtilisateurs.Add(groupe);

                        // The flag picks the key: when true, login is compared with the pseudo
                        // property; when false, it is compared with the group guid, which defaults
                        // to an empty string when the property is absent.
                        bool egal = aCaseSensitif
                            ? string.Equals(login, groupe.GetPropriete(WordingService.ProprieteNom_Pseudo, WordingService.ProprieteNom_Pseudo, string.Empty), StringComparison.OrdinalIgnoreCase)
                            : groupe.GetPropriete(WordingService.ProprieteNom_Groupe_Guid, string.Empty) == login;

                        if (egal)
                        {
                            // Builds the ancestor chain of the matched record. Example: if user U
                            // has parent A, and A has parent B with no parent, then groupeAssocie
                            // receives A's data and then B's data, in that order.
                            if (aChargerAssociation)
                            {
                                // The file is read again in full so that a parent is found
                                // whatever its position relative to the matched record; an error
                                // from that read aborts the method.
                                RetourAvecErreur<List<GroupePersistantDico>> tous = LireTousDicoXML(chemin);
                                if (!tous.TryGetRetour(out List<GroupePersistantDico>? tousLesGroupes))
                                {
                                    return tous.ToRetour<GroupePersistantBinaire>();
                                }
                                string? guidGroupeActuel = null;
                                GroupePersistantDico? group = groupe;
                                GroupePersistantList groupeAssocie = new(WordingService.GroupeNom_Utilisateur_Groupe);
                                do
                                {
                                    if (group != null)
                                    {
                                        // Each step reads the parent guid of the current record;
                                        // an empty value ends the walk.
                                        guidGroupeActuel = group.GetPropriete(WordingService.ProprieteNom_Groupe_GroupePere, string.Empty);
                                        if (!string.IsNullOrEmpty(guidGroupeActuel))
                                        {
                                            // The parent is searched among every record of the
                                            // file, wherever it appears.
                                            group = tousLesGroupes.FirstOrDefault(g => string.Equals(g.GetPropriete(WordingService.ProprieteNom_Groupe_Guid, string.Empty), guidGroupeActuel));
                                            // When no record carries the parent guid, group
                                            // becomes null and the loop stops, keeping the part of
                                            // the chain already collected.
                                            if (group != null)
                                            {
                                                // Only the Utilisateur_Groupe data of each ancestor
                                                // is copied, not the whole record.
                                                groupeAssocie.Add(group.GetDonnee(WordingService.GroupeNom_Utilisateur_Groupe, WordingService.CleGroupeList_Utilisateur_Groupe));
                                            }
                                        }
                                    }
                                }
                                while (group != null && !string.IsNullOrEmpty(guidGroupeActuel));

                                // The chain is attached to the matched record before it is
                                // converted, so it is part of the returned value.
                                groupe.Add(groupeAssocie);
                            }

                            // In test mode an active matching record is skipped. The continue goes
                            // to the while condition, so the scan moves to the next Dico and a
                            // later record can still match.
                            if (isModeTest && GestionUtilisateursHelper.IsGroupeActive(groupe))
                            {
                                continue;
                            }

                            // The first matching record that is not skipped is returned, and the
                            // rest of the file is not read.
                            return resultat.ToRetour(groupe.ToGroupePersistantBinaire());
                        }
                    }
                    while (reader.ReadToNextSibling(WordingEnum.Dico.ToString()));
                }
                // Reaching this point means no record matched, or every match was skipped in test
                // mode; both cases are reported as an incorrect login or password.
                return new(MyTranslation.FW.Traduction.rs_LoginMdpIncorrect, default);
            }

            // If the XML storage file is missing but the binary one exists, an exception is
            // thrown; the general handler below logs it and returns it as an error result. If
            // neither file exists, a file-not-found error is returned.
            if (!FileHelper.IsFichierExiste(_Configuration.GetCheminFichier(EnumTypeStockageFichier.XML)))
            {
                if (FileHelper.IsFichierExiste(_Configuration.GetCheminFichier(EnumTypeStockageFichier.Binaire)))
                {
                    throw new MyCore.FW.Classe.InterneException($"Impossible d'utiliser le mode de sécurité 0 avec le type de sotcage 1.");
                }
                return new(string.Format(MyTranslation.FW.Traduction.rs_FichierNexistePas, _Configuration.GetCheminFichier(EnumTypeStockageFichier.XML)), default);
            }

            chemin = _Configuration.GetCheminFichier(EnumTypeStockageFichier.XML);
            using LockerFichier verrou2 = new(chemin, true);

            // The XML storage file is searched for the first Groupe element that matches.
            using (XmlReader reader = XmlReader.Create(chemin))
            {
                reader.ReadToDescendant(WordingEnum.Groupe.ToString());

                do
                {
                    RetourAvecErreur<GroupePersistantDico> resultat = LireGroupeXML(reader, WordingEnum.Groupe.ToString());
                    if (!resultat.TryGetRetour(out GroupePersistantDico? groupe))
                    {
                        return resultat.ToRetour<GroupePersistantBinaire>();
                    }

                    // When true, the pseudo property must be present and is cast to
                    // ProprieteString before comparing. When false, login may equal the guid, the
                    // LOGIN property or the certificate entry, and any of the three is enough.
                    bool egal = aCaseSensitif
                        ? groupe.Contains(WordingService.ProprieteNom_Pseudo) && string.Equals(((ProprieteString)groupe[WordingService.ProprieteNom_Pseudo])!.Valeur, login, StringComparison.OrdinalIgnoreCase)
                        : (groupe.GetPropriete(WordingService.ProprieteNom_Groupe_Guid, string.Empty) == login
                                || groupe.GetPropriete(WordingService.ProprieteNom_Groupe_LOGIN, string.Empty) == login
                                || groupe.GetPropriete(WordingService.GroupeNom_Certificat, string.Empty) == login);
                    if (egal)
                    {
                        return resultat.ToRetour(groupe.ToGroupePersistantBinaire());
                    }
                }
                while (reader.ReadToNextSibling(WordingEnum.Groupe.ToString()));
            }

            // Outside test mode the file is reopened and scanned once more from the start. In this
            // pass egal can become true only when aCaseSensitif is true.
            if (!isModeTest)
            {
                using (XmlReader reader = XmlReader.Create(chemin))
                {
                    reader.ReadToDescendant(WordingEnum.Groupe.ToString());
                    do
                    {
                        RetourAvecErreur<GroupePersistantDico> resultat = LireGroupeXML(reader, WordingEnum.Groupe.ToString());
                        if (!resultat.IsOperationReussie)
                        {
                            return resultat.ToRetour<GroupePersistantBinaire>();
                        }

                        bool egal = false;
                        if (aCaseSensitif)
                        {
                            egal = resultat.Retour.Contains(WordingService.ProprieteNom_Pseudo) && string.Equals(((ProprieteString)resultat.Retour[WordingService.ProprieteNom_Pseudo])!.Valeur, login, StringComparison.OrdinalIgnoreCase);
                        }
                        if (egal)
                        {
                            return resultat.ToRetour(resultat.Retour.ToGroupePersistantBinaire());
                        }
                    }
                    while (reader.ReadToNextSibling(WordingEnum.Groupe.ToString()));
                }
            }

            // Neither scan produced a match.
            return new(MyTranslation.FW.Traduction.rs_LoginMdpIncorrect, default);
        }
        catch (XmlException xe)
        {
            Journal.EcrireException(xe, string.Format(MyTranslation.FW.Traduction.rs_ImpossibleOuvrirFichier, chemin));
            return new(new RetourAvecErreur(false, string.Format(MyTranslation.FW.Traduction.rs_ImpossibleOuvrirFichier, chemin), xe.Message));
        }
        catch (Exception ex)
        {
            // Every other exception is logged and returned wrapped, including the one thrown when
            // only the binary storage exists and a failed cast of the pseudo property.
            Journal.EcrireException(ex);
            return new(ex);
        }
    }

    /// <summary>
    /// Permet de charger des groupes à partir des logins ou du login
    /// des utilisateurs.
    /// </summary>
    /// <param name="logins">La liste des logins.</param>
    /// <param name="guidsGroupe">Les guids des groupes.</param>
    /// <param name="isModeTest">Indique si le mode est un test.</param>
    /// <returns>Les utilisateurs.</returns>
    public override RetourAvecErreur<List<GroupePersistantBinaire>> ChargerGroupes(List<string> logins, List<string> guidsGroupe, bool isModeTest)
    {
        // Same precondition as the single-record loader: the configuration and its folder must
        // exist.
        if (string.IsNullOrEmpty(_Configuration?.CheminMySystem)
            || !DirectoryHelper.IsDossierExiste(_Configuration.CheminMySystem))
        {
            return new(MyTranslation.FW.Traduction.rs_ConfigurationIncorrectOuIncomplete, default);
        }

        // The XML storage file must exist even outside test mode, where the final result comes
        // from the binary file.
        if (!FileHelper.IsFichierExiste(_Configuration.GetCheminFichier(EnumTypeStockageFichier.XML)))
        {
            return new(string.Format(MyTranslation.FW.Traduction.rs_FichierNexistePas, _Configuration.GetCheminFichier(EnumTypeStockageFichier.XML)), default);
        }

        List<GroupePersistantBinaire> utilisateurs;
        GroupePersistantDico groupe;
        string cheminFichierGroupeBinaire;
        // Both paths are resolved before the try blocks so that each XmlException handler can name
        // the file it was reading.
        string cheminFichierXML = _Configuration.GetCheminFichier(EnumTypeStockageFichier.XML)!;
        cheminFichierGroupeBinaire = _Configuration.GetCheminFichier(EnumTypeStockageFichier.Binaire)!;

        // Results from both passes accumulate here, but the binary pass clears it first.
        utilisateurs = [];
        // Only XmlException is caught here. Any other exception reaches the caller, for example
        // Intersect being given a null logins list when a record has a parent list.
        try
        {
            using LockerFichier verrou = new(cheminFichierXML, true);
            using (XmlReader reader = XmlReader.Create(cheminFichierXML))
            {
                // If the file has no Groupe element, the loop is skipped and this pass adds
                // nothing.
                if (reader.ReadToDescendant(WordingEnum.Groupe.ToString()))
                {
                    do
                    {
                        RetourAvecErreur<GroupePersistantDico> resultat = LireGroupeXML(reader, WordingEnum.Groupe.ToString());

                        if (!resultat.TryGetRetour(out groupe))
                        {
                            return resultat.ToRetour<List<GroupePersistantBinaire>>();
                        }

                        #region Groupe all users

                        // In test mode, three shortcuts add a record and move on: its pseudo
                        // equals one of the two version values, its LOGIN property is in
                        // guidsGroupe, or its guid is in guidsGroupe. Each continue goes straight
                        // to ReadToNextSibling.
                        if (isModeTest)
                        {
                            if ((groupe.GetPropriete(WordingService.ProprieteNom_Pseudo, string.Empty)).IsIn(WordingService.ValeurVersion_Actuelle, WordingService.ValeurVersion_V1))
                            {
                                utilisateurs.Add(groupe.ToGroupePersistantBinaire());
                                continue;
                            }

                            // A null guidsGroupe skips both guid checks, leaving only the
                            // parent-list test below.
                            if (guidsGroupe != null)
                            {
                                string guid = groupe.GetPropriete(WordingService.ProprieteNom_Groupe_LOGIN, string.Empty);
                                if (!string.IsNullOrEmpty(guid))
                                {
                                    if (guidsGroupe.Contains(guid))
                                    {
                                        utilisateurs.Add(groupe.ToGroupePersistantBinaire());
                                        continue;
                                    }
                                }

                                guid = groupe.GetPropriete(WordingService.ProprieteNom_Groupe_Guid, string.Empty);
                                if (!string.IsNullOrEmpty(guid))
                                {
                                    if (guidsGroupe.Contains(guid))
                                    {
                                        utilisateurs.Add(groupe.ToGroupePersistantBinaire());
                                        continue;
                                    }
                                }
                            }
                        }
                        #endregion

                        // A record without a parent list gets null here and is never added by this
                        // test.
                        List<string>? guidsGroupes = groupe.GetList(WordingService.ProprieteNom_Groupe_GroupePere, null);

                        // The comparison ignores case. Example: logins ["alice"] and the parent
                        // list ["ALICE", "x"] intersect, so the record is added.
                        if (guidsGroupes != null && guidsGroupes.Intersect(logins, StringComparer.OrdinalIgnoreCase).Any())
                        {
                            // Adding the record's guid to the caller's guidsGroupe links the two
                            // passes, because the binary pass keeps only records whose guid is in
                            // that list. The caller also sees the added entries.
                            guidsGroupe?.AddIfNotContains(groupe.GetPropriete(WordingService.ProprieteNom_Groupe_Guid, string.Empty));
                            utilisateurs.Add(groupe.ToGroupePersistantBinaire());
                        }
                    }
                    while (reader.ReadToNextSibling(WordingEnum.Groupe.ToString()));
                }
            }
        }
        catch (XmlException xe)
        {
            Journal.EcrireException(xe, string.Format(MyTranslation.FW.Traduction.rs_ImpossibleOuvrirFichier, cheminFichierXML));
            return new(new RetourAvecErreur(false, string.Format(MyTranslation.FW.Traduction.rs_ImpossibleOuvrirFichier, cheminFichierXML), xe.Message));
        }

        #region Groupe réseau

        try
        {
            // In test mode the results of the XML pass are final. Otherwise they are replaced by
            // the records read from the binary file.
            if (!isModeTest)
            {
                // The clear drops every record from the XML pass; only the guids it added to
                // guidsGroupe carry its outcome forward.
                utilisateurs.Clear();

                // If the binary file is missing, the method returns an empty list outside test
                // mode.
                if (FileHelper.IsFichierExiste(cheminFichierGroupeBinaire))
                {
                    using LockerFichier verrou1 = new(cheminFichierGroupeBinaire, true);
                    // The binary content is decoded by ChargerBinaire, written back out as XML
                    // text, and read with the same LireGroupeXML logic as the XML file.
                    using (Stream flux = GetStreamCharger(cheminFichierGroupeBinaire)!)
                    using (StringReader lecteurTexte = new(ChargerBinaire(flux)!.ToStringXML()))
                    using (XmlReader reader = XmlReader.Create(lecteurTexte))
                    {
                        if (reader.ReadToDescendant(WordingEnum.Groupe.ToString()))
                        {
                            do
                            {
                                var resultat = LireGroupeXML(reader, WordingEnum.Groupe.ToString());

                                if (!resultat.TryGetRetour(out GroupePersistantDico? gr))
                                {
                                    return resultat.ToRetour<List<GroupePersistantBinaire>>();
                                }

                                var guid = gr.GetPropriete(WordingService.ProprieteNom_Groupe_Guid, string.Empty);
                                // A record is kept only when it has a non-empty guid that appears
                                // in guidsGroupe; a null guidsGroupe keeps nothing.
                                if (!string.IsNullOrEmpty(guid) && guidsGroupe != null && guidsGroupe.Contains(guid))
                                {
                                    utilisateurs.Add(gr.ToGroupePersistantBinaire());
                                }
                            }
                            while (reader.ReadToNextSibling(WordingEnum.Groupe.ToString()));
                        }
                    }
                }
            }
        }
        catch (XmlException xe)
        {
            Journal.EcrireException(xe, string.Format(MyTranslation.FW.Traduction.rs_ImpossibleOuvrirFichier, cheminFichierGroupeBinaire));
            return new(new RetourAvecErreur(false, string.Format(MyTranslation.FW.Traduction.rs_ImpossibleOuvrirFichier, cheminFichierGroupeBinaire), xe.Message));
        }
        #endregion

        // The list is returned in reverse reading order. Example: records read as A, B, C come
        // back as C, B, A.
        utilisateurs.Reverse();

        return RetourAvecErreurHelper.Create(utilisateurs);
    }

    /// <summary>
    /// Permet de charger des utilisateurs.
    /// </summary>
    /// <param name="aChargerTous">charger tous.</param>
    /// <returns>L'utilisateur.</returns>
    public override RetourAvecErreur<GroupePersistantBinaire> ChargerUtilisateurs(bool aChargerTous)
    {
        // Declared outside the try so the XmlException handler can report the chosen source; it is
        // null if the error comes before a source is chosen.
        string cheminFichierSource = null;

        try
        {
            if (_Configuration == null)
            {
                return new(MyTranslation.FW.Traduction.rs_ConfigurationIncorrectOuIncomplete, default);
            }

            // A missing configuration and an invalid folder give different error messages, and the
            // second one includes the path.
            if (string.IsNullOrEmpty(_Configuration.CheminMySystem) || !DirectoryHelper.IsDossierExiste(_Configuration.CheminMySystem))
            {
                return new(string.Format(MyTranslation.FW.Traduction.rs_CheminMySystemInvalide0, _Configuration.CheminMySystem), default);
            }


            bool isSauvegarde = false;

            // The source is chosen in order. The XML storage is used when aChargerTous is true,
            // and the binary storage when it is false, each only if its file exists. Otherwise the
            // user file is used and isSauvegarde is set. Example: aChargerTous true with no XML
            // file falls through to the user file.
            if (aChargerTous && FileHelper.IsFichierExiste(_Configuration.GetCheminFichier(EnumTypeStockageFichier.XML)))
            {
                cheminFichierSource = _Configuration.GetCheminFichier(EnumTypeStockageFichier.XML);
            }
            else if (!aChargerTous && FileHelper.IsFichierExiste(_Configuration.GetCheminFichier(EnumTypeStockageFichier.Binaire)))
            {
                cheminFichierSource = _Configuration.GetCheminFichier(EnumTypeStockageFichier.Binaire);
            }
            else
            {
                cheminFichierSource = _Configuration.GetCheminFichierUtilisateur();
                // The flag is passed only to the XML converter. The user file is always read as
                // XML.
                isSauvegarde = true;
            }

            // Only the user-file fallback can reach this check with a missing file, since the
            // other two sources were tested before being chosen.
            if (!FileHelper.IsFichierExiste(cheminFichierSource))
            {
                return new(MyTranslation.FW.Traduction.rs_FichierUtilisateurNonTrouved, default);
            }

            using LockerFichier verrou = new LockerFichier(cheminFichierSource, true);

            // XML is read both for the XML storage and for the user-file fallback; only the binary
            // storage goes through ChargerBinaire.
            if (aChargerTous || isSauvegarde)
            {
                using (StreamReader fileReader = new(cheminFichierSource, true))
                using (XmlReader reader = XmlReader.Create(fileReader))
                {
                    // The whole file is turned into a single group by ConvertisseurFromXML, with
                    // isSauvegarde passed through.
                    return RetourAvecErreurHelper.Create(ConvertisseurFromXML.GroupeFromXML(reader, null, isSauvegarde).ToGroupePersistantBinaire());
                }
            }

            using Stream bin = GetStreamCharger(cheminFichierSource)!;
            // The decoded binary object is cast to GroupePersistantDico; a different type throws
            // InvalidCastException, which the general handler returns as an error.
            return RetourAvecErreurHelper.Create(((GroupePersistantDico)ChargerBinaire(bin)!).ToGroupePersistantBinaire());
        }
        catch (XmlException xe)
        {
            Journal.EcrireException(xe, string.Format(MyTranslation.FW.Traduction.rs_ImpossibleOuvrirFichier, cheminFichierSource));
            return new(new RetourAvecErreur(false, string.Format(MyTranslation.FW.Traduction.rs_ImpossibleOuvrirFichier, cheminFichierSource), xe.Message));
        }
        catch (Exception ex)
        {
            // Any non-XML failure, including a failed lock or a failed binary decode, is logged
            // and returned wrapped.
            Journal.EcrireException(ex);
            return new(ex);
        }
    }

    /// <summary>
    /// Lit tous les enregistrements Dico du fichier XML indiqué.
    /// </summary>
    private RetourAvecErreur<List<GroupePersistantDico>> LireTousDicoXML(string chemin)
    {
        // Collects every Dico record of the file in document order. The first parse failure
        // returns that error and drops the records already read. It takes no lock of its own; its
        // caller in this file holds one on the same path.
        List<GroupePersistantDico> groupes = [];
        using (StreamReader fileReader = new(chemin, true))
        using (XmlReader reader = XmlReader.Create(fileReader))
        {
            // Uses the same navigation as the caller: the first Dico element, then each sibling
            // Dico element.
            reader.ReadToDescendant(WordingEnum.Dico.ToString());
            do
            {
                RetourAvecErreur<GroupePersistantDico> resultat = LireGroupeXML(reader, WordingEnum.Dico.ToString());
                if (!resultat.TryGetRetour(out GroupePersistantDico? groupe))
                {
                    return resultat.ToRetour<List<GroupePersistantDico>>();
                }
                groupes.Add(groupe);
            }
            while (reader.ReadToNextSibling(WordingEnum.Dico.ToString()));
        }
        return RetourAvecErreurHelper.Create(groupes);
    }
}
