#region Utilisation
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.Persistance.Interface;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using MyIdentity.BI.MyEditeur;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Helper;
using MyPersistance.FW.Persistance.Interface;
using MyTranslation.FW;
using System;
using System.IO;
#endregion Utilisation
namespace MyBuilder.BI.Persistance.Classe
{
    public sealed partial class PersistanceReport : IPersistanceReport
    {
        internal const string cCOMMENTAIRE_VERSION1 = "TelbeZa "; //$NON-NLS-1$
        internal const string cCOMMENTAIRE_VERSION2 = "TelbeZaV2 "; //$NON-NLS-1$
        internal const string cCOMMENTAIRE_VERSION3 = "TelbeZaV3 "; //$NON-NLS-1$

        private const string cCOMMENTAIRE_VERSION4 = "TelbeZaV4 "; //$NON-NLS-1$
        private const string cCOMMENTAIRE_VERSION5 = "TelbeZaV5 "; //$NON-NLS-1$
        private const string cCOMMENTAIRE_FORMAT_MRF_V1 = "TelbeZaFormatV1 "; //$NON-NLS-1$
        private const string cCOMMENTAIRE_FORMAT_MRF_V2 = "TelbeZaFormatV2 "; //$NON-NLS-1$

        #region Constructeur
        public PersistanceReport()
        {
        }
        #endregion Constructeur

        #region Methode
        /// <summary>
        /// Crée un groupe et restaure l'état d'origine de la structure s'il y a, ainsi que le report s'il y a
        /// </summary>
        /// <param name="commentaire"></param>
        /// <param name="isChargerStructure"></param>
        /// <returns></returns>
        public static RetourAvecErreur<Tuple<GroupePersistantDico, bool>> CreerGroupeDicoDepuisCommentaireStatic(string commentaire, bool isChargerStructure)
        {
            GroupePersistantDico groupe = new GroupePersistantDico(nameof(GroupePersistantDico));
            // A null or empty note is not an error: it returns an empty group flagged as not a
            // report.
            if (string.IsNullOrEmpty(commentaire))
            {
                return RetourAvecErreurHelper.Create(new Tuple<GroupePersistantDico, bool>(groupe, false));
            }

            // Recherche la ligne de version
            int index = commentaire.IndexOf('\n');
            bool isCommentaireTelbeZa = false;
            if (-1 != index)
            {
                // Extrait le commentaire d'origine de la structure tableau
                string ligneVersion = commentaire.Substring(0, index);
                commentaire = commentaire.Substring(index + 1);

                // The checks are prefix tests, and "TelbeZa " does not match the "TelbeZaV2 " or
                // "TelbeZaV3 " prefixes because of the trailing space, so the branch order below
                // decides nothing between them.
                bool isCommentaireTelbeZaStd = ligneVersion.StartsWith(cCOMMENTAIRE_VERSION5, StringComparison.OrdinalIgnoreCase);
                bool isCommentaireTelbeZaV3 = ligneVersion.StartsWith(cCOMMENTAIRE_VERSION3, StringComparison.OrdinalIgnoreCase);
                bool isCommentaireFormatV1 = ligneVersion.StartsWith(cCOMMENTAIRE_FORMAT_MRF_V1, StringComparison.OrdinalIgnoreCase);
                bool isCommentaireTelbeZaV1 = ligneVersion.StartsWith(cCOMMENTAIRE_VERSION1, StringComparison.OrdinalIgnoreCase);
                bool isCommentaireTelbeZaV2 = ligneVersion.StartsWith(cCOMMENTAIRE_VERSION2, StringComparison.OrdinalIgnoreCase) || ligneVersion.StartsWith(cCOMMENTAIRE_VERSION4, StringComparison.OrdinalIgnoreCase);

                // Only V5 and V3 headers set the report flag returned in Item2; V1, V2 and format
                // V1 load the group but return false.
                isCommentaireTelbeZa = isCommentaireTelbeZaStd || isCommentaireTelbeZaV3;

                // V5 and format V1 bodies are compressed text; V3 and V1 bodies are plain text; V2
                // and V4 bodies are a compressed binary tree.
#if COMMENTAIRE_TEXTE_AUTRE_VERSION
                if (isCommentaireTelbeZaStd || isCommentaireFormatV1)
                { // Chargement des stucture, on decompresse
                    AjouterDepuisCommentaire(groupe, MyPersistance.FW.Persistance.Helper.CompressionHelper.DecompresserToString(commentaire), true, false, false);
                }
                else if (isCommentaireTelbeZaV3 || isCommentaireTelbeZaV1)
                {
                    // Charge les infos du commentaire de la structure tableau
                    AjouterDepuisCommentaire(groupe, commentaire, true, false, false);
                }
                else
#endif
                if (isCommentaireTelbeZaV2)
                { // Decompression
                    try
                    {
                        using (Stream ms = MyPersistance.FW.Persistance.Helper.CompressionHelper.DecompresserToStream(commentaire))
                        using (BinaryReader reader = new BinaryReader(ms))
                        {
                            // isChargerStructure only decides the name handed to the binary
                            // reader; the text formats ignore it.
                            groupe = (GroupePersistantDico)ConvertisseurFromBinaire.CreerFromBinaire(reader, isChargerStructure ? nameof(GroupePersistantDico) : null);
                        }
                    }
                    catch (FormatException)
                    { // Mauvais format
                        return new RetourAvecErreur<Tuple<GroupePersistantDico, bool>>(Traduction.rs_LeProduitNePeutPasLireLeCommentaire);
                    }
                }
                else
                { // Pas d'info dispo
                    return new RetourAvecErreur<Tuple<GroupePersistantDico, bool>>(Traduction.rs_LeProduitNePeutPasLireLeCommentaire);
                }
            }
            // Item2 tells the caller whether the note was a full report note or a plain table
            // structure note.
            return RetourAvecErreurHelper.Create(new Tuple<GroupePersistantDico, bool>(groupe, isCommentaireTelbeZa));
        }
        /// <summary>
        /// Crée un groupe et restaure l'état d'origine de la structure s'il y a, ainsi que le report s'il y a
        /// </summary>
        /// <param name="commentaire"></param>
        /// <param name="isChargerStructure"></param>
        /// <returns></returns>
        public RetourAvecErreur<Tuple<GroupePersistantDico, bool>> CreerGroupeDicoDepuisCommentaire(string commentaire, bool isChargerStructure = false)
        {
            return CreerGroupeDicoDepuisCommentaireStatic(commentaire, isChargerStructure);
        }
        /// <summary>
        /// Crée un groupe et restaure l'état d'origine de la structure s'il y a, ainsi que le report s'il y a depuis un format Mrf
        /// </summary>
        /// <param name="commentaire"></param>
        /// <returns></returns>
        public GroupePersistantDico CreerGroupeDicoDepuisFormatMrf(string commentaire)
        {
            GroupePersistantDico groupe = new GroupePersistantDico(nameof(GroupePersistantDico));
            if (string.IsNullOrEmpty(commentaire))
            {
                return groupe;
            }

            // Recherche la ligne de version
            int index = commentaire.IndexOf('\n');
            if (-1 != index)
            {
                // Extrait le commentaire d'origine de la structure tableau
                string ligneVersion = commentaire.Substring(0, index);
                commentaire = commentaire.Substring(index + 1);

                bool isCommentaireFormatV2 = ligneVersion.StartsWith(cCOMMENTAIRE_FORMAT_MRF_V2, StringComparison.OrdinalIgnoreCase);

                // Only format V2 is accepted here; any other header throws instead of returning an
                // error result.
                if (isCommentaireFormatV2)
                {
                    // Remplace tous les caractères "\n" par des "\r\n"
                    commentaire = commentaire.Remplacer("\n", Environment.NewLine, StringComparison.OrdinalIgnoreCase);
                    // Charge les infos du commentaire de la structure tableau
#if COMMENTAIRE_TEXTE_AUTRE_VERSION
                    AjouterDepuisCommentaire(groupe, commentaire, false, false, true);
#else
                    throw new InterneException(Traduction.rs_LeProduitNePeutPasLireLeCommentaire);
#endif
                }
                else
                {
                    // The message names the V1 prefix even though only V2 is accepted.
                    throw new InterneException(Traduction.rs_Erreur0.FormatV(PersistanceReport.cCOMMENTAIRE_FORMAT_MRF_V1));
                }
            }
            return groupe;
        }
        /// <summary>
        /// Charge l'état du report
        /// </summary>
        /// <param name="report"></param>
        /// <param name="groupe">Le groupe a charger.</param>
        /// <param name="isChargerDepuisGray"></param>
        /// <returns></returns>
        public IRetourAvecErreur ChargerReport(ReportExecutableBase report, GroupePersistantDico groupe, bool isChargerDepuisGray)
        {
            return report.Charger(groupe, EnumEnregistrerArgs.Complet, isChargerDepuisGray);
        }
        /// <summary>
        /// Charge l'état d'origine de la structure
        /// </summary>
        /// <param name="commentaire"></param>
        /// <returns></returns>
        public IRetourAvecErreur Charger(StructureTableau structureTableau, string commentaire)
        {
            // Only the table structure overload asks for the structure name when reading V2 binary
            // notes.
            RetourAvecErreur<Tuple<GroupePersistantDico, bool>> retourAvecErreur = CreerGroupeDicoDepuisCommentaire(commentaire, true);
            if (!retourAvecErreur.IsOperationReussie)
            {
                return retourAvecErreur;
            }
            return structureTableau.Charger(retourAvecErreur.Retour.Item1, EnumEnregistrerArgs.Complet, retourAvecErreur.Retour.Item2);
        }
        /// <summary>
        /// Charge l'état d'origine de la structure
        /// </summary>
        /// <param name="commentaire"></param>
        /// <returns></returns>
        public IRetourAvecErreur Charger(StructureGraphique structureGraphique, string commentaire)
        {
            // Unlike the table overload, this passes isChargerStructure as false, which changes
            // the name used for V2 binary notes.
            RetourAvecErreur<Tuple<GroupePersistantDico, bool>> retourAvecErreur = CreerGroupeDicoDepuisCommentaire(commentaire);
            if (!retourAvecErreur.IsOperationReussie)
            {
                return retourAvecErreur;
            }
            return structureGraphique.Charger(retourAvecErreur.Retour.Item1, EnumEnregistrerArgs.Complet, retourAvecErreur.Retour.Item2);
        }
        /// <summary>
        /// Charge l'état du report
        /// </summary>
        /// <param name="report"></param>
        /// <param name="commentaire"></param>
        /// <returns></returns>
        public IRetourAvecErreur Charger(ReportExecutableBase report, string commentaire)
        {
            RetourAvecErreur<Tuple<GroupePersistantDico, bool>> retourAvecErreur = CreerGroupeDicoDepuisCommentaire(commentaire);
            if (!retourAvecErreur.IsOperationReussie)
            {
                return retourAvecErreur;
            }
            return ChargerReport(report, retourAvecErreur.Retour.Item1, retourAvecErreur.Retour.Item2);
        }
        /// <summary>
        /// Retourne le commentaire spécifié par la donnée persistance
        /// </summary>
        /// <param name="groupe"></param>
        /// <returns></returns>
        internal static string ConvertirEnCommentaire(DonneePersistanteBase groupe)
        {
            // The group is written to binary and then compressed into text; this is the body read
            // back by the V2 decompress-and-read path.
            using (MemoryStream ms = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(ms))
            {
                ConvertisseurToBinaire.ToBinaire(groupe, writer);
                return CompressionHelper.Compresser(ms);
            }
        }
        /// <summary>
        /// Construit et retourne un commentaire spécifié par la donnée persistance
        /// </summary>
        /// <param name="groupe"></param>
        /// <returns></returns>
        public string GenererCommentaire(DonneePersistanteBase groupe)
        {
            // Writes a "TelbeZaV4 " header followed by the full product version and a newline,
            // then the compressed body.
            return cCOMMENTAIRE_VERSION4 + Editeur.VersionComplete + Environment.NewLine + PersistanceReport.ConvertirEnCommentaire(groupe);
        }
        /// <summary>
        /// Retourne le commentaire mixant les deux spécifié par la donnée persistance
        /// </summary>
        /// <param name="structureTableauCommentaire"></param>
        /// <param name="report"></param>
        /// <returns></returns>
        public string Enregistrer(StructureTableau structureTableauCommentaire, ReportExecutableBase report)
        {
            // Enregistre la structure
            GroupePersistantDico groupeStructure = new GroupePersistantDico(structureTableauCommentaire.Cle);
            structureTableauCommentaire.Enregistrer(groupeStructure, EnumEnregistrerArgs.Complet);

            // Enregistre le report
            GroupePersistantDico groupeReport = new GroupePersistantDico(report.Cle);
            report.Enregistrer(groupeReport, EnumEnregistrerArgs.Complet);

            // Fusionne les deux groupes
            GroupePersistantDico groupeTotal = new GroupePersistantDico(report.Cle);
            foreach (DonneePersistanteBase item in groupeStructure)
            {
                groupeTotal.Add(item);
            }
            foreach (DonneePersistanteBase item in groupeReport)
            {
                groupeTotal.Add(item);
            }

            return GenererCommentaire(groupeTotal);
        }
        /// <summary>
        /// Permet de savoir si le commentaire donné est un TelbeZa par rapport au préfixe.
        /// </summary>
        /// <param name="commentaire"></param>
        /// <returns></returns>
        public static bool IsCommentaireTelbeZa(string commentaire)
        {
            // Recognises the V5, V3, format V1, V1, V2 and V4 prefixes (V4: the notes that GenererCommentaire writes).
            return commentaire.StartsWith(cCOMMENTAIRE_VERSION5, StringComparison.OrdinalIgnoreCase)
                || commentaire.StartsWith(cCOMMENTAIRE_VERSION3, StringComparison.OrdinalIgnoreCase)
                || commentaire.StartsWith(cCOMMENTAIRE_FORMAT_MRF_V1, StringComparison.OrdinalIgnoreCase)
                || commentaire.StartsWith(cCOMMENTAIRE_VERSION1, StringComparison.OrdinalIgnoreCase)
                || commentaire.StartsWith(cCOMMENTAIRE_VERSION2, StringComparison.OrdinalIgnoreCase)
                || commentaire.StartsWith(cCOMMENTAIRE_VERSION4, StringComparison.OrdinalIgnoreCase);
        }
        #endregion Methode
    #region Méthodes statiques
#if COMMENTAIRE_TEXTE_AUTRE_VERSION
        /// <summary>
        /// Parses the text of a note into groupe recursively. The three flags choose how the
        /// StringList splits lines, checked in this order: sub-report, format list, report, and
        /// report elements when none is set. An empty note adds nothing.
        /// </summary>
        private static void AjouterDepuisCommentaire(GroupePersistantDico groupe, string commentaire, bool estPersistanceReport, bool estPersistanceSousReport, bool estPersistanceListeFormat)
        { // Ajoute des infos au commentaire, en prenant garde au format ListeDeString qui est
          //     un tableau à 2 dimensions (titre, commentaire) donc il faut "couper" le résultat en 2 parfois.
            GalroVik.FW.Classe.StringList stringList = new GalroVik.FW.Classe.StringList();
            if (estPersistanceSousReport)  // Mode ReportSousReport
            {
                stringList.InitialiserPersistanceSousReport();
            }
            else if (estPersistanceListeFormat)  // Mode Texte format
            { // Persistance liste format
                stringList.InitialiserPersistanceListeFormat();
            }
            else if (estPersistanceReport)
            {
                stringList.InitialiserPersistanceReport(); // Mode report
            }
            else
            {
                stringList.InitialiserPersistanceElementDeListeDeReport(); // Mode eléments de liste de report
            }
            stringList.DelimitedText = commentaire;
            for (int i = 0; i < stringList.Count; i++)
            { // Récupère le couple clé-commentaire dans la structure tableau.
                if (stringList.GetCouple(i, out string cleDemandee, out string s))
                {
                    // A key starting with '~' means the raw line is split again on tabs and its
                    // first couple is used as the key and value instead.
                    if (cleDemandee.Length > 0 && cleDemandee[0] == '~')
                    {
                        new GalroVik.FW.Classe.StringList(GalroVik.FW.Classe.StringList.EnumStringList.SeparateurTab){ DelimitedText = stringList[i] }.GetCouple(0, out cleDemandee, out s);
                    }
                    #region Addin
					//----SOUS REPORT
                    if (cleDemandee.StartsWith(cApplication.cCLE_ListeAddin, StringComparison.OrdinalIgnoreCase)
                        || cleDemandee.StartsWith(cApplication.cCLE_ListeAddinSerialisation, StringComparison.OrdinalIgnoreCase))
                    {
                        // A value holding an escaped backslash is treated as a report-format
                        // string for the recursion, and the escapes are turned back into plain
                        // backslashes before the recursion parses it.
                        bool isValeurString = s.Contains(cDelimiteur_Antislash, StringComparison.OrdinalIgnoreCase);
                        s = s.Remplacer(cDelimiteur_Antislash, cAntislash, StringComparison.OrdinalIgnoreCase);

                        GroupePersistantDico reportPersist = new GroupePersistantDico(cleDemandee);
                        groupe.Add(reportPersist);
                        // The sub-report flag flips at each nesting level, so the add-in lists
                        // switch between the sub-report and the report-element splitters as they
                        // nest.
                        AjouterDepuisCommentaire(reportPersist, s, isValeurString, !estPersistanceSousReport, estPersistanceListeFormat);
                    }

                    // ------FONT, CELLULE
                    else if (cleDemandee == cApplication.cListeFont_Cle)
                    {
                        // Couple "nom font"="nom font, couleur, gras, italique, souligne, strikeThrough, sizeInPoint
                        GalroVik.FW.Classe.StringList listeFontCommentaire = new GalroVik.FW.Classe.StringList(GalroVik.FW.Classe.StringList.EnumStringList.Simple){ DelimitedText = s };
                        GroupePersistantList listeFontPersistance = new GroupePersistantList(cleDemandee, listeFontCommentaire.Count);
                        groupe.Add(listeFontPersistance);

                        foreach (string font in listeFontCommentaire)
                        {
                            GalroVik.FW.Classe.StringList fontCommentaire = new GalroVik.FW.Classe.StringList(GalroVik.FW.Classe.StringList.EnumStringList.Simple){ DelimitedText = font };
                            GroupePersistantDico fontPersistance = new GroupePersistantDico(cleDemandee);
                            for (int j = 0; j < fontCommentaire.Count; j++)
                            {
                                if (fontCommentaire.GetCouple(j, out string cle, out string valeur))
                                {
                                    fontPersistance.AjouterValeur(valeur, cle);
                                }
                            }
                            listeFontPersistance.Add(fontPersistance);
                        }
                    }
                    else if (cleDemandee.StartsWith(cApplication.cListeCellule_Cle, StringComparison.OrdinalIgnoreCase)
                        || cleDemandee.IsIn(cApplication.cListeListeCelluleSpecifique_Cle))
                    {
                        // Couple "ligne" = "Liste de cellule"
                        GroupePersistantDico cellulePersistance = new GroupePersistantDico(cleDemandee);
                        groupe.Add(cellulePersistance);

                        // Traitement de la valeur
                        GalroVik.FW.Classe.StringList listeCellule = new GalroVik.FW.Classe.StringList(GalroVik.FW.Classe.StringList.EnumStringList.Simple){ DelimitedText = s };
                        for (int j = 0; j < listeCellule.Count; j++)
                        {
                            if (listeCellule.GetCouple(j, out string number, out string valeur))
                            {
                                cellulePersistance.AjouterValeur(valeur, number);
                            }
                        }
                    } 
                    else if (cleDemandee.Equals(cStructureGraphique.cCleTypeChart, StringComparison.OrdinalIgnoreCase))
                    {
                        groupe.Add(new ProprieteString(cleDemandee, s));
                    }
                    else if (stringList.IsListeDeReport(i))
                    { // On veut forcer le traitement en ligneDeReport
                        GalroVik.FW.Classe.StringList listlisteReports = new GalroVik.FW.Classe.StringList(GalroVik.FW.Classe.StringList.EnumStringList.Virgule) { DelimitedText = s };
                        GroupePersistantList listelisteReportsPersist = new GroupePersistantList(cleDemandee, listlisteReports.Count);
                        groupe.Add(listelisteReportsPersist);
                        foreach (string s1 in listlisteReports)
                        {
                            string ss1 = s1;
                            // An item wrapped in '*' has the stars removed and its encoded commas
                            // restored before parsing, so commas inside an item do not split the
                            // outer list. Example: "*a=1<enc>2*" becomes "a=1,2", where <enc> is
                            // cValeurVirguleEncoded.
                            if (s1.Length > 0 && s1[0] == '*' && s1[s1.Length - 1] == '*') { ss1 = s1.Substring(1, s1.Length - 2).Remplacer(cValeurVirguleEncoded, cValeurVirgule, StringComparison.OrdinalIgnoreCase); }
                            GalroVik.FW.Classe.StringList reportCommentaire = new GalroVik.FW.Classe.StringList(GalroVik.FW.Classe.StringList.EnumStringList.Simple){ DelimitedText = ss1 };
                            GroupePersistantDico reportPersist = new GroupePersistantDico(cleDemandee);
                            listelisteReportsPersist.Add(reportPersist);
                            for (int j = 0; j < reportCommentaire.Count; j++)
                            {
                                if (reportCommentaire.GetCouple(j, out string cle, out string valeur))
                                {
                                    // Keys of exactly 8 characters shaped A?Format, where the
                                    // second character is free (so "A1Format" and "A3Format" both
                                    // match), are parsed as a nested key=value dictionary, the
                                    // same as the named format panel keys.
                                    if ((cle.Length == 8 && cle[0] == 'A' && cle[2] == 'F' && cle[3] == 'o' && cle[4] == 'r' && cle[5] == 'm' && cle[6] == 'a' && cle[7] == 't') // format A1Format, A3Format
                                        || cle.IsIn(cApplication.cBackgroundFormatPanel, cApplication.cBorderFormatPanel, cApplication.cFontFormatPanel, cApplication.cCleListeStringFormat))
                                    {
                                        GalroVik.FW.Classe.StringList formatCommentaire = new GalroVik.FW.Classe.StringList(GalroVik.FW.Classe.StringList.EnumStringList.Simple){ DelimitedText = valeur };
                                        GroupePersistantDico formatPersist = new GroupePersistantDico(cle);
                                        reportPersist.Add(formatPersist);
                                        for (int k = 0; k < formatCommentaire.Count; k++)
                                        {
                                            if (formatCommentaire.GetCouple(k, out string key, out string val))
                                            {
                                                formatPersist.Add(new ProprieteString(key, val));
                                            }
                                        }
                                    }
                                    else if (!valeur.Contains('=')
                                        && ((valeur.Contains(',') || cle.IsIn(cReportPositionCle, cReportTailleCle))
                                        && !cle.IsIn(cReportSeparateurSwapCle, cReportSeparateurEntreeSyntaxeMar, cStructureTableau.cPositionPremiereCelluleCle, cReportTriFixeCle, cStructureTableau.cNombreColonneCle, cStructureTableau.cNombreLigneCle, cReportListeColonnesCle, cReportListeLignesCle, cReportFiltreCle, cReportFormuleCle, cSyntaxeMar.cCleResultat, cReportTitreCle, cReport.cCleStyleDessin))
                                        || cle.IsIn(cStructureTableau.cCleNomsColonnes))
                                    { // On ajoute tout les elements et au final cela ajoute n element d'un certain type
                                        GalroVik.FW.Classe.StringList listCommentaire = new GalroVik.FW.Classe.StringList(GalroVik.FW.Classe.StringList.EnumStringList.Simple){ DelimitedText = valeur };
                                        GroupePersistantList listPersist = new GroupePersistantList(cle, listCommentaire.Count);
                                        reportPersist.Add(listPersist);
                                        for (int k = 0; k < listCommentaire.Count; k++)
                                        {
                                            if (listCommentaire.GetCouple(k, out string key, out string val))
                                            {
                                                listPersist.Add(new ProprieteString(cle, val));
                                            }
                                        }
                                    }
                                    else if (cle.Equals(cReportFond, StringComparison.OrdinalIgnoreCase))
                                    {
                                        GalroVik.FW.Classe.StringList fondCommentaire = new GalroVik.FW.Classe.StringList(GalroVik.FW.Classe.StringList.EnumStringList.Simple){ DelimitedText = valeur };
                                        GroupePersistantDico fondPersist = new GroupePersistantDico(cle);
                                        reportPersist.Add(fondPersist);
                                        for (int k = 0; k < fondCommentaire.Count; k++)
                                        {
                                            if (fondCommentaire.GetCouple(k, out string key, out string val))
                                            {
                                                GalroVik.FW.Classe.StringList sousFondCommentaire = new GalroVik.FW.Classe.StringList(GalroVik.FW.Classe.StringList.EnumStringList.Simple){ DelimitedText = val };
                                                if (sousFondCommentaire.Count > 1)
                                                {
                                                    GroupePersistantDico sousFondPersist = new GroupePersistantDico(key);
                                                    fondPersist.Add(sousFondPersist);
                                                    for (int m = 0; m < sousFondCommentaire.Count; m++)
                                                    {
                                                        if (sousFondCommentaire.GetCouple(m, out string sousCle, out string sousValeur))
                                                        {
                                                            sousFondPersist.Add(new ProprieteString(sousCle, sousValeur));
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    fondPersist.Add(new ProprieteString(key, val));
                                                }
                                            }
                                        }
                                    }
                                    else if (reportCommentaire.IsListeDeReport(j) && !cle.IsIn(cReportSeparateurSwapCle, cReportSeparateurEntreeSyntaxeMar, cStructureTableau.cPositionPremiereCelluleCle, cReportSousTotalCle, cReportTriCle, cReportRuptureCle, cSyntaxeMar.cCleResultat))
                                    { // Liste de sous éléments de report
                                        GalroVik.FW.Classe.StringList sousReportsCommentaire = new GalroVik.FW.Classe.StringList(GalroVik.FW.Classe.StringList.EnumStringList.Defaut){ DelimitedText = valeur };
                                        GroupePersistantList sousReportsPersist = new GroupePersistantList(cle, sousReportsCommentaire.Count);
                                        reportPersist.Add(sousReportsPersist);
                                        for (int k = 0; k < sousReportsCommentaire.Count; k++)
                                        {
                                            if (sousReportsCommentaire.GetCouple(k, out string sousCle, out string sousValeur))
                                            {
                                                GalroVik.FW.Classe.StringList proprietesCommentaire;
                                                if (cle == cReportTriFixeCle)
                                                {
                                                    proprietesCommentaire = new GalroVik.FW.Classe.StringList(GalroVik.FW.Classe.StringList.EnumStringList.TriFixe){ DelimitedText = sousValeur };
                                                }
                                                else
                                                {
                                                    proprietesCommentaire = new GalroVik.FW.Classe.StringList(GalroVik.FW.Classe.StringList.EnumStringList.Simple){ DelimitedText = sousValeur };
                                                }
                                                GroupePersistantDico proprietesPersist = new GroupePersistantDico(sousCle);
                                                sousReportsPersist.Add(proprietesPersist);
                                                string proprieteCle, proprieteValeur;
                                                for (int m = 0; m < proprietesCommentaire.Count; m++)
                                                {
                                                    // The fixed-sort key uses its own splitter and
                                                    // couple reader; every other key uses the Simple
                                                    // list and GetCouple.
                                                    if (cle == cReportTriFixeCle ? proprietesCommentaire.GetCoupleForTriFixe(m, out proprieteCle, out proprieteValeur) : proprietesCommentaire.GetCouple(m, out proprieteCle, out proprieteValeur))
                                                    {
                                                        GalroVik.FW.Classe.StringList valeursCommentaire = new GalroVik.FW.Classe.StringList(GalroVik.FW.Classe.StringList.EnumStringList.Simple){ DelimitedText = proprieteValeur };
                                                        // A property whose value splits into more than one
                                                        // part becomes a nested dictionary, except for the
                                                        // column, row and calculation lists, which stay as
                                                        // one string.
                                                        if (valeursCommentaire.Count > 1 && !proprieteCle.IsIn(cReportListeColonnesCle, cReportListeLignesCle, cReportListeCalculsCle))
                                                        {
                                                            GroupePersistantDico valeursPersist = new GroupePersistantDico(proprieteCle);
                                                            proprietesPersist.Add(valeursPersist);
                                                            string valeurCle, valeurValeur;
                                                            for (int n = 0; n < valeursCommentaire.Count; n++)
                                                            {
                                                                if (cle == cReportTriFixeCle ? valeursCommentaire.GetCoupleForTriFixe(n, out valeurCle, out valeurValeur) : valeursCommentaire.GetCouple(n, out valeurCle, out valeurValeur))
                                                                {
                                                                    // For the fixed-sort key the pairs are added to the
                                                                    // outer sub-report list, not to valeursPersist, so
                                                                    // valeursPersist stays empty in that case.
                                                                    if (cle == cReportTriFixeCle)
                                                                    {
                                                                        sousReportsPersist.Add(new ProprieteString(valeurCle, valeurValeur));
                                                                    }
                                                                    else
                                                                    {
                                                                        valeursPersist.Add(new ProprieteString(valeurCle, valeurValeur));
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            proprietesPersist.Add(new ProprieteString(proprieteCle, proprieteValeur));
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else if (valeur.Contains('"') && valeur[0] != '"' && !cle.IsIn(cReportSeparateurSwapCle, cReportSeparateurEntreeSyntaxeMar, cReportSousTotalCle, cStructureTableau.cPositionPremiereCelluleCle, cReportRuptureCle, cSyntaxeMar.cCleResultat, cReportTitreCle))
                                    {
                                        if (valeur[0] == '*')
                                        {
                                            GalroVik.FW.Classe.StringList listCommentaire = new GalroVik.FW.Classe.StringList(GalroVik.FW.Classe.StringList.EnumStringList.Virgule){ DelimitedText = valeur };
                                            GroupePersistantList listPersist = new GroupePersistantList(cle, listCommentaire.Count);
                                            reportPersist.Add(listPersist);
                                            foreach (string celluleProprietes in listCommentaire)
                                            {
                                                GalroVik.FW.Classe.StringList valueListsCommentaire = new GalroVik.FW.Classe.StringList(GalroVik.FW.Classe.StringList.EnumStringList.Simple){ DelimitedText = celluleProprietes };
                                                GroupePersistantDico listCelluleProprietesPersist = new GroupePersistantDico(cle);
                                                listPersist.Add(listCelluleProprietesPersist);
                                                for (int k = 0; k < valueListsCommentaire.Count; k++)
                                                {
                                                    if (valueListsCommentaire.GetCouple(k, out string s2, out string s3))
                                                    {
                                                        // A cell value with a comma that is not a quoted
                                                        // string is split into a list whose items all carry
                                                        // the key s2.
                                                        if (s3.Contains(',') && s3[0] != '"')
                                                        {
                                                            GalroVik.FW.Classe.StringList coupleCommentaire = new GalroVik.FW.Classe.StringList(GalroVik.FW.Classe.StringList.EnumStringList.Simple);
                                                            // The capacity is taken before DelimitedText is set,
                                                            // so it is always the count of an empty list; the
                                                            // items are added afterwards.
                                                            GroupePersistantList coupleListPersist = new GroupePersistantList(s2, coupleCommentaire.Count);
                                                            listCelluleProprietesPersist.Add(coupleListPersist);
                                                            coupleCommentaire.DelimitedText = s3;
                                                            foreach (string s5 in coupleCommentaire)
                                                            {
                                                                coupleListPersist.AjouterValeur(s2, s5);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            listCelluleProprietesPersist.Add(new ProprieteString(s2, s3));
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            GalroVik.FW.Classe.StringList celluleCommentaire = new GalroVik.FW.Classe.StringList(GalroVik.FW.Classe.StringList.EnumStringList.Simple){ DelimitedText = valeur };
                                            GroupePersistantList cellulePersist = new GroupePersistantList(cle, celluleCommentaire.Count);
                                            reportPersist.Add(cellulePersist);
                                            for (int k = 0; k < celluleCommentaire.Count; k++)
                                            {
                                                if (celluleCommentaire.GetCouple(k, out string key, out string val))
                                                {
                                                    cellulePersist.Add(new ProprieteString(key, val));
                                                }
                                            }
                                        }
                                    }
                                    else if (!reportPersist.Contains(cle))
                                    {
                                        // Expected layout: entry 0 is the name and list of complex
                                        // groups, each holding at least two key=value pairs; entry
                                        // 1 is an extra property. Fewer entries than that are not
                                        // handled here.
                                        if (cle == cReportGroupeComplexCle)
                                        {
                                            GalroVik.FW.Classe.StringList complexes = new GalroVik.FW.Classe.StringList(GalroVik.FW.Classe.StringList.EnumStringList.Simple){ DelimitedText = valeur };
                                            GroupePersistantDico complexesPersist = new GroupePersistantDico(cle);
                                            reportPersist.Add(complexesPersist);

                                            GalroVik.FW.Classe.StringList myGroupeComplex = new GalroVik.FW.Classe.StringList(GalroVik.FW.Classe.StringList.EnumStringList.Simple){ DelimitedText = complexes.GetValueFromIndex(0) };
                                            GroupePersistantList myGroupePersist = new GroupePersistantList(complexes.GetName(0), myGroupeComplex.Count);
                                            complexesPersist.Add(myGroupePersist);
                                            foreach (string complex in myGroupeComplex)
                                            {
                                                GalroVik.FW.Classe.StringList myComplex = new GalroVik.FW.Classe.StringList(GalroVik.FW.Classe.StringList.EnumStringList.Simple){ DelimitedText = complex };
                                                GroupePersistantDico myComplexPersist = new GroupePersistantDico(myGroupePersist.Cle);
                                                myGroupePersist.Add(myComplexPersist);
                                                myComplexPersist.Add(new ProprieteString(myComplex.GetName(0), myComplex.GetValueFromIndex(0)));
                                                myComplexPersist.Add(new ProprieteString(myComplex.GetName(1), myComplex.GetValueFromIndex(1)));
                                            }
                                            complexesPersist.Add(new ProprieteString(complexes.GetName(1), complexes.GetValueFromIndex(1)));
                                        }
                                        else
                                        {
                                            reportPersist.Add(new ProprieteString(cle, valeur));
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (stringList.IsListeDeString(i) || cleDemandee.IsIn(cStructureFiltre.cListeValeursCle, cStructureTableau.cValeursEnTeteCle, cStructureGraphique.cCleContenus, cSubItemGraphCategory.cCleValeurs))
                    { // Eléments de liste de string
                        GalroVik.FW.Classe.StringList stringListCommentaire = new GalroVik.FW.Classe.StringList(GalroVik.FW.Classe.StringList.EnumStringList.Simple){ DelimitedText = s };
                        GroupePersistantList stringListPersist = new GroupePersistantList(cleDemandee, stringListCommentaire.Count);
                        groupe.Add(stringListPersist);
                        foreach (string s1 in stringListCommentaire)
                        {
                            stringListPersist.Add(new ProprieteString(cleDemandee, s1));
                        }
                    }
                    else if (!groupe.Contains(cleDemandee))
                    {
                        groupe.Add(new ProprieteString(cleDemandee, s));
                    }
                    #endregion
                }
            }
        }
#endif
    #endregion
    }
}
