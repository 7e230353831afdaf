/*
 * Turns RSD texts into dictionaries that map each RSD name to its text. GenererRsd drops lines
 * that start with "--" or a pagination key, then, unless pagination is Aucun, inserts a newly
 * generated pagination block at a fixed offset after the first "Layout". ToRsdDictionary and
 * ToDicoRsdWithPagination build that block once and apply it to every RSD in a list.
 * BuildRsdWithConnection instead inserts the first stored connection string, rewritten as
 * name=value; pairs, at a fixed offset after "ConnectionString=".
 */
using MyCore.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using GalroVik.FW.Helper;

namespace MyKernel.BI.Helper;

public static class RsdEditionHelper
{
    /// <summary>
    /// Prefixes compared case-insensitively with StartsWith; any RSD line or connection pair that
    /// starts with one of them, such as an earlier pagination setting, is removed.
    /// </summary>
    private static readonly List<string> _commentairesRsd = new()
        { "--", "PageOffsetParam", "PageNumberParam", "PageSizeParam", "PageSize", "PageURLPath" };

    /// <summary>
    /// Returns one "key=value\n" line per setting for the chosen mode: Offset and Page give three
    /// lines, URL gives one, and any other mode, including Aucun, gives null. For example, Page
    /// with "page", "size" and 50 yields "PageNumberParam=page\nPageSizeParam=size\nPageSize=50\n".
    /// </summary>
    private static string GenererStringConfigurationPagination(EnumPaginationCData typePagination,
        string pageoffsetparam,
        string pagenumberparam, string pagesizeparam, int pagesize, string pageurlpath)
    {
        var configurationPagination = "";

        switch (typePagination)
        {
            case EnumPaginationCData.Offset:

                configurationPagination += "PageOffsetParam=" + pageoffsetparam + "\n";
                configurationPagination += "PageSizeParam=" + pagesizeparam + "\n";
                configurationPagination += "PageSize=" + pagesize + "\n";
                break;

            case EnumPaginationCData.Page:

                configurationPagination += "PageNumberParam=" + pagenumberparam + "\n";
                configurationPagination += "PageSizeParam=" + pagesizeparam + "\n";
                configurationPagination += "PageSize=" + pagesize + "\n";
                break;

            case EnumPaginationCData.URL:

                configurationPagination += "PageURLPath=" + pageurlpath + "\n";
                break;

            default:

                configurationPagination = null;
                break;
        }

        return configurationPagination;
    }

    /// <summary>
    /// Builds the pagination block once and reuses it for every RSD. ToDictionary throws if two
    /// RSDs share the same Nom.
    /// </summary>
    internal static Dictionary<string, string> ToRsdDictionary(this ModeleRest modeleRest)
    {
        var configurationPagination = GenererStringConfigurationPagination(modeleRest.TypePagination,
            modeleRest.Pageoffsetparam,
            modeleRest.Pagenumberparam, modeleRest.Pagesizeparam, modeleRest.Pagesize, modeleRest.Pageurlpath);

        return modeleRest.ListRsd.ToDictionary(rsd => rsd.Nom,
            rsd => GenererRsd(rsd, configurationPagination, modeleRest.TypePagination));
    }

    public static Dictionary<string, string> ToDicoRsdWithPagination(List<RsdCDataRest> listRsd,
        EnumPaginationCData typePagination,
        string pageoffsetparam,
        string pagenumberparam, string pagesizeparam, int pagesize, string pageurlpath)
    {
        var configurationPagination = GenererStringConfigurationPagination(typePagination, pageoffsetparam,
            pagenumberparam, pagesizeparam, pagesize, pageurlpath);

        return listRsd.ToDictionary(rsd => rsd.Nom,
            rsd => GenererRsd(rsd, configurationPagination, typePagination));
    }

    private static string GenererRsd(RsdCDataRest restRsd, string configurationPagination,
        EnumPaginationCData typePagination)
    {
        // Splits on '\n' only, so a '\r' from CRLF text stays at the end of each line and is kept
        // when the lines are joined back.
        var text = restRsd.Rsd.Split('\n').ToList();
        text.RemoveAll(s => _commentairesRsd.Any(c =>
            s.StartsWith(c, StringComparison.OrdinalIgnoreCase)));
        var rsdWIthoutComments = string.Join("\n", text);

        //on ajoute la configuration de pagination dans le RSD au bon endroit
        if (typePagination != EnumPaginationCData.Aucun)
        {
            // Only the first "Layout", found with an ordinal, case-sensitive search, counts. The
            // block goes 11 characters after its start; string.Insert throws if that offset is
            // past the end of the text. With no match, the text is returned without pagination.
            var positionLayout = rsdWIthoutComments.IndexOf("Layout", StringComparison.Ordinal);
            if (positionLayout >= 0) rsdWIthoutComments = rsdWIthoutComments.Insert(positionLayout + 11, configurationPagination);
        }

        return rsdWIthoutComments;
    }

    /// <summary>
    /// Returns a one-entry dictionary keyed by the RSD's Nom. The pair list is filled by
    /// AddOrReplaceParametre from the value of the first entry of baseDeDonnees.Parametre, with ';'
    /// as separator. Pairs whose name starts with a prefix in _commentairesRsd are dropped, and the
    /// rest are rebuilt as "name=value;".
    /// </summary>
    internal static Dictionary<string, string> BuildRsdWithConnection(BaseDeDonneeCDataBase baseDeDonnees,
        RsdCDataRest restRsd, string configurationHeader)
    {
        var rsd = restRsd.Rsd;
        //on récupère la position de ConnectionString pour y insérer les paramètres de connexion en tant que premiers paramètres
        var startConnectionString = rsd.IndexOf("ConnectionString=", StringComparison.Ordinal);

        var stringConnectionStringAvecCulture = string.Empty;

        var parametresConnectionString = new List<(string, string)>();

        //Si l'utilisateur a renseigné la chaine de connexion, on la rajoutera au bon endroit dans le RSD :
        if (baseDeDonnees.Parametre.Count > 0)
            parametresConnectionString.AddOrReplaceParametre(baseDeDonnees.Parametre.First().Value, ';');

        parametresConnectionString.RemoveAll(s => _commentairesRsd.Any(c =>
            s.Item1.StartsWith(c, StringComparison.OrdinalIgnoreCase)));

        parametresConnectionString.ForEach(connectionString =>
        {
            stringConnectionStringAvecCulture += connectionString.Item1 + "=" + connectionString.Item2 + ";";
        });

        // When "ConnectionString=" is absent, the RSD is returned unchanged. With no stored
        // parameters, an empty string is inserted, which also leaves the RSD unchanged.
        if (startConnectionString >= 0)
            rsd = rsd.Insert(startConnectionString + 48, stringConnectionStringAvecCulture);

        return new Dictionary<string, string>
        {
            { restRsd.Nom, rsd }
        };
    }
}
