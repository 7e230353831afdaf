using MyCore.FW.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Text;
using System.Text.RegularExpressions;

namespace GalroVik.FW.Helper
{
    /// <summary>
    /// Gérer les expressions régulières
    /// </summary>
    public static class RegexHelper
    {
        #region Fields
        /// <summary>
        /// A constant true, so the branches that build a new Regex on each call are never taken.
        /// </summary>
        private static readonly bool RegexCompile = true;

        /// <summary>
        /// These are built lazily with ??=. Two threads may each build one, which only costs the
        /// extra build.
        /// </summary>
        private static Regex _regexTypeChamp;
        private static Regex _regexRemoveAccent;
        private static Regex _regexRemoveChiffre;
        private static Regex _regexDoubleQuote;
        private static Regex _regexSQLIdentifier;
        private static Regex _regexChiffre;
        private static Regex _regexRangeContientChiffre;
        #endregion

        #region CleanChampDelphiType
        /// <summary>
        /// Nettoyer une proprietà type delphi en type c#
        /// TypeName: {"delphiTypeDelphi":true}
        /// </summary>
        /// <param name="delphi"></param>
        /// <param name="valeur"></param>
        /// <returns></returns>
        public static bool TryCleanStringChampType(string delphi, out string valeur)
        {
            Match match;
            if (RegexCompile)
            {
                // [delphi] is a character class of those six letters, not the word, so the name
                // must use only those letters and end in "Type".
                _regexTypeChamp ??= new Regex(@"TypeName = \{\""(?<value>[delphi]+Type)\""", RegexOptions.Compiled);
                match = _regexTypeChamp.Match(delphi);
            }
            else
            {
                match = Regex.Match(delphi, @"TypeName = \{\""(?<value>[delphi]+Type)\""");
            }

            // Groups[1] is the named group "value", since named groups are numbered after unnamed
            // ones. It is empty when nothing matches.
            valeur = match.Groups[1].Value;
            return match.Success;
        }
        #endregion

        #region NettoyerNom
        /// <summary>
        /// Supprimer tous les accents
        /// </summary>
        /// <param name="valeur"></param>
        /// <returns></returns>
        public static string NettoyerNom(string valeur)
        {
            // Lowercasing first lets the class [^a-z0-9] keep letters of both cases; accented
            // letters and spaces are removed, not replaced.
            valeur = valeur.ToLower();

            if (RegexCompile)
            {
                _regexRemoveAccent ??= new Regex("[^a-z0-9]", RegexOptions.Compiled);
                return _regexRemoveAccent.Replace(valeur, "");
            }

            return Regex.Replace(valeur, "[^a-z0-9]", "");
        }
        #endregion

        #region ValidateNumSerie
        /// <summary>
        /// Supprimer tous les caractères non numériques
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string ValidateNumSerie(string input)
        {
            if (RegexCompile)
            {
                // \D removes every character that is not a digit, e.g. "AB-12 34" becomes "1234".
                _regexRemoveChiffre ??= new Regex(@"[\D]", RegexOptions.Compiled); // On enleve tous les caractères
                return _regexRemoveChiffre.Replace(input, string.Empty);
            }

            return Regex.Replace(input, @"[\D]", string.Empty);
        }
        #endregion

        #region Supprimer double quote
        /// <summary>
        /// Remplacer les doubles quotes consécutives par une seule
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string DeleteDoubleQuote(string input)
        {
            if (RegexCompile)
            {
                // Any run of two or more quotes becomes one quote, e.g. """" becomes ".
                _regexDoubleQuote ??= new Regex("\"{2,}", RegexOptions.Compiled);
                return _regexDoubleQuote.Replace(input, "\"");
            }

            return Regex.Replace(input, "\"{2,}", "\"");
        }
        #endregion

        #region MatchFirstGroup
        internal static string MatchFirstGroup(string champ, string condition)
        {
            // champ is placed into the pattern unescaped, so regex metacharacters in it act as
            // pattern syntax. The quoted forms are greedy and run to the last quote on the line.
            var regex = new Regex(string.Format(@"{0}\s*(\w+|'.+'|"".+"")", champ), RegexOptions.Multiline);
            var match = regex.Match(condition);
            return match.Success ? match.Groups[1].Value : string.Empty;
        }
        #endregion -- MatchFirstGroup

        #region LireValeurDelphiConnexionParam
        /// <summary>
        /// Lire la valeur d'un param de connexion
        /// </summary>
        /// <param name="cle"></param>
        /// <param name="chaine"></param>
        /// <param name="separator"></param>
        /// <returns></returns>
        public static string LireValeurDelphiConnexionParam(string cle, string chaine, char separator)
        {
            // cle and separator go into the pattern without escaping. The quoted value is greedy,
            // so on "k='a'; j='b';" it runs to the last quote before the last ';'. The returned
            // value keeps its quotes.
            var match = new Regex($@"\s*{cle}\s*\{separator}\s*(\'.*\')\s*\;").Match(chaine);
            if (match.Success)
            {
                return match.Groups[1].Value;
            }

            return string.Empty;
        }
        #endregion -- LireValeurDelphiConnexionParam

        #region IsLettre
        /// <summary>
        /// La chaine de caractère contient il une lettre
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsLettre(string value)
        {
            // The class also accepts '-'. There is no anchor, so "xA12y" matches too.
            return Regex.IsMatch(value, @"[a-z-A-Z][0-9]+", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// La chaine représente une cellule
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsCellule(string value)
        {
            // Anchored, so only one letter followed by digits matches, e.g. "A12"; "AB12" does not
            // match.
            return Regex.IsMatch(value, @"^[a-z-A-Z][0-9]+$", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// ON RECUPERE les limites d'une range en fonction du range.Address fait par excel
        /// $A$4:$B$16
        /// </summary>
        /// <param name="value"></param>
        /// <param name="startColonne"></param>
        /// <param name="startLigne"></param>
        /// <param name="endColonne"></param>
        /// <param name="endLigne"></param>
        /// <returns></returns>
        public static void GetLimitesRange(string value, out string startColonne, out string startLigne, out string endColonne, out string endLigne)
        {
            startColonne = string.Empty;
            startLigne = string.Empty;
            endColonne = string.Empty;
            endLigne = string.Empty;

            // Only absolute ranges in the $A$4:$B$16 form match. "A4:B16" leaves all four outputs
            // empty.
            var match = new Regex(@"^\$(?<startColonne>[a-z-A-Z]+)\$(?<startLigne>[0-9]+)\:\$(?<endColonne>[a-z-A-Z]+)\$(?<endLigne>[0-9]+)$", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.IgnorePatternWhitespace).Match(value);
            if (match.Success)
            {
                // With named groups only, Groups[1] to Groups[4] follow the order of the groups in
                // the pattern.
                startColonne = match.Groups[1].Value;
                startLigne = match.Groups[2].Value;
                endColonne = match.Groups[3].Value;
                endLigne = match.Groups[4].Value;
            }
        }

        /// <summary>
        /// La chaine de caractère contient il un chiffre
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsChiffre(string value)
        {
            // True when any digit appears anywhere; IgnoreCase has no effect on digits.
            return Regex.IsMatch(value, @"[0-9]+", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Recuperer la table et le nomdu champ DSTCLI.DSTCLI_COL_IS_FACTURE
        /// </summary>
        /// <param name="value"></param>
        /// <param name="table"></param>
        /// <param name="nomchamp"></param>
        public static void RecupererTableEtNomChamp(string value, out string table, out string nomchamp)
        {
            table = string.Empty;
            nomchamp = string.Empty;

            // The table part is greedy, so the split is at the last dot: "a.b.c" gives table "a.b"
            // and field "c".
            var match = new Regex(@"^(?<table>.+)\.(?<nomchamp>.+)$", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.IgnorePatternWhitespace).Match(value);
            if (match.Success)
            {
                table = match.Groups[1].Value;
                nomchamp = match.Groups[2].Value;
            }
        }

        /// <summary>
        /// Retourner le mapping delphi <nomZone, Type CSharp>
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static Dictionary<string, string> RecupererNomZoneEtType(string value)
        {
            // Groups 2 and 3 hold the type and the zone name; each needs at least one word
            // character, so type is never empty when matched.
            var regex = new Regex(@"^\s+(\w+){0,}[a,A][s,S]\s+(\w+)\s*,\s*(\w+)\s*$", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.IgnorePatternWhitespace);
            var matchs = regex.Matches(value);

            var lists = new Dictionary<string, string>();
            foreach (Match match in matchs)
            {
                string type = match.Groups[2].Value;
                if (string.IsNullOrEmpty(type))
                {
                    type = "var";
                }

                var nomzone = match.Groups[3].Value;
                // On a duplicate zone name the first type found is kept.
                if (!lists.ContainsKey(nomzone))
                {
                    lists.Add(nomzone, type);
                }
            }

            return lists;
        }

        /// <summary>
        /// Recuperer un nom (Variable) suivant une fonction (CalculNbMois)
        /// </summary>
        /// <param name="texte"></param>
        /// <param name="nomFonctionZone"></param>
        /// <returns></returns>
        public static List<string> RetrouverNomZone(string texte, string nomFonctionZone)
        {
            // nomFonctionZone is not escaped. Each result keeps its quotes, e.g. "'nomZone'".
            var regex = new Regex(nomFonctionZone + @"\(\s*(\'\w+\')\s*\)", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.IgnorePatternWhitespace);
            return regex.Matches(texte).Cast<Match>().Select(m => m.Result("$1")).ToList();
        }

        /// <summary>
        /// Remplacer une fonction zone (CalculNbMois('nomZone')) par une valeur
        /// </summary>
        /// <param name="texte"></param>
        /// <param name="nomFonctionZone"></param>
        /// <param name="nomZone"></param>
        /// <param name="valeur"></param>
        /// <returns></returns>
        public static string RemplacerFonctionZoneParValeur(string texte, string nomFonctionZone, string nomZone, string valeur)
        {
            // nomZone and nomFonctionZone are not escaped, and valeur is used as a replacement
            // pattern, so any $ in it is read as a group reference.
            var regex = new Regex(nomFonctionZone + @"\(\s*(\'" + nomZone + @"\')\s*\)", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.IgnorePatternWhitespace);
            return regex.Replace(texte, valeur);
        }

        /// <summary>
        /// Remplacer un nom de table dans une fonction corres (CalculCorres('nomTable','IdTab','FUNTIERS')) avec le nom à la mode syracuse
        /// </summary>
        /// <returns></returns>
        public static string RemplacerNomTableCorresParIdentifiant(string texte, string nomFonctionCorres, string nomTableCorres, string identifiantTable)
        {
            var regex = new Regex(nomFonctionCorres + @"\(\s*(\'" + nomTableCorres + @"\')\s*,\s*(\'\w+\')\s*,\s*(\'\w+\')\s*\)", RegexOptions.IgnoreCase | RegexOptions.Multiline);
            // The function name is always rewritten to CalculCorres, whatever nomFonctionCorres
            // matched; $2 and $3 keep the two quoted arguments.
            return regex.Replace(texte, @"CalculCorres('" + identifiantTable + @"', $2, $3)");
        }

        /// <summary>
        /// Supprimer la clause orderBy ==> Normalement c'est tjs en fin de clause
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        public static string SuprimerClauseOrderBy(string req)
        {
            // Singleline lets this remove from the first "order by" to the end of the text,
            // including an "order by" inside a subquery or a string.
            var regexOrder = new Regex(@"order\s+by(.|\n)*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            return regexOrder.Replace(req, string.Empty);
        }

        /// <summary>
        /// Recuperer tous les noms de champs d'un expression (syrex) non keyword
        /// </summary>
        /// <param name="valeur"></param>
        /// <returns></returns>
        public static List<string> GetChampPourTableur(string valeur)
        {
            if (RegexCompile)
            {
                // With IgnoreCase the case variants in the list are redundant. Names followed by
                // '(' after one letter are excluded, and the leading [A-Z] makes one letter of the
                // name required.
                _regexChiffre ??= new Regex(@"(?<!\.|\'|\w)\b(?!And|and|AND|Ou|ou|OU|Txt|txt|TXT|Ssi|ssi|SSI|Ssiv|ssiv|SSIV|DiffDate|diffdate|DIFFDATE|Sup|sup|SUP|Egal|egal|EGAL|Infequ|infequ|INFEQU|Infe|infe|INFE|Supequ|supequ|SUPEQU|Difftxt|difftxt|DIFFTXT|Different|different|DIFFERENT|Ssierr|ssierr|SSIERR|Majtxt|majtxt|MAJTXT|Majuscule|majuscule|MAJUSCULE|Minuscule|minuscule|MINUSCULE|Capatxt|capatxt|CAPATXT|Capatous|capatous|CAPATOUS|Indiceauxiliaire|indiceauxiliaire|INDICEAUXILIAIRE|Indicetableau|indicetableau|INDICETABLEAU|Bin|bin|BIN|False|false|FALSE|Vrai|vrai|VRAI|True|true|TRUE|Faux|faux|FAUX|Log|log|LOG|Not|not|NOT|Ou|ou|OU|Sqrt|sqrt|SQRT|Xou|xou|XOU|Formatdati|formatdati|FORMATDATI|Formatnum|formatnum|FORMATNUM|Arrondi|arrondi|ARRONDI|Valeurabs|valeurabs|VALEURABS|Dummie|dummie|DUMMIE|Subjectid|subjectid|SUBJECTID|Nulle|nulle|NULLE|Ascii|ascii|ASCII|Chaine|chaine|CHAINE|Indiceval|indiceval|INDICEVAL|Valeurhexa|valeurhexa|VALEURHEXA|Acdec|acdec|ACDEC|Acind|acind|ACIND|Catchval|catchval|CATCHVAL|Decac|decac|DECAC|Decind|decind|DECIND|Schttre|schttre|SCHTTRE|Schttxt|schttxt|SCHTTXT|Schtact|schtact|SCHTACT|Schtind|schtind|SCHTIND|Notableact|notableact|NOTABLEACT|Nbactfer|nbactfer|NBACTFER|Nbactdat|nbactdat|NBACTDAT|Nbactdel|nbactdel|NBACTDEL|Nbactout|nbactout|NBACTOUT|Maxsel|maxsel|MAXSEL|Maxlineout|maxlineout|MAXLINEOUT|Maxlinein|maxlinein|MAXLINEIN|Aujourdat|aujourdat|AUJOURDAT|Ajouteran|ajouteran|AJOUTERAN|Ajoutemois|ajoutemois|AJOUTEMOIS|Ajoutejour|ajoutejour|AJOUTEJOUR|Date|date|DATE|Datejulien|datejulien|DATEJULIEN|Joursem|joursem|JOURSEM|Quantieme|quantieme|QUANTIEME|Msg|msg|MSG|Msg2|msg2|MSG2|Msg3|msg3|MSG3|Msg4|msg4|MSG4|Msg5|msg5|MSG5|Msg6|msg6|MSG6|Msg7|msg7|MSG7|Msg8|msg8|MSG8|Msg9|msg9|MSG9|Msg10|msg10|MSG10|And|and|AND|Date|date|DATE|Diverstype|diverstype|DIVERSTYPE|Msg|msg|MSG|Msg2|msg2|MSG2|Msg3|msg3|MSG3|Msg4|msg4|MSG4|Msg5|msg5|MSG5|Msg6|msg6|MSG6|Msg7|msg7|MSG7|Msg8|msg8|MSG8|Msg9|msg9|MSG9|Msg10|msg10|MSG10|Nulle|nulle|NULLE|Or|or|OR)[A-Z](?![A-z]\()[_a-zA-Z][_a-zA-Z0-9\.]{0,}\b(?=(?:([\s])[a-zA-Z0-9])?|(?:(?:[\s])?(?:(?:\'.*?\')|(?:"".*?"")))?)", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace);
                return _regexChiffre.Matches(valeur).Cast<Match>().Select(m => m.Groups[0].Value).ToList();
            }
            return new Regex(@"(?<!\.|\'|\w)\b(?!And|and|AND|Ou|ou|OU|Txt|txt|TXT|Ssi|ssi|SSI|Ssiv|ssiv|SSIV|DiffDate|diffdate|DIFFDATE|Sup|sup|SUP|Egal|egal|EGAL|Infequ|infequ|INFEQU|Infe|infe|INFE|Supequ|supequ|SUPEQU|Difftxt|difftxt|DIFFTXT|Different|different|DIFFERENT|Ssierr|ssierr|SSIERR|Majtxt|majtxt|MAJTXT|Majuscule|majuscule|MAJUSCULE|Minuscule|minuscule|MINUSCULE|Capatxt|capatxt|CAPATXT|Capatous|capatous|CAPATOUS|Indiceauxiliaire|indiceauxiliaire|INDICEAUXILIAIRE|Indicetableau|indicetableau|INDICETABLEAU|Bin|bin|BIN|False|false|FALSE|Vrai|vrai|VRAI|True|true|TRUE|Faux|faux|FAUX|Log|log|LOG|Not|not|NOT|Ou|ou|OU|Sqrt|sqrt|SQRT|Xou|xou|XOU|Formatdati|formatdati|FORMATDATI|Formatnum|formatnum|FORMATNUM|Arrondi|arrondi|ARRONDI|Valeurabs|valeurabs|VALEURABS|Dummie|dummie|DUMMIE|Subjectid|subjectid|SUBJECTID|Nulle|nulle|NULLE|Ascii|ascii|ASCII|Chaine|chaine|CHAINE|Indiceval|indiceval|INDICEVAL|Valeurhexa|valeurhexa|VALEURHEXA|Acdec|acdec|ACDEC|Acind|acind|ACIND|Catchval|catchval|CATCHVAL|Decac|decac|DECAC|Decind|decind|DECIND|Schttre|schttre|SCHTTRE|Schttxt|schttxt|SCHTTXT|Schtact|schtact|SCHTACT|Schtind|schtind|SCHTIND|Notableact|notableact|NOTABLEACT|Nbactfer|nbactfer|NBACTFER|Nbactdat|nbactdat|NBACTDAT|Nbactdel|nbactdel|NBACTDEL|Nbactout|nbactout|NBACTOUT|Maxsel|maxsel|MAXSEL|Maxlineout|maxlineout|MAXLINEOUT|Maxlinein|maxlinein|MAXLINEIN|Aujourdat|aujourdat|AUJOURDAT|Ajouteran|ajouteran|AJOUTERAN|Ajoutemois|ajoutemois|AJOUTEMOIS|Ajoutejour|ajoutejour|AJOUTEJOUR|Date|date|DATE|Datejulien|datejulien|DATEJULIEN|Joursem|joursem|JOURSEM|Quantieme|quantieme|QUANTIEME|Msg|msg|MSG|Msg2|msg2|MSG2|Msg3|msg3|MSG3|Msg4|msg4|MSG4|Msg5|msg5|MSG5|Msg6|msg6|MSG6|Msg7|msg7|MSG7|Msg8|msg8|MSG8|Msg9|msg9|MSG9|Msg10|msg10|MSG10|And|and|AND|Date|date|DATE|Diverstype|diverstype|DIVERSTYPE|Msg|msg|MSG|Msg2|msg2|MSG2|Msg3|msg3|MSG3|Msg4|msg4|MSG4|Msg5|msg5|MSG5|Msg6|msg6|MSG6|Msg7|msg7|MSG7|Msg8|msg8|MSG8|Msg9|msg9|MSG9|Msg10|msg10|MSG10|Nulle|nulle|NULLE|Or|or|OR)[A-Z](?![A-z]\()[_a-zA-Z][_a-zA-Z0-9\.]{0,}\b(?=(?:([\s])[a-zA-Z0-9])?|(?:(?:[\s])?(?:(?:\'.*?\')|(?:"".*?"")))?)", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace).Matches(valeur).Cast<Match>().Select(m => m.Groups[0].Value).ToList();
        }

        /// <summary>
        /// Retourner une regex pour nettoyer la formule
        /// utilse pour le libellé pour le support Multilingue
        /// </summary>
        /// <param name="formules"></param>
        /// <returns></returns>
        public static Regex GetRegexLangue(IEnumerable<string> formules)
        {
            // The items are joined without escaping, and Aggregate throws on an empty list.
            var pattern = formules.Aggregate((a, b) => a + "|" + b); // On construit un Pattern en supprimant la casse
            return new Regex(pattern, RegexOptions.IgnoreCase);
        }
        #endregion -- GetChampPourTableur

        #region RegexContainsEmail
        public static bool IsEmailValide(string email)
        {
            try
            {
                // Quick reject before MailAddress, whose constructor throws on bad input; every
                // exception is turned into false.
                if (string.IsNullOrEmpty(email) || !StringHelper.Contains(email, "@", StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }

                var mailAddress = new MailAddress(email);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool IsUrlValide(string url)
        {
            // The top-level domain must be 2 or 3 letters, so ".info" fails. "&amp;" sits inside a
            // character class, so it allows the characters &, a, m, p and ; one by one.
            var regex = new Regex(@"^(http|https|ftp)\://[a-zA-Z0-9\-\.]+\.[a-zA-Z]{2,3}(:[a-zA-Z0-9]*)?/?([a-zA-Z0-9\-\._\?\,\'/\\\+&amp;%\$#\=~])*$", RegexOptions.Compiled | RegexOptions.IgnoreCase);
            // A null or empty url returns false before the regex runs.
            return !string.IsNullOrEmpty(url) && regex.IsMatch(url);
        }

        /// <summary>
        /// Verfier le nom doit être alpha numeriqui et sinon avoir certainscaractères autorisés
        /// </summary>
        /// <param name="nom"></param>
        /// <returns></returns>
        public static bool IsNomSQLValide(string nom)
        {
            if (RegexCompile)
            {
                // False when the name contains a character outside letters, digits and . - _ #.
                // Throws on null.
                _regexSQLIdentifier ??= new Regex(@"^(.*)[^a-zA-Z0-9\.\-_#]");
                return !_regexSQLIdentifier.IsMatch(nom);
            }

            return !Regex.IsMatch(nom, @"^(.*)[^a-zA-Z0-9\.\-_#]");
        }
        #endregion

        #region RegexGetAdresseIntInChar
        public static IEnumerable<int> GetEntiers(string adresse)
        {
            // Every run of digits is read as an int, e.g. "R12C3" gives 12 then 3. A run too large
            // for an int throws when that item is enumerated.
            var matchs = new Regex(@"(?<adresse>[0-9]+)").Matches(adresse);
            foreach (Match match in matchs)
            {
                yield return int.Parse(match.Groups[1].Value);
            }
        }
        #endregion -- GetEntiers

        #region EstRangeContientChiffre
        public static bool ContientChiffre(string range)
        {
            if (RegexCompile)
            {
                // The lookahead needs a '$' after at most two letters, so this checks for an
                // absolute reference; all the quantifiers in the main part allow zero.
                _regexRangeContientChiffre ??= new Regex(@"(?=\$?[A-Z]{0,2}\$)(\$?[A-Z]{0,2}\$?[0-9]{0,7})");
                return _regexRangeContientChiffre.IsMatch(range);
            }
            
            return Regex.IsMatch(range, @"(?=\$?[A-Z]{0,2}\$)(\$?[A-Z]{0,2}\$?[0-9]{0,7})");
        }
        #endregion -- EstRangeContientChiffre

        #region IsMultiRange
        /// <summary>
        /// True si sélection sur plusieurs cellules séparées par ; ($D$6;$D$8)
        /// </summary>
        /// <param name="valeur"></param>
        /// <returns></returns>
        public static bool IsSelectedMultiRange(string valeur)
        {
            if (StringHelper.IsStringNullOrEmpty(valeur))
            {
                return false;
            }
            // Only checks that the whole value is wrapped in parentheses, e.g. "($D$6;$D$8)".
            return Regex.IsMatch(valeur, @"^\(.+\)$");
        }
        #endregion -- IsMultiRange

        #region IsContient2Points
        /// <summary>
        /// Contient ':' 
        /// </summary>
        /// <param name="valeur"></param>
        /// <returns></returns>
        public static bool IsContient2Points(string valeur)
        {
            if (StringHelper.IsStringNullOrEmpty(valeur))
            {
                return false;
            }
            return Regex.IsMatch(valeur, @"\:");
        }
        #endregion -- IsContient2Points

        #region IsZoneExcelEntiere
        /// <summary>
        /// Saisie colonne du type $A:$B 
        /// </summary>
        /// <param name="valeur"></param>
        /// <returns></returns>
        public static bool IsZoneExcelEntiere(string valeur)
        {
            // Not anchored, so "$A:$B" inside a longer text also matches. Only upper case is
            // accepted.
            return new Regex(@"\$[A-Z]{1,2}\:\$[A-Z]{1,2}").IsMatch(valeur);
        }
        #endregion -- IsZoneExcelEntiere

        #region
        /// <summary>
        /// Retourner vrai si un séparateur est présent dans une chaine mais non escapé
        /// </summary>
        /// <param name="input"></param>
        /// <param name="separateur"></param>
        /// <param name="echappement"></param>
        /// <returns></returns>
        public static bool HasSeparateurEtIsNotEscaped(string input, char separateur, char echappement)
        {
            // The brackets make a character class, so it also excludes '(' and ')'. It needs one
            // character on each side, so a separator at the start or end is not found. separateur
            // and echappement are not escaped.
            var rg = $@"[^({echappement}{separateur})][{separateur}]+[^({echappement}{separateur})]+"; // On recherche un separateur entre deux texte sans echappement          

            return Regex.IsMatch(input, rg);
        }
        #endregion -- IsEchappement

        #region ExtraireDateTimeProprieteCondition
        /// <summary>
        /// Extraire la datetime d'une condition propriete
        /// Ex: SRVDATEBDD>-P1MT4H notreDateTime est substituée directement 
        /// et la partie 1: text comme P1MT4H
        ///     2: int c'est le signe
        ///     3: nombre1 comme 1
        ///     4: le M de P1M
        ///     5: nombre2 comme 4
        ///     6: le T de T4H
        ///     texte caractères avant le caractère - nombre2 de T4H
        /// </summary>
        /// <param name="texte"></param>
        /// <returns></returns>
        public static string ExtraireDateTimeProprieteCondition(string texte)
        {
            // The "numero" group can never hold anything, because the greedy ".+" before it takes
            // the sign. The text must end with "T".
            var regex = new Regex(@"DATEBDD[>|<]{1}((?<texte>[a-zA-Z]{1,}).+(?<numero>[-|+]){0,}(?<nombre1>[0-9]+)(?<month>[M]{1}).{0,}(?<nombre2>[0-9]+)(?<hour>[T]{1}))$");
            var match = regex.Match(texte);

            if (match.Success && match.Groups.Count > 1)
            {
                // Groups.Count is always greater than 1 here, so a match returns group 1, the text
                // after the comparison sign.
                return match.Groups[1].Value;
            }
            
            return texte;
        }
        #endregion -- ExtraireDateTimeProprieteCondition

        #region SupprimeBaliseHtml
        public static string SupprimeBaliseHtml(string htmlContent)
        {
            var tagPattern = "<.*?>"; // Pattern pour reconnaître les tags 
            // Lazy match removes each tag alone. A '<' with no closing '>' on the same line is
            // kept, since '.' does not cross a newline.
            var htmlStripped = Regex.Replace(htmlContent, tagPattern, string.Empty, RegexOptions.IgnoreCase); // Supprimer tous les tags HTML
            // Only the "&nbsp;" entity is removed; other entities stay as they are.
            return StringHelper.Remplacer(htmlStripped, "&nbsp;", string.Empty); // On supprime les espaces insécables
        }
        #endregion -- SupprimeBaliseHtml

        #region Projet
        /// <summary>
        /// Nom du projet valide
        /// </summary>
        /// <param name="nom"></param>
        /// <returns></returns>
        public static bool IsNomProjetValide(string nom)
        {
            // In the class, "9-_" is a range from '9' to '_'. It lets in ':', ';', '<', '=', '>',
            // '?', '@', upper-case letters, '[', '\', ']' and '^'. '-' itself is not allowed.
            // Empty text is valid.
            return Regex.IsMatch(nom, @"^[a-zA-Z0-9-_.]*$");
        }
        #endregion
    }
}
