/*
 * Converts between column letters, row numbers and A1 or R1C1 addresses, checks and cleans sheet
 * names, and groups the cells of a grid into rectangles of equal values. GetAdresseRC,
 * IsRangeInfini and GetIsRangeLigneIsRangeColonne rely on GetLettreColonne, GetNumeroLigne and
 * GetNumeroColonne, while GetAdresseA1FromRC goes back through GetLettreDuNumero. The public
 * GrouperDansTableau owns a visited grid and calls its private overload, which grows one
 * rectangle, marks its cells and returns where the scan resumes. No method keeps state between
 * calls.
 */
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using GalroVik.FW.Helper;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.Struct;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;



namespace MyTableur.FW.FW.Helper
{
    public static partial class TableurHelper
    {
        /// <summary>
        /// Builds the base-26 column name recursively, with no zero digit: the prefix comes from
        /// (numero - 1) / 26, and a remainder of 0 stands for Z. For 28, the prefix from 27 / 26 =
        /// 1 is A and 28 % 26 = 2 is B, giving AB. For 52, the prefix is again A and the remainder
        /// 0 becomes 26, giving AZ.
        /// </summary>
        public static string GetLettreDuNumero(int numero)
        {
            var str = string.Empty;
            if (numero > 26)
            {
                str = GetLettreDuNumero((numero - 1) / 26);
            }

            var reste = numero % 26;
            if (reste == 0)
            {
                reste = 26;
            }

            // 65 is the character code of A, so remainders 1 to 26 map to A to Z.
            string resteLettre = ((char)(reste + 65 - 1)).ToString();
            return str + resteLettre;
        }

        /// <summary>
        /// Inverse of GetLettreDuNumero: each letter counts from A = 1 and is weighted by 26 to the
        /// power of its distance from the end, so AB gives 1*26 + 2 = 28. Only uppercase letters
        /// give meaningful digits, and an empty string gives 0.
        /// </summary>
        public static int GetNumeroColonne(string lettreColonne)
        {
            var numero = 0;
            var num = lettreColonne.Length;
            for (var i = 0; i < num; i++)
            {
                numero += ((lettreColonne[i] - 65) + 1) * (int)Math.Pow(26, num - i - 1);
            }

            return numero;
        }

        /// <summary>
        /// Returns the letters before the first digit, so B12 gives B, and a string with no digit
        /// is returned whole. For a range, only the part before the first colon is read. An address
        /// that starts with a digit gives null, which IsRangeInfini checks for, and an empty string
        /// makes the [0] index throw.
        /// </summary>
        public static string GetLettreColonne(string adresseCellule)
        {
            //normalement si y a un : on va prendre que la première moité
            if (adresseCellule.Contains(':'))
            {
                adresseCellule = adresseCellule.Split(':')[0];
            }

            //on commence forcement sur une colonne si le premier charactere est un nombre X n'est pas une adresse vald
            if (adresseCellule[0].IsIn('0', '1', '2', '3', '4', '5', '6', '7', '8', '9'))
            {
                return null;
            }

            for (var i = 0; i < adresseCellule.Length; i++)
            {
                if (adresseCellule[i].IsIn('0', '1', '2', '3', '4', '5', '6', '7', '8', '9'))
                {
                    return adresseCellule.Substring(0, i);
                }
            }

            return adresseCellule;
        }



        /// <summary>
        /// Parses everything from the first digit on, so B12 gives 12; for a range, only the part
        /// before the first colon is read. An address that does not end in a digit, such as the
        /// whole column B, gives 0, which callers treat as having no row. A letter between digits,
        /// as in A1B2, makes int.Parse throw a FormatException.
        /// </summary>
        public static int GetNumeroLigne(string adresseCellule)
        {
            //normalement si y a un : on va prendre que la première moité
            if (adresseCellule.Contains(':'))
            {
                adresseCellule = adresseCellule.Split(':')[0];
            }

			//on vérif que on se termine sur un numéro si on se termine sut une letter alors c'est une range de colonne entiere
			if (!adresseCellule[adresseCellule.Length - 1].IsIn('0', '1', '2', '3', '4', '5', '6', '7', '8', '9'))
            {
            	return 0;
            }

            for (var i = 0; i < adresseCellule.Length; i++)
            {
                if (adresseCellule[i].IsIn('0', '1', '2', '3', '4', '5', '6', '7', '8', '9'))
                {
                    return int.Parse(adresseCellule.Substring(i));
                }
            }

            throw new InterneException("On a pas pu trouver le numéro de ligne de l'adresse : " + adresseCellule + ".");
        }

        /// <summary>
        /// S'occupe de convertir les index de couleurs dans le format d'excel en win.
        /// </summary>
        /// <param name="colorIndex">L'index de couleur.</param>
        /// <param name="color">La couleur entière.</param>
        public static int ConvertExcelColorToWPF(int colorIndex, int color)
        {
            // Indices 1 to 56 are looked up in a fixed table, and any other index, including 0 and
            // negatives, falls through to converting the packed color.
            if (colorIndex > 0)
            {
                switch (colorIndex)
                {
                    case 1:
                        return 0;
                    case 2:
                        return 16777215;
                    case 3:
                        return 16711680;
                    case 4:
                        return 65280;
                    case 5:
                        return 255;
                    case 6:
                        return 16776960;
                    case 7:
                        return 16711935;
                    case 8:
                        return 65535;
                    case 9:
                        return 8388608;
                    case 10:
                        return 32768;
                    case 11:
                        return 128;
                    case 12:
                        return 8421376;
                    case 13:
                        return 8388736;
                    case 14:
                        return 32896;
                    case 15:
                        return 12632256;
                    case 16:
                        return 8421504;
                    case 17:
                        return 10066431;
                    case 18:
                        return 10040166;
                    case 19:
                        return 16777164;
                    case 20:
                        return 13434879;
                    case 21:
                        return 6684774;
                    case 22:
                        return 16744576;
                    case 23:
                        return 26316;
                    case 24:
                        return 13421823;
                    case 25:
                        return 128;
                    case 26:
                        return 16711935;
                    case 27:
                        return 16776960;
                    case 28:
                        return 65535;
                    case 29:
                        return 8388736;
                    case 30:
                        return 8388608;
                    case 31:
                        return 32896;
                    case 32:
                        return 255;
                    case 33:
                        return 52479;
                    case 34:
                        return 13434879;
                    case 35:
                        return 13434828;
                    case 36:
                        return 16777113;
                    case 37:
                        return 10079487;
                    case 38:
                        return 16751052;
                    case 39:
                        return 13408767;
                    case 40:
                        return 16764057;
                    case 41:
                        return 3368703;
                    case 42:
                        return 3394764;
                    case 43:
                        return 10079232;
                    case 44:
                        return 16763904;
                    case 45:
                        return 16750848;
                    case 46:
                        return 16737792;
                    case 47:
                        return 6710937;
                    case 48:
                        return 9868950;
                    case 49:
                        return 13158;
                    case 50:
                        return 3381606;
                    case 51:
                        return 13056;
                    case 52:
                        return 3355392;
                    case 53:
                        return 10040064;
                    case 54:
                        return 10040166;
                    case 55:
                        return 3355545;
                    case 56:
                        return 3355443;
                }
            }
            // Swaps the low and high bytes of the 24-bit value and keeps the middle byte: the high
            // byte is divided down by 65536 and the low byte is multiplied up by 65536. For
            // example, 0x123456 becomes 0x563412. The masks drop any bits above the low 24.
            return (color & 16711680) / 65536 + (color & 65280) + (color & 255) * 65536;
        }

        /// <summary>
        /// Splits the grid into rectangles of equal values and returns, for each distinct non-null
        /// value, the addresses of its rectangles in scan order. With isXPuisY, the scan goes row
        /// by row and each rectangle grows right first, then down; otherwise it goes column by
        /// column and grows down first, then right. The dictionary uses equalityComparer for its
        /// keys, so values it deems equal share one list.
        /// </summary>
        public static Dictionary<T, List<string>> GrouperDansTableau<T>(ITableau<T> tableau
            , int colonneCelluleHautGauche, int ligneCelluleHautGauche
            , IEqualityComparer<T> equalityComparer
            , bool isXPuisY)
            where T : class

        {
            var dejaPasse = new Dictionary<T, List<string>>(equalityComparer);

            // Shared with every call of the overload, so a cell already inside a rectangle never
            // starts or joins another one.
            var isVisited = new bool[tableau.Largeur, tableau.Hauteur];

            if (isXPuisY)
            {
                for (var y = 0; y < tableau.Hauteur; y++)
                {
                    for (var x = 0; x < tableau.Largeur; x++)
                    {
                        if (!isVisited[x, y])
                        {
                            // The overload returns the last column of the rectangle it built, and
                            // assigning that to x lets x++ resume just past it. This is what skips
                            // the start cell, which is never marked visited.
                            x = GrouperDansTableau(tableau, isVisited, x, y, dejaPasse, equalityComparer, true, colonneCelluleHautGauche, ligneCelluleHautGauche);
                        }
                    }
                }
            }
            else
            {
                for (var x = 0; x < tableau.Largeur; x++)
                {
                    for (var y = 0; y < tableau.Hauteur; y++)
                    {
                        if (!isVisited[x, y])
                        {
                            y = GrouperDansTableau(tableau, isVisited, x, y, dejaPasse, equalityComparer, false, colonneCelluleHautGauche, ligneCelluleHautGauche);
                        }
                    }
                }
            }


            return dejaPasse;
        }

        /// <summary>
        /// Returns an empty string for an acceptable name. Otherwise it returns a leading newline,
        /// the invalid-name header and one newline-prefixed line for each broken rule: more than 31
        /// characters, or any of : \ / ? * [ ]. A name that breaks both rules gets both lines, the
        /// length line first.
        /// </summary>
        public static string IsNomFeuilleOuGraphiqueCompatibleTableur(string chaineDeCaracteres)
        {
            var result = string.Empty;
            if (chaineDeCaracteres.Length > 31)
            {
                result += "\n" + Traduction.rs_NomFeuilleNomDepasse31Caracteres;
            }

            if (chaineDeCaracteres.Contains(":") || chaineDeCaracteres.Contains(@"\") || chaineDeCaracteres.Contains("/") || chaineDeCaracteres.Contains("?") ||
                chaineDeCaracteres.Contains("*") || chaineDeCaracteres.Contains("[") || chaineDeCaracteres.Contains("]"))
            {
                result += "\n" + Traduction.rs_NomFeuilleNomContientCaracteresSuivants;
            }

             if (!string.IsNullOrEmpty(result))
            {
                // The header is inserted first and the newline second, so the newline ends up in
                // front of the header.
                result = result.Insert(0, Traduction.rs_VousAvezTapeNomFeuilleGraphiqueNonValide);
                result = result.Insert(0, "\n");
            }

            return result;
        }

        /// <summary>
        /// Null or empty input returns the translated rs_Vide text; otherwise \ / ? * [ and ] each
        /// become an underscore, so a\b?c gives a_b_c.
        /// </summary>
        public static string NettoyerNomFeuille(string valeur)
        {
            if (string.IsNullOrEmpty(valeur))
            {
                return Traduction.rs_Vide;
            }

            return valeur.Replace(@"\", "_").Replace("/", "_").Replace("?", "_").Replace("*", "_").Replace("[", "_").Replace("]", "_");
        }

		/// <summary>
		/// Groups ranges by their Parent worksheet, with worksheets in the order first met and
		/// ranges kept in input order. Each lookup is a linear search using the worksheet's Equals.
		/// </summary>
		internal static List<FeuilleCellule> ToFeuilleCellules(this IEnumerable<IMyRange> zone)
        {
            var grouperParFeuille = new List<FeuilleCellule>();
            foreach (var range in zone)
            {
                var worksheet = range.Parent;
                var feuilleCellule = grouperParFeuille.FirstOrDefault(x => x.Worksheet.Equals(worksheet));
                if (feuilleCellule == null)
                {
                    feuilleCellule = new FeuilleCellule(worksheet);
                    grouperParFeuille.Add(feuilleCellule);
                }
                feuilleCellule.Cellules.Add(range);
            }

            return grouperParFeuille;
        }


        /// <summary>
        /// Grows one rectangle from (x, y). It first extends along the main direction while cells
        /// are unvisited and equal to the start value, then adds whole rows (or columns) of that
        /// width only if every cell in them qualifies. For example, with isXpuisY on the grid A A /
        /// A B, the first row extends to x = 1, the second row fails at B, so the rectangle is the
        /// first row and 1 is returned.
        /// </summary>
        private static int GrouperDansTableau<T>(ITableau<T> tableau,
                                                    bool[,] isVisited,
                                                    int x,
                                                    int y,
                                                    IDictionary<T, List<string>> dejaPasse,
                                                    IEqualityComparer<T> equalityComparer,
                                                    bool isXpuisY,
                                                    int colonneCelluleHautGauche
            , int ligneCelluleHautGauche)
            where T : class
        {
            var valeur = tableau[x, y];
            T valeurX;
            var wantedFinalPosX = x;
            var wantedFinalPosY = y;

            string valueRange;


            if (isXpuisY)
            {
                for (var i = x + 1; i < tableau.Largeur; i++)
                {
                    valeurX = tableau[i, y];
                    if (isVisited[i, y] || !Compare(valeur, valeurX, equalityComparer))
                    {
                        break;
                    }

                    wantedFinalPosX = i;
                    isVisited[i, y] = true;
                }

                for (var i = y + 1; i < tableau.Hauteur; i++)
                {
                    //on parcours toute la largeur pour voir si il faut incrementer la hauteur
                    var isSquare = true;
                    for (var j = x; j <= wantedFinalPosX; j++)
                    {
                        valeurX = tableau[j, i];
                        if (isVisited[j, i] || !Compare(valeur, valeurX, equalityComparer))
                        {
                            isSquare = false;
                            break;
                        }
                    }

                    if (!isSquare)
                    {
                        break;
                    }

                    wantedFinalPosY = i;
                    for (var j = x; j <= wantedFinalPosX; j++)
                    {
                        isVisited[j, i] = true;
                    }
                }
            }
            else
            {
                for (var i = y + 1; i < tableau.Hauteur; i++)
                {
                    valeurX = tableau[x, i];
                    if (isVisited[x, i] || !Compare(valeur, valeurX, equalityComparer))
                    {
                        break;
                    }

                    wantedFinalPosY = i;
                    isVisited[x, i] = true;
                }

                for (var i = x + 1; i < tableau.Largeur; i++)
                {
                    //on parcours toute la hauteur pour voir si il faut incrementer la largeur
                    var isSquare = true;
                    for (var j = y; j <= wantedFinalPosY; j++)
                    {
                        valeurX = tableau[i, j];
                        if (isVisited[i, j] || !Compare(valeur, valeurX, equalityComparer))
                        {
                            isSquare = false;
                            break;
                        }
                    }

                    if (!isSquare)
                    {
                        break;
                    }

                    wantedFinalPosX = i;
                    for (var j = y; j <= wantedFinalPosY; j++)
                    {
                        isVisited[i, j] = true;
                    }
                }
            }



            // The column letter comes from colonneCelluleHautGauche plus y and the row number from
            // ligneCelluleHautGauche plus x. A one-cell rectangle gives a single address, and a
            // larger one gives start:end.
            valueRange = GetLettreDuNumero(colonneCelluleHautGauche + y) + (ligneCelluleHautGauche + x);
            if (x != wantedFinalPosX || y != wantedFinalPosY)
            {
                valueRange = valueRange + ":" + GetLettreDuNumero(colonneCelluleHautGauche + wantedFinalPosY) + (ligneCelluleHautGauche + wantedFinalPosX);
            }

            // Rectangles of null values are still formed and marked visited, but they are never
            // recorded, so null is absent from the result.
            if (valeur is not null)
            {
                if (dejaPasse.ContainsKey(valeur))
                {
                    dejaPasse[valeur].Add(valueRange);
                }
                else
                {
                    dejaPasse.Add(valeur, new List<string>(new[] { valueRange }));
                }
            }

            return isXpuisY ? wantedFinalPosX : wantedFinalPosY;
        }

        private static bool Compare<T>(T valeurLocal, T valeurRemote, IEqualityComparer<T> equalityComparer)
        {
            if (equalityComparer != null)
            {
                return equalityComparer.IsEquals(valeurLocal, valeurRemote);
            }

            return Equals(valeurLocal, valeurRemote);
        }

        /// <summary>
        /// Uses the first cell only, so both B12 and B12:C4 give R12C2. A whole column gives row 0,
        /// and an address that starts with a digit passes null to GetNumeroColonne, which then
        /// throws.
        /// </summary>
        public static string GetAdresseRC(string adresseA1)
        {
            return "R" + GetNumeroLigne(adresseA1) + "C" + GetNumeroColonne(GetLettreColonne(adresseA1));
        }

        /// <summary>
        /// Rewrites each colon-separated part that holds more than one integer from R-row-C-column
        /// form into letters and a row number, and leaves parts with at most one integer unchanged.
        /// For example, R1C123:R2C4 gives DS1:D2.
        /// </summary>
        public static string GetAdresseA1FromRC(string adresseRC)
        {
            var elements = adresseRC.Split(':');

            var builder = new StringBuilder();

            for (var i = 0; i < elements.Length; i++)
            {
                var elt = elements[i];
                if (i > 0)
                {
                    builder.Append(':');
                }

                if (ContainsDoubleRange(elt))
                {
                    builder.Append(StripDoubleRange(elt));
                }
                else
                {
                    builder.Append(elt);
                }
            }

            return builder.ToString();
        }

        private static bool ContainsDoubleRange(string elt)
        {
            var entiers = RegexHelper.GetEntiers(elt);
            return entiers.Count() > 1;
        }

        /// <summary>
        /// Suppose l'entrée est de la forme R1C123, on récupère 1 et 123, et on retransforme 123 en colonne R1C123 -> DS1, renvoie "DS1"
        /// </summary>
        private static string StripDoubleRange(string range)
        {
            var numbers = RegexHelper.GetEntiers(range).ToList();
            var colonne = numbers[1];
            var ligne = numbers[0];

            return GetLettreDuNumero(colonne) + ligne;
        }

        /// <summary>
        /// Multi-range selections give (false, false). Otherwise, a null or empty column part, or
        /// the single letter R, gives (true, true), so a column-R address such as R5 also gives
        /// (true, true). Letters with row 0 give (true, false), and anything else gives (false,
        /// false).
        /// </summary>
        public static Tuple<bool, bool> IsRangeInfini(string adresse)
        {
            if (RegexHelper.IsSelectedMultiRange(adresse))
            {
                return Tuple.Create(false, false);
            }

            var colonneLetter = GetLettreColonne(adresse);

            if (string.IsNullOrEmpty(colonneLetter) || colonneLetter == "R")
            {
                return Tuple.Create(true, true);
            }

            if (GetNumeroLigne(adresse) == 0)
            {
                return Tuple.Create(true, false);
            }

            return Tuple.Create(false, false);
        }

        /// <summary>
        /// Joins the sorted pairs as key, separator, value and a semicolon, after trimming leading
        /// zeros from each key. With ',' as separator, {"2": "x", "1,3": "y"} gives 1,3,y;2,0,x;
        /// and a key of 0,0 becomes ,0.
        /// </summary>
        public static string AssemblerString(Dictionary<string, string> dico, char separateur)
        {
            return AssemblerStringEnListe(dico, separateur).Aggregate(string.Empty, (current, tuple) => current +
                                                                       tuple.Item1.TrimStart('0') + separateur + tuple.Item2 + ';');
        }

        /// <summary>
        /// Normalizes each key to first-separator-second form: an empty key becomes 0 sep 0, and a
        /// key without the separator gets sep 0 appended. It then sorts on both parts read as short
        /// integers, and parts that do not parse, including values over 32767, sort as 0. Keys that
        /// normalize alike, such as 2 and 2,0, make Add throw an ArgumentException.
        /// </summary>
        public static List<Tuple<string, string>> AssemblerStringEnListe(Dictionary<string, string> dico, char separateur)
        {
            var dicoTemporaire = new Dictionary<string, string>();


            foreach (var kvp in dico)
            {
                if (string.IsNullOrEmpty(kvp.Key))
                {
                    dicoTemporaire.Add("0" + separateur + "0", kvp.Value);
                    continue;
                }

                if (!kvp.Key.Contains(separateur))
                {
                    dicoTemporaire.Add(kvp.Key + separateur + "0", kvp.Value);
                    continue;
                }

                dicoTemporaire.Add(kvp.Key, kvp.Value);
            }

            var listeTemp = new List<Tuple<string, string>>();
            foreach (var item in dicoTemporaire.OrderBy(x => short.TryParse(x.Key.Split(separateur)[0], out var ordre) ? ordre : (short)0)
                                               .ThenBy(x => short.TryParse(x.Key.Split(separateur)[1], out var ordre) ? ordre : (short)0))
            {
                listeTemp.Add(Tuple.Create(item.Key, item.Value));
            }

            return listeTemp;
        }

        internal static bool ContainsRangeSeparator(string adresse)
        {
            return adresse.Contains(':');
        }

        /// <summary>
        /// Compares the two corners from GetLimitesRange. A single cell gives (true, true), a span
        /// along one row with a growing column gives (true, false), and a span down one column with
        /// a growing row gives (false, true). Rectangles and corners given in reverse order give
        /// (false, false).
        /// </summary>
        public static (bool isEntiereHorizontale, bool isEntiereVerticale) GetIsRangeLigneIsRangeColonne(string range)
        {
            var singleId = range;
            RegexHelper.GetLimitesRange(singleId, out var colonne1, out var ligne1, out var colonne2, out var ligne2);
            if (colonne1 == colonne2 && ligne1 == ligne2)
            {
                return (true, true);
            }

            if (GetNumeroColonne(colonne1) < GetNumeroColonne(colonne2) && ligne1 == ligne2)
            {
                return (true, false);
            }

            if (GetNumeroLigne(ligne1) < GetNumeroLigne(ligne2) && colonne1 == colonne2)
            {
                return (false, true);
            }

            return (false, false);
        }

        /// <summary>
        /// Resolves a zone name to a Zone, or null. A sheet-qualified name that is not a
        /// whole-sheet zone is first retried as its cell part within the named sheet, with quotes
        /// trimmed; if that fails, the search continues with the full name. With a current sheet,
        /// only zones named sheet!name for that sheet count. Without one, a sheet-level zone whose
        /// part after ! matches wins over a global zone, and the first match in list order is
        /// returned.
        /// </summary>
        public static Zone? GetZonePerName(string nomZone, string nomFeuilleEnCours, List<Zone> zones)
        {
            if (nomZone.Contains('!') && !RegexHelper.IsZoneExcelEntiere(nomZone))
            {
                var zoneParse = nomZone.Split('!');
                var feuilleCible = zoneParse[0].Trim('\'');
                var zoneFounded = GetZonePerName(zoneParse[1], feuilleCible, zones);
                if (zoneFounded != null)
                {
                    return zoneFounded;
                }
            }
            else if (RegexHelper.IsZoneExcelEntiere(nomZone))
            {
                // Zone is a struct, so FirstOrDefault yields default(Zone) on no match, and the
                // comparison with default is what detects the miss.
                var zoneEntiere = zones?.FirstOrDefault(z => z.Nom == nomZone);
                if (zoneEntiere != null && !zoneEntiere.Value.Equals(default(Zone)))
                {
                    return zoneEntiere;
                }
            }

            if (!string.IsNullOrEmpty(nomFeuilleEnCours))
            {
                // A default result counts as a miss, and returning null here skips the searches
                // without a sheet below.
                var perFeuilleByName = zones.FirstOrDefault(z => z.Nom.Split('!')[0] == nomFeuilleEnCours && z.Nom.Split('!')[1] == nomZone);
                if (!perFeuilleByName.Equals(default(Zone)))
                {
                    return perFeuilleByName;
                }

                return null;
            }

            var tableurZones = zones.Where(z => z.Nom.Contains('!')).ToList();
            var referencesGlobales = zones.Except(tableurZones);
            foreach (var tableurZone in tableurZones)
            {
                var partieCellule = tableurZone.Nom.Split('!')[1];
                if (nomZone == partieCellule)
                {
                    return tableurZone;
                }
            }

            foreach (var tableurZone in referencesGlobales)
            {
                if (tableurZone.Nom == nomZone)
                {
                    return tableurZone;
                }
            }

            return null;
        }
    }
}
