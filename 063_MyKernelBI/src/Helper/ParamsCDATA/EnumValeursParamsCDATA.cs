/*
 * Allowed values for the CData parameter keys, each named as the key, an underscore and the value,
 * for example Charset_UTF8 for Charset. Values are implicit, so reordering the members changes
 * their numbers.
 */
namespace MyKernel.BI.Helper.ParamsCDATA
{
    public enum EnumValeursParamsCDATA
    {
        DataModel_Relational,
        DataModel_FlattenedDocuments,
        DataModel_Document,
        JSONFormat_JSON,
        JSONFormat_JSONRows,
        JSONFormat_LDJSON,
        ClientCulture_frFR,
        ClientCulture_frBE,
        ClientCulture_frCA,
        ClientCulture_frCH,
        ClientCulture_frLU,
        ClientCulture_frMC,
        ClientCulture_enGB,
        ClientCulture_enUS,
        Charset_UTF8,
        Charset_UTF16,
        Charset_ASCII,
        Verbosity_1,
        Verbosity_2,
        Verbosity_3,
        Verbosity_4,
        Verbosity_5
    }
}
