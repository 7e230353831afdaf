/*
 * Reads delimited flat text files into lists of cells. It extracts a header line, streams rows
 * from one or more files with header and first-line offsets and an optional row cap, and rejoins
 * quoted cells that span several physical lines. Splitting lines into cells and adding columns are
 * left to caller delegates. ChargerFichierPlat builds a DonneesTableEnumerable with padded default
 * headers. Methods that open a reader register the code-page provider first, so legacy encodings
 * resolve.
 */
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyFile.Data.Helper;
using GalroVik.FW.Classe;
using GalroVik.FW.Interface;
using GalroVik.FW.MyEnum;
using GalroVik.FW.Struct;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace GalroVik.FW.Helper
{
    public static class FichierPlatHelper
    {
        #region Methods

        private static List<string> DefinirEnteteFichier(StreamReader fileStream,
            int noLigne,
            Func<List<string>, List<string>> definirEnteteFichier,
            Func<List<string>, string, bool, List<string>> ajouterColonne,
            Func<string, List<string>> decouperColonne)
        {
            var noLine = 0;
            var filePath = string.Empty;
            if (fileStream.BaseStream is FileStream fileStreamX)
            {
                filePath = fileStreamX.Name;
            }

            while (!fileStream.EndOfStream)
            {
                var lineData = decouperColonne(fileStream.ReadLine());
                lineData = ajouterColonne(lineData, filePath, noLine == noLigne - 1);
                noLine++;
                if (noLine == noLigne)
                {
                    return definirEnteteFichier(lineData);
                }
            }

            return null;
        }

        public static List<string> DefinirEnteteFichier(MyDisposable<Stream> stream,
            int noLigne,
            Func<List<string>, List<string>> definirEnteteFichier,
            Func<List<string>, string, bool, List<string>> ajouterColonne,
            Func<string, List<string>> decouperColonne,
            EnumEncodage encodage)
        {
            // Rewinds so the header is counted from the first line even if the stream was read
            // before. leaveOpen keeps the caller's stream usable after the reader is disposed. A
            // byte order mark overrides the requested encoding.
            stream.Element.Seek(0, SeekOrigin.Begin);
            EnregistrerCodePage();
            using var reader = new StreamReader(stream.Element, EnumEncodageHelper.GetEncoding(encodage), detectEncodingFromByteOrderMarks: true, leaveOpen: true);

            return DefinirEnteteFichier(reader, noLigne, definirEnteteFichier, ajouterColonne, decouperColonne);
        }

        /// <summary>
        /// With hasEntete, the first row becomes the header through definirEnteteFichier; without
        /// it, the first row stays as data.
        /// </summary>
        public static RetourAvecErreur<DonneesTableEnumerable> ChargerFichierPlat(IEnumerable<List<string>> ligneCellules, bool hasEntete, Func<List<string>, List<string>> definirEnteteFichier)
        {
            var entetes = new List<string>();
            var curseur = ligneCellules.GetEnumerator();
            // With no rows, the empty-file error is returned.
            var premiereLigne = curseur.MoveNext() ? curseur.Current : null;
            string defaultTitle;
            var hasSuivant = true;
            if (premiereLigne == null)
            {
                return new RetourAvecErreur<DonneesTableEnumerable>(Traduction.rs_FichierPlatNePeutPasEtreVide);
            }

            if (hasEntete)
            {
                entetes.AddRange(definirEnteteFichier(premiereLigne));
                hasSuivant = curseur.MoveNext();
            }

            // Headers are padded to the width of the first data row only. Example: header
            // ["Titre2"] and a two-cell row adds "Titre2", which already exists, so "_Titre2" is
            // used.
            var ligne = hasSuivant ? curseur.Current : null;
            while (ligne != null && ligne.Count > entetes.Count)
            {
                defaultTitle = "Titre" + (entetes.Count + 1);
                while (entetes.Contains(defaultTitle))
                {
                    defaultTitle = "_" + defaultTitle;
                }

                entetes.Add(defaultTitle);
            }

            // Maps each header name to its column index ignoring case; names must be unique
            // ignoring case, since ToDictionary throws on a duplicate key.
            var entetesKeyIndex2 = entetes.EnumererAvecIndex().ToDictionary(cktKey => cktKey.Element, cktValeur => cktValeur.Index, StringComparer.OrdinalIgnoreCase);

            IEnumerable<RetourAvecErreur<IReadOnlyList<string>>> cellulesParLigne;
            // Rows are not copied: the remaining rows are read lazily from the same enumerator
            // that produced the header.
            if (hasSuivant)
            {
                cellulesParLigne = ToRetoureAvecErreurCollection(curseur);
            }
            else
            {
                IEnumerable<RetourAvecErreur<IReadOnlyList<string>>> cellulesParLigne2 = new List<RetourAvecErreur<IReadOnlyList<string>>>();
                cellulesParLigne = cellulesParLigne2;
            }

            return new DonneesTableEnumerable(entetes, cellulesParLigne, entetesKeyIndex2);
        }

        /// <summary>
        /// do/while because the enumerator already sits on the first data row; testing MoveNext
        /// first would skip it.
        /// </summary>
        private static IEnumerable<RetourAvecErreur<IReadOnlyList<string>>> ToRetoureAvecErreurCollection(IEnumerator<List<string>> curseur)
        {
            do
            {
                yield return new RetourAvecErreur<IReadOnlyList<string>>(curseur.Current);
            } while (curseur.MoveNext());
        }

        /// <summary>
        /// noLigneEntete and noPremiereLigneImportation are one-based. ToList forces all reading
        /// inside the try, so a malformed quoted cell or an I/O error comes back as an error result
        /// instead of surfacing during later enumeration.
        /// </summary>
        public static RetourAvecErreur<IEnumerable<List<string>>> ChargerDossierPlat(IEnumerable<RetourAvecErreurDisposable<MyDisposable<Stream>>> stream,
            bool hasEntete,
            int noLigneEntete,
            int noPremiereLigneImportation,
            Func<List<string>, string, bool, List<string>> ajouterColonne,
            Func<string, List<string>> decouperColonne,
            string separateurTexte,
            char delimiteurTexte,
            char caractereEchapement,
            EnumEncodage encodage,
            int nbLignesACharger)
        {
            try
            {
                return RetourAvecErreurHelper.Create((IEnumerable<List<string>>)charger(stream, hasEntete, noLigneEntete, noPremiereLigneImportation, ajouterColonne, decouperColonne, separateurTexte, delimiteurTexte, caractereEchapement, encodage, nbLignesACharger).ToList());
            }
            catch (Exception ex)
            {
                return new RetourAvecErreur<IEnumerable<List<string>>>(ex);
            }
        }

        /// <summary>
        /// Streams with a null element are skipped and do not count as the first file. Only the
        /// first file supplies a header line. nbLignesACharger of 0 or less means no cap; otherwise
        /// the header counts too, so a cap of 3 gives the header and two data rows.
        /// </summary>
        private static IEnumerable<List<string>> charger(IEnumerable<RetourAvecErreurDisposable<MyDisposable<Stream>>> stream, bool hasEntete, int noLigneEntete, int noPremiereLigneImportation, Func<List<string>, string, bool, List<string>> ajouterColonne, Func<string, List<string>> decouperColonne, string separateurTexte, char delimiteurTexte, char caractereEchapement, EnumEncodage encodage, int nbLignesACharger)
        {
            EnregistrerCodePage();
            var isPremierFichier = true;
            var nbLignesChargees = 0;
            foreach (var item in stream)
            {
                if (item.Element.Element != null)
				{
                    item.Element.Element.Seek(0, SeekOrigin.Begin);
                    var filePath = string.Empty;
                    if (item.Element.Element is FileStream fileStream)
                    {
                        filePath = fileStream.Name;
                    }
                    // Without leaveOpen, disposing this reader also closes the underlying stream.
                    using var fileReader = new StreamReader(item.Element.Element, EnumEncodageHelper.GetEncoding(encodage), detectEncodingFromByteOrderMarks: true);

                    var isEntete = hasEntete && isPremierFichier;
                    foreach (var ligne in charger(fileReader, hasEntete, noLigneEntete - 1, noPremiereLigneImportation - 1, isPremierFichier, separateurTexte, delimiteurTexte, caractereEchapement, decouperColonne))
                    {
                        yield return ajouterColonne(ligne, filePath, isEntete);
                        isEntete = false;
                        nbLignesChargees++;
                        if (nbLignesACharger > 0 && nbLignesChargees >= nbLignesACharger)
                        {
                            yield break;
                        }
                    }
                    isPremierFichier = false;
                }
            }
        }

        /// <summary>
        /// Indices are zero-based and count logical records, so a quoted cell spanning three
        /// physical lines advances curseurLigne by one. The header index is never returned as data,
        /// even when it is at or after noPremiereLigneImportation.
        /// </summary>
        private static IEnumerable<List<string>> charger(StreamReader fileReader, bool hasEntete, int noLigneEntete, int noPremiereLigneImportation, bool isPremierFichier, string separateurTexte, char delimiteurTexte, char caractereEchapement, Func<string, List<string>> decouperColonne)
        {
            var curseurLigne = 0;
            while (!fileReader.EndOfStream)
            {
                var ligne = charger(fileReader, separateurTexte, delimiteurTexte, caractereEchapement, decouperColonne);
                if (ligne == null)
                {
                    break;
                }
                if (hasEntete && curseurLigne == noLigneEntete)
                {
                    if (isPremierFichier)
                    {
                        yield return ligne;
                    }
                }
                else if (curseurLigne >= noPremiereLigneImportation)
                {
                    yield return ligne;
                }
                curseurLigne++;
            }
        }

        /// <summary>
        /// Reads one record. Suppose the last cell opens with delimiteurTexte but is unclosed: it
        /// is the delimiter alone, lacks a closing delimiter, or has its closing delimiter preceded
        /// by caractereEchapement. Then the following lines are appended and the whole record is
        /// split again. With a double quote, a last cell "abc continues while "abc" ends the
        /// record. decouperColonne must return at least one cell for Last.
        /// </summary>
        private static List<string> charger(StreamReader fileReader, string separateurTexte, char delimiteurTexte, char caractereEchapement, Func<string, List<string>> decouperColonne)
        {
            var fileLineReaded = fileReader.ReadLine();
            if (fileLineReaded == null)
            {
                return null;
            }
            var ligneCellules = decouperColonne(fileLineReaded);
            var lastCellulle = ligneCellules.Last();
            if (!lastCellulle.StartsWith(delimiteurTexte.ToString(), StringComparison.Ordinal))
            {
                return ligneCellules;
            }
            if (lastCellulle == delimiteurTexte.ToString() || lastCellulle.EndsWith(delimiteurTexte.ToString(), StringComparison.OrdinalIgnoreCase) == false ||
                lastCellulle.EndsWith(delimiteurTexte.ToString(), StringComparison.OrdinalIgnoreCase) && lastCellulle[lastCellulle.Length - 2] == caractereEchapement)
            {
                var ligneSuivante = charger(fileReader, separateurTexte, delimiteurTexte, fileLineReaded);
                fileLineReaded += ligneSuivante;
                ligneCellules = decouperColonne(fileLineReaded);
            }

            return ligneCellules;
        }

        /// <summary>
        /// Reads up to 100 continuation lines, joined with Environment.NewLine, so the result
        /// starts with a newline and appends straight after the opening line. It stops when a
        /// line's leading field, cut at separateurTexte, is the delimiter alone or ends with it
        /// unescaped by a backslash. separateurTexte must be exactly one character for
        /// Convert.ToChar.
        /// </summary>
        private static string charger(StreamReader fileReader, string separateurTexte, char delimiteurTexte, string ligneCellules)
        {
            var cellulle = string.Empty;
            var curseur = 100;
            var hasFin = false;
            while (curseur != 0 && !hasFin)
            {
                var lineData = fileReader.ReadLine();
                if (lineData == null)
                {
                    break;
                }
                cellulle = cellulle + Environment.NewLine + lineData;
                var firstData = lineData.Split(Convert.ToChar(separateurTexte)).First();
                if (firstData != delimiteurTexte.ToString())
                {
                    if (firstData.EndsWith(delimiteurTexte.ToString(), StringComparison.OrdinalIgnoreCase) == false || (firstData.EndsWith(delimiteurTexte.ToString(), StringComparison.OrdinalIgnoreCase) && firstData[firstData.Length - 2] == '\\'))
                    {
                        curseur--;
                        continue;
                    }
                }
                hasFin = true;
            }
            // Reaching end of file, or 100 unclosed lines, raises an exception quoting the opening
            // line; ChargerDossierPlat turns it into an error result.
            if (hasFin == false)
            {
                throw new Exception(string.Format(Traduction.rs_FichierParCorrectementFormateLigne0, Environment.NewLine + ligneCellules));
            }

            return cellulle;
        }

        /// <summary>
        /// Reads the whole file as Windows-1252 unless a byte order mark names another encoding;
        /// code page 1252 needs the registered provider on .NET Core.
        /// </summary>
        public static string OuvrirFichierPlat(string fichier)
        {
            EnregistrerCodePage();
            using var fileReader = new StreamReader(fichier, Encoding.GetEncoding(1252), detectEncodingFromByteOrderMarks: true);

            return fileReader.ReadToEnd();
        }

        /// <summary>
        /// Replaces any existing file and writes UTF-8 with a BOM, which lets OuvrirFichierPlat
        /// detect UTF-8 when reading the file back.
        /// </summary>
        public static void EnregistrerFichierPlat(string fichier, string contenu)
        {
            if (FileHelper.IsFichierExiste(fichier))
            {
                FileHelper.SupprimerFichier(fichier);
            }
            using var sw = new StreamWriter(fichier, append: false, EncodingHelper.GetUTF8(isAvecBOM: true));

            sw.Write(contenu);
        }

        private static void EnregistrerCodePage()
        {
            // Encoding will be correctly detected if user explicitly registers this additional code-page/charset.
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
        }

        #endregion Methods
    }
}
