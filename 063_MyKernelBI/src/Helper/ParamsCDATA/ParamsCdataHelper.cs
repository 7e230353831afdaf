/*
 * Holds a catalogue of connection-string parameters, each with a text prefix ending in '=', a help
 * link, a localized description and detail, and for some a fixed list of allowed values and a
 * default. The catalogue is built once, on the first read of ParamsCdata, and kept in a static
 * field, so both search methods and any caller share the same instances. RechercherParamsCdata
 * filters it by type and free text. RechercherCleParamCdata maps an exact allowed value back to
 * the key of the parameter that offers it.
 */
using static MyTranslation.FW.Traduction;

namespace MyKernel.BI.Helper.ParamsCDATA;

public static partial class ParamsCdataHelper
{
    /// <summary>
    /// Stays null until the first read of ParamsCdata. After that it holds the single catalogue
    /// instance that every read returns, so a change a caller makes to an entry is seen by all
    /// later callers.
    /// </summary>
    private static IDictionary<EnumClesParamsCDATA, ParamCDATA> paramsCache;

    /// <summary>
    /// The ??= builds the catalogue only when the cache is null, so BuildParamsCdata runs on the
    /// first access and later reads return the cached dictionary.
    /// </summary>
    public static IDictionary<EnumClesParamsCDATA, ParamCDATA> ParamsCdata =>
        paramsCache ??= BuildParamsCdata();

    /// <summary>
    /// Both filters are optional: a null type keeps every parameter whatever its Types, and a null,
    /// empty or whitespace search keeps every parameter whatever its text. The result is a deferred
    /// LINQ query, so it is evaluated again on each enumeration.
    /// </summary>
    public static IEnumerable<ParamCDATA> RechercherParamsCdata(EnumTypeParamCDATA? type = null, string search = null)
    {
        // The text test is a case-insensitive substring match on Description, Detail or the key's
        // enum name. For example, the search "xpath" keeps the XPath entry through Cle.ToString()
        // even when neither of its texts contains the word.
        return ParamsCdata.Values.Where(p =>
            (!type.HasValue || p.Types.Contains(type.Value)) &&
            (string.IsNullOrWhiteSpace(search) || p.Description.Contains(search, StringComparison.OrdinalIgnoreCase) ||
             p.Detail.Contains(search, StringComparison.OrdinalIgnoreCase) ||
             p.Cle.ToString().Contains(search, StringComparison.OrdinalIgnoreCase)));
    }

    /// <summary>
    /// Returns the key of the parameter of the given type whose allowed values include
    /// valeurParametre. It returns null when the value is blank, when the type is null or when
    /// nothing matches. Matching uses ==, so it is exact and case-sensitive: "relational" with
    /// ConnectionString gives DataModel, while "Relational" gives null.
    /// </summary>
    public static EnumClesParamsCDATA? RechercherCleParamCdata(EnumTypeParamCDATA? type = null,
        string valeurParametre = null)
    {
        // This first pass looks at every parameter regardless of type and only decides whether to
        // search at all; the type filter is applied in the return that follows.
        if (!string.IsNullOrWhiteSpace(valeurParametre) && type != null &&
            //on vérifie qu'il y a un paramètre qui a cette valeurParametre dans les paramètres CDATA
            ParamsCdata.Values.Any(p => p.ValeursPossibles.Values.Any(vp => vp.ValeursParamCdata == valeurParametre)))
            //on retourne le paramètre CDATA qui correspond à la valeurParametre et au type de paramètre CDATA
            return ParamsCdata.Values.Where(p => p.Types.Contains(type.Value))
                .FirstOrDefault(p =>
                    p.ValeursPossibles.Values.Any(vp => vp.ValeursParamCdata == valeurParametre))?.Cle;

        return null;
    }

    /// <summary>
    /// Builds a fresh dictionary of ten parameters, all typed ConnectionString. CustomHeaders,
    /// CustomUrlParams, XPath, Timeout and LogFile have no allowed values and take free text; the
    /// others list their allowed values. Every allowed value string is distinct across the
    /// catalogue, so RechercherCleParamCdata can match at most one parameter.
    /// </summary>
    private static IDictionary<EnumClesParamsCDATA, ParamCDATA> BuildParamsCdata()
    {
        var paramsCdataInitialises = new Dictionary<EnumClesParamsCDATA, ParamCDATA>();
        // This Add takes only the ParamCDATA. Types = { ... } is a collection initializer, so it
        // adds to the Types collection the new object already holds rather than replacing it.
        paramsCdataInitialises.Add(new ParamCDATA
        {
            Types = { EnumTypeParamCDATA.ConnectionString },
            Cle = EnumClesParamsCDATA.CustomHeaders,
            Valeur = "CustomHeaders=",
            UrlLienCDATA = "cloudbi.support.microsoft.com/clouddesigner/article/d021b30a?lang=fr-FR#supportedcustomheaders",
            Description = rs_CDATA_CustomHeaders_Description,
            Detail = rs_CDATA_CustomHeaders_Detail
        });
        paramsCdataInitialises.Add(new ParamCDATA
        {
            Types = { EnumTypeParamCDATA.ConnectionString },
            Cle = EnumClesParamsCDATA.CustomUrlParams,
            Valeur = "CustomUrlParams=",
            UrlLienCDATA = "cloudbi.support.microsoft.com/clouddesigner/article/d021b30a?lang=fr-FR#connection-string",
            Description = rs_CDATA_CustomUrlParams_Description,
            Detail = rs_CDATA_CustomUrlParams_Detail
        });
        paramsCdataInitialises.Add(new ParamCDATA
        {
            Types = { EnumTypeParamCDATA.ConnectionString },
            Cle = EnumClesParamsCDATA.XPath,
            Valeur = "XPath=",
            UrlLienCDATA = "cloudbi.support.microsoft.com/clouddesigner/article/d021b30a?lang=fr-FR#xpath",
            Description = rs_CDATA_XPath_Description,
            Detail = rs_CDATA_XPath_Detail
        });

        // Parameters with allowed values are created first and then filled step by step, because
        // ValeursPossibles is added to after construction. Each ValeurParamCDATA pairs an enum
        // member with the literal text written after the prefix.
        var dataModel = new ParamCDATA
        {
            Types = { EnumTypeParamCDATA.ConnectionString },
            Cle = EnumClesParamsCDATA.DataModel,
            Valeur = "DataModel="
        };
        dataModel.ValeursPossibles.Add(new ValeurParamCDATA(EnumValeursParamsCDATA.DataModel_FlattenedDocuments,
            "document_with_flattened_documents"));
        dataModel.ValeursPossibles.Add(new ValeurParamCDATA(EnumValeursParamsCDATA.DataModel_Document, "document"));
        dataModel.ValeursPossibles.Add(new ValeurParamCDATA(EnumValeursParamsCDATA.DataModel_Relational, "relational"));
        // The default repeats the text of the first allowed value as a separate literal; nothing
        // links the two, so changing one does not change the other.
        dataModel.ValeurParDefaut = "document_with_flattened_documents";
        dataModel.UrlLienCDATA = "cloudbi.support.microsoft.com/clouddesigner/article/d021b30a?lang=fr-FR#connection-string";
        dataModel.Description = rs_CDATA_DataModel_Description;
        dataModel.Detail = rs_CDATA_DataModel_Detail;
        paramsCdataInitialises.Add(dataModel);

        var jsonFormat = new ParamCDATA
        {
            Types = { EnumTypeParamCDATA.ConnectionString },
            Cle = EnumClesParamsCDATA.JSONFormat,
            Valeur = "JSONFormat="
        };
        jsonFormat.ValeursPossibles.Add(new ValeurParamCDATA(EnumValeursParamsCDATA.JSONFormat_JSON, "JSON"));
        jsonFormat.ValeursPossibles.Add(new ValeurParamCDATA(EnumValeursParamsCDATA.JSONFormat_JSONRows, "JSON Rows"));
        jsonFormat.ValeursPossibles.Add(new ValeurParamCDATA(EnumValeursParamsCDATA.JSONFormat_LDJSON, "LDJSON"));
        jsonFormat.ValeurParDefaut = "JSON";
        jsonFormat.UrlLienCDATA = "cloudbi.support.microsoft.com/clouddesigner/article/d021b30a?lang=fr-FR#connection-string";
        jsonFormat.Description = rs_CDATA_JSONFormat_Description;
        jsonFormat.Detail = rs_CDATA_JSONFormat_Detail;
        paramsCdataInitialises.Add(jsonFormat);

        var clientCulture = new ParamCDATA
        {
            Types = { EnumTypeParamCDATA.ConnectionString }, Cle = EnumClesParamsCDATA.ClientCulture,
            Valeur = "ClientCulture="
        };
        // ClientCulture lists eight culture codes but sets no ValeurParDefaut, unlike DataModel,
        // JSONFormat, Charset and Verbosity.
        clientCulture.ValeursPossibles.Add(new ValeurParamCDATA(EnumValeursParamsCDATA.ClientCulture_frFR, "fr-FR"));
        clientCulture.ValeursPossibles.Add(new ValeurParamCDATA(EnumValeursParamsCDATA.ClientCulture_frBE, "fr-BE"));
        clientCulture.ValeursPossibles.Add(new ValeurParamCDATA(EnumValeursParamsCDATA.ClientCulture_frCA, "fr-CA"));
        clientCulture.ValeursPossibles.Add(new ValeurParamCDATA(EnumValeursParamsCDATA.ClientCulture_frCH, "fr-CH"));
        clientCulture.ValeursPossibles.Add(new ValeurParamCDATA(EnumValeursParamsCDATA.ClientCulture_frLU, "fr-LU"));
        clientCulture.ValeursPossibles.Add(new ValeurParamCDATA(EnumValeursParamsCDATA.ClientCulture_frMC, "fr-MC"));
        clientCulture.ValeursPossibles.Add(new ValeurParamCDATA(EnumValeursParamsCDATA.ClientCulture_enGB, "en-GB"));
        clientCulture.ValeursPossibles.Add(new ValeurParamCDATA(EnumValeursParamsCDATA.ClientCulture_enUS, "en-US"));
        clientCulture.UrlLienCDATA = "cloudbi.support.microsoft.com/clouddesigner/article/d021b30a?lang=fr-FR#culture";
        clientCulture.Description = rs_CDATA_ClientCulture_Description;
        clientCulture.Detail = rs_CDATA_ClientCulture_Detail;
        paramsCdataInitialises.Add(clientCulture);

        var charset = new ParamCDATA
        {
            Types = { EnumTypeParamCDATA.ConnectionString }, Cle = EnumClesParamsCDATA.Charset,
            Valeur = "Charset="
        };
        charset.ValeursPossibles.Add(new ValeurParamCDATA(EnumValeursParamsCDATA.Charset_UTF8, "UTF-8"));
        charset.ValeursPossibles.Add(new ValeurParamCDATA(EnumValeursParamsCDATA.Charset_UTF16, "UTF-16"));
        charset.ValeursPossibles.Add(new ValeurParamCDATA(EnumValeursParamsCDATA.Charset_ASCII, "ASCII"));
        charset.ValeurParDefaut = "UTF-8";
        charset.UrlLienCDATA = "cloudbi.support.microsoft.com/clouddesigner/article/d021b30a?lang=fr-FR#charset";
        charset.Description = rs_CDATA_Charset_Description;
        charset.Detail = rs_CDATA_Charset_Detail;
        paramsCdataInitialises.Add(charset);

        // Timeout has a default of "30" but no allowed values, so it takes free text and
        // RechercherCleParamCdata cannot find it from "30".
        paramsCdataInitialises.Add(new ParamCDATA
        {
            Types = { EnumTypeParamCDATA.ConnectionString },
            Cle = EnumClesParamsCDATA.Timeout,
            Valeur = "Timeout=",
            ValeurParDefaut = "30",
            UrlLienCDATA =
                "cloudbi.support.microsoft.com/clouddesigner/article/d021b30a?lang=fr-FR#connection-string",
            Description = rs_CDATA_Timeout_Description,
            Detail = rs_CDATA_Timeout_Detail
        });
        // LogFile has neither allowed values nor a default.
        paramsCdataInitialises.Add(new ParamCDATA
        {
            Types = { EnumTypeParamCDATA.ConnectionString },
            Cle = EnumClesParamsCDATA.LogFile,
            Valeur = "LogFile=",
            UrlLienCDATA =
                "cloudbi.support.microsoft.com/clouddesigner/article/d021b30a?lang=fr-FR#connection-string",
            Description = rs_CDATA_LogFile_Description,
            Detail = rs_CDATA_LogFile_Detail
        });

        var verbosity = new ParamCDATA
        {
            Types = { EnumTypeParamCDATA.ConnectionString },
            Cle = EnumClesParamsCDATA.Verbosity,
            Valeur = "Verbosity="
        };
        // The allowed values are the strings "1" to "5", not numbers, so RechercherCleParamCdata
        // finds Verbosity only for those exact digit strings.
        verbosity.ValeursPossibles.Add(new ValeurParamCDATA(EnumValeursParamsCDATA.Verbosity_1, "1"));
        verbosity.ValeursPossibles.Add(new ValeurParamCDATA(EnumValeursParamsCDATA.Verbosity_2, "2"));
        verbosity.ValeursPossibles.Add(new ValeurParamCDATA(EnumValeursParamsCDATA.Verbosity_3, "3"));
        verbosity.ValeursPossibles.Add(new ValeurParamCDATA(EnumValeursParamsCDATA.Verbosity_4, "4"));
        verbosity.ValeursPossibles.Add(new ValeurParamCDATA(EnumValeursParamsCDATA.Verbosity_5, "5"));
        verbosity.ValeurParDefaut = "1";
        verbosity.UrlLienCDATA = "cloudbi.support.microsoft.com/clouddesigner/article/d021b30a?lang=fr-FR#verbosity";
        verbosity.Description = rs_CDATA_Verbosity_Description;
        verbosity.Detail = rs_CDATA_Verbosity_Detail;
        paramsCdataInitialises.Add(verbosity);

        // The dictionary is returned as IDictionary and cached by ParamsCdata; through that
        // interface it can still be changed.
        return paramsCdataInitialises;
    }
}
