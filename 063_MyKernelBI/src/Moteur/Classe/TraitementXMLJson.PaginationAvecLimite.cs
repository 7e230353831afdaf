/*
 * Reads paged XML or JSON responses and turns them into lines of string values, one value per
 * correspondence path. IterateRecordLines walks an enumerator of stream results. It reads each
 * stream to text, picks the XML or JSON page reader by content and yields that page's lines. It
 * then uses webServiceAccess.TypePagination to decide whether to move on to the next stream. The
 * record counter spans all pages, so the extraction limit applies to the whole run.
 * JsonArrayRecords, CrossJoinRecords and XmlRecords build single lines from JSON arrays and XML
 * elements.
 */
using System.Xml.Linq;
using MyException.FW.Classe;
using GalroVik.FW.Struct;
using GalroVik.FW.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using Newtonsoft.Json.Linq;

namespace MyKernel.BI.Moteur.Classe;

/// <summary>
/// Classe de traitement sur les xml
/// </summary>
public sealed partial class TraitementXMLJson : TraitementFichierTexteBase
{
    #region Methode

    #region Pagination

    /// <summary>
    /// The enumerator must already be positioned on its first element, because the do-while reads
    /// Current before the first MoveNext. A lnLimiteExtraction of -1 means no limit. The enumerator
    /// is disposed when the sequence ends or is abandoned.
    /// </summary>
    private IEnumerable<RetourAvecErreur<IReadOnlyList<string>>?> IterateRecordLines(
        IEnumerator<RetourAvecErreurDisposable<MyDisposable<Stream>>?> loListeRetourParFichier,
        List<string> lsCheminCorrespondanceListe, IReadOnlyDictionary<string, int> loIndexParChemin,
        int lnLimiteExtraction)
    {
        // Counts records across all pages. It is incremented before the limit test, so with a
        // limit of 5 the sixth record raises it to 6 and stops the sequence.
        var nbEnregistrement = 0;

        // Grows by PaginationValeurOffset after each page, giving the number of records a run of
        // full pages would have produced so far.
        var nbOffsetEnregistrement = 0;

        using var loEnumerateurFichier = loListeRetourParFichier;
        do
        {
            var copy = loEnumerateurFichier.Current;
            // A missing or failed stream result is turned into one error result, and then the
            // whole sequence ends.
            if (copy is null || !copy.IsOperationReussie)
            {
                yield return RetourAvecErreurHelper.ToRetour<IReadOnlyList<string>>(copy);
                yield break;
            }

            string? lsValeurResultat;
            // The whole page is read into memory. Disposing the reader also closes the underlying
            // stream.
            using (var loStream = new StreamReader(copy.Retour.Element))
            {
                lsValeurResultat = loStream.ReadToEnd();
            }

            string? lsNomOffsetPaginationRetourne = null;

            // An empty page yields no line but still goes through the pagination decision below.
            if (!string.IsNullOrEmpty(lsValeurResultat))
            {
                IEnumerable<IReadOnlyList<string>?>? loRetour;
                // Text not recognised as JSON is parsed as XML. Both readers also return the
                // next-page token that UrlSuivante pagination uses.
                if (!IsJsonText(lsValeurResultat))
                {
                    (loRetour, lsNomOffsetPaginationRetourne) =
                        ReadXmlPageWithNext(lsValeurResultat, lsCheminCorrespondanceListe, loIndexParChemin);
                }
                else
                {
                    (loRetour, lsNomOffsetPaginationRetourne) = ReadJsonPageWithNext(lsValeurResultat);
                }

                // A page the reader could not turn into lines stops the whole iteration, including
                // any later pages.
                if (loRetour is null)
                {
                    yield break;
                }

                var loListe = loRetour
                    .Where(tp => tp is not null)
                    .ToList();

                // Only the first line's width is checked against the number of paths. An empty
                // page or a width mismatch stops all further pages.
                if (loListe.Count == 0 ||
                    loListe[0]!.Count != lsCheminCorrespondanceListe.Count)
                {
                    yield break;
                }

                using var enumerator = loListe.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    var ls = enumerator.Current;
                    // For example, a limit of 250 with pages of 100 lets the third page yield 50
                    // lines, and the 251st record ends everything.
                    if (++nbEnregistrement > lnLimiteExtraction &&
                        lnLimiteExtraction != -1)
                    {
                        yield break;
                    }

                    yield return RetourAvecErreurHelper.Create<IReadOnlyList<string>>(ls!);
                }
            }

            switch (webServiceAccess.TypePagination)
            {
                case EnumTypePagination.Aucun:
                    yield break;
                case EnumTypePagination.NumeroDePage:
                case EnumTypePagination.NombreElements:
                    // With an offset of 100, a full first page leaves the counter at 100, which is
                    // at least 100, so the next page is read. A page of only 80 leaves 80 below
                    // 100, which is treated as the last page. Without an offset name, only one
                    // page is read.
                    if (!string.IsNullOrEmpty(webServiceAccess.PaginationNomOffset))
                    {
                        nbOffsetEnregistrement += webServiceAccess.PaginationValeurOffset;
                        if (nbEnregistrement >= nbOffsetEnregistrement)
                        {
                            // Leaves the switch only, so the loop moves on to the next stream.
                            break;
                        }

                        yield break;
                    }

                    yield break;
                case EnumTypePagination.UrlSuivante:
                    // The token is logged before the check, so a null or empty token is logged
                    // too.
                    logAction.Invoke(lsNomOffsetPaginationRetourne);
                    if (string.IsNullOrEmpty(lsNomOffsetPaginationRetourne))
                    {
                        yield break;
                    }

                    break;
                default:
                    // Any pagination type not handled above aborts enumeration with an exception.
                    throw new ArgumentOutOfRangeException();
            }

            lsNomOffsetPaginationRetourne = null;
        } while (loEnumerateurFichier.MoveNext());
    }

    #endregion

    #region Json

    /// <summary>
    /// Produit les lignes d'un tableau json
    /// </summary>
    private static IEnumerable<List<string>> JsonArrayRecords(JArray loTableau, List<string> lsValeur)
    {
        // An array of scalars becomes one line: its non-null values are appended to the caller's
        // lsValeur, which is then yielded itself. For example, ["a", null, 3] with lsValeur ["x"]
        // gives ["x", "a", "3"]. An empty array also takes this branch and yields lsValeur
        // unchanged.
        if (loTableau.All(tp => tp is JValue))
        {
            foreach (var itemValeur in loTableau.Where(tp => tp.Type != JTokenType.Null))
            {
                lsValeur.Add(((JValue)itemValeur).Value!.ToString()!);
            }

            yield return lsValeur;
            yield break;
        }

        // Otherwise each element is expanded from a fresh empty list, and its lines are passed on
        // in array order.
        foreach (var itemToken in loTableau)
        {
            foreach (var itemLigne in ExpandJsonRecords(itemToken, new List<string>()))
            {
                yield return itemLigne;
            }
        }
    }

    /// <summary>
    /// Produit le produit cartésien de deux listes de lignes
    /// </summary>
    private static IEnumerable<List<string>> CrossJoinRecords(IReadOnlyList<List<string>> loGauche,
        IReadOnlyList<List<string>> loDroite)
    {
        // Every left line is paired with every right line. For example, [[a],[b]] and [[1],[2]]
        // give [a,1], [a,2], [b,1], [b,2]. Each left line is copied, so the inputs are left
        // untouched, and an empty side yields nothing.
        foreach (var itemGauche in loGauche)
        {
            foreach (var itemDroite in loDroite)
            {
                var loLigne = itemGauche.ToList();
                loLigne.AddRange(itemDroite);
                yield return loLigne;
            }
        }
    }

    #endregion

    #region Xml

    /// <summary>
    /// Produit les lignes d'un document xml
    /// </summary>
    private static IEnumerable<IReadOnlyList<string>> XmlRecords(XElement loRacine,
        IReadOnlyCollection<string> fsCheminCorrespondanceListe, IReadOnlyDictionary<string, int> loIndexParChemin)
    {
        // If every child name is unique, including when there are no children, the root is one
        // record with an empty prefix. Repeated names make each child a record, prefixed with the
        // root's name. For example, <r><a/><b/></r> gives one record, and <r><i/><i/></r> gives
        // two. Slots that FillXmlRecord does not fill stay null.
        var loChamp = loRacine
            .Elements().Select(oElements => oElements.Name.LocalName).Distinct().Count();
        if (loChamp == loRacine.Elements().Count())
        {
            var loResult = new string[fsCheminCorrespondanceListe.Count];
            FillXmlRecord(loResult, loIndexParChemin, loRacine, string.Empty);
            yield return loResult.ToList();
            yield break;
        }

        foreach (var oXElement in loRacine.Elements())
        {
            var loResult = new string[fsCheminCorrespondanceListe.Count];
            FillXmlRecord(loResult, loIndexParChemin, oXElement, loRacine.Name.LocalName);

            yield return loResult.ToList();
        }
    }

    #endregion

    #endregion
}
