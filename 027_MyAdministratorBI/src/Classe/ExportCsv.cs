/*
 * Writes a list of objects as CSV: a header row from the structure's column labels, then one row
 * per object from the structure's values. Each cell goes through GetValeurForCsv before the cells
 * of a row are joined with C.Saut.
 */
using MyCore.FW.Helper;

using GalroVik.FW.Helper;

namespace MyAdministrator.BI.Classe;

/// <summary>exporte un objet dans un fichier csv avec les entetes</summary>
public class ExportCsv<T, U> where T : StructureCsvBase<U>
{
    protected readonly T _Structure;
    protected readonly List<U> _Objets;

    public ExportCsv(T structure, List<U> objets)
    {
        _Structure = structure;
        _Objets = objets;
    }

    public void Exporter(Stream stream)
    {
        // Disposing the StreamWriter flushes it and, by default, also closes the stream passed in.
        using (var sw = new StreamWriter(stream, EncodingHelper.GetUTF8(true)))
        {
            // il y a d'abord les entetes de colonne
            sw.WriteLine(string.Join(C.Saut, _Structure.GetColumnLabels().Select(x => GetValeurForCsv(x, false))));

            // puis chaque ligne
            foreach (var ligne in GetLignes())
            {
                sw.WriteLine(string.Join(C.Saut, ligne.Select(x => GetValeurForCsv(x.Valeur, x.IsMemo))));
            }
        }

        return;
    }

    /// <summary>
    /// A null or empty value gives an empty string. In a non-memo value, occurrences of
    /// C.PointVirgule become dots. The value is then wrapped in C.PointVirgule when it held either
    /// C.PointVirgule or C.Saut. Memo values come back unchanged, and header labels are always
    /// treated as non-memo.
    /// </summary>
    private static string GetValeurForCsv(string valeur, bool isMemo)
    {
        if (string.IsNullOrEmpty(valeur)) return string.Empty;

        bool AContientUnChampSurPlusieursLignes = false;

        if (valeur.Contains(C.PointVirgule, StringComparison.OrdinalIgnoreCase) && !isMemo)
        {
            valeur = StringHelper.Remplacer(valeur, C.PointVirgule, ".", StringComparison.OrdinalIgnoreCase);
            AContientUnChampSurPlusieursLignes = true;
        }

        if (valeur.Contains(C.Saut, StringComparison.OrdinalIgnoreCase))
        {
            AContientUnChampSurPlusieursLignes = true;
        }

        if (AContientUnChampSurPlusieursLignes && !isMemo)
        {
            valeur = C.PointVirgule + valeur + C.PointVirgule;
        }

        return valeur;
    }

    public virtual IEnumerable<IEnumerable<(string Valeur, bool IsMemo)>> GetLignes()
    {
        return _Objets.Select(GetLigne);
    }

    private IEnumerable<(string Valeur, bool IsMemo)> GetLigne(U objet)
    {
        return _Structure.GetValues(objet);
    }
}
