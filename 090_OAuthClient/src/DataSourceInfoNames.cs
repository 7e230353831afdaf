/*
 * Holds string keys for data-source information entries. Each key is a static readonly field whose
 * value is the same text as the field's name. Callers reference these fields instead of repeating
 * the literals, so each key is spelled in one place. The class has no instance members and no
 * mutable state.
 */
namespace OAuthClient
{
    internal sealed class DataSourceInfoNames
    {
        /// <summary>
        /// These are static readonly rather than const. Their values are read at run time, so none
        /// of these fields can serve as a switch case label or an attribute argument.
        /// </summary>
        internal static readonly string CompositeIdentifierSeparatorPattern = "CompositeIdentifierSeparatorPattern";

        internal static readonly string DataSourceProductName = "DataSourceProductName";

        internal static readonly string DataSourceProductVersion = "DataSourceProductVersion";

        internal static readonly string DataSourceProductVersionNormalized = "DataSourceProductVersionNormalized";

        internal static readonly string GroupByBehavior = "GroupByBehavior";

        internal static readonly string IdentifierPattern = "IdentifierPattern";

        internal static readonly string IdentifierCase = "IdentifierCase";

        internal static readonly string OrderByColumnsInSelect = "OrderByColumnsInSelect";

        internal static readonly string ParameterMarkerFormat = "ParameterMarkerFormat";

        internal static readonly string ParameterMarkerPattern = "ParameterMarkerPattern";

        internal static readonly string ParameterNameMaxLength = "ParameterNameMaxLength";

        internal static readonly string ParameterNamePattern = "ParameterNamePattern";

        internal static readonly string QuotedIdentifierPattern = "QuotedIdentifierPattern";

        internal static readonly string QuotedIdentifierCase = "QuotedIdentifierCase";

        internal static readonly string StatementSeparatorPattern = "StatementSeparatorPattern";

        internal static readonly string StringLiteralPattern = "StringLiteralPattern";

        internal static readonly string SupportedJoinOperators = "SupportedJoinOperators";

        internal static readonly string IdentifierCloseQuote = "IdentifierCloseQuote";

        internal static readonly string IdentifierOpenQuote = "IdentifierOpenQuote";

        internal static readonly string SupportsQuotedIdentifierParts = "SupportsQuotedIdentifierParts";

        internal static readonly string SupportsAnsi92Sql = "SupportsAnsi92Sql";

        internal static readonly string ParameterPrefix = "ParameterPrefix";

        internal static readonly string ParameterPrefixInName = "ParameterPrefixInName";

        internal static readonly string SupportsVerifySQL = "SupportsVerifySQL";

        internal static readonly string TableSupported = "TableSupported";

        internal static readonly string ViewSupported = "ViewSupported";

        internal static readonly string UserSupported = "UserSupported";

        internal static readonly string SchemaSupported = "SchemaSupported";

        internal static readonly string CatalogSupported = "CatalogSupported";

        internal static readonly string QuotedIdentifierPartsStorageCase = "QuotedIdentifierPartsStorageCase";

        internal static readonly string CatalogSupportedInDml = "CatalogSupportedInDml";

        /// <summary>
        /// Plain and quoted identifier parts each have their own case-sensitivity key, and the two
        /// strings differ. A value stored for one kind of part is therefore not found by looking up
        /// the other.
        /// </summary>
        internal static readonly string IdentifierPartsCaseSensitive = "IdentifierPartsCaseSensitive";

        internal static readonly string QuotedIdentifierPartsCaseSensitive = "QuotedIdentifierPartsCaseSensitive";

        internal static readonly string SchemaSupportedInDml = "SchemaSupportedInDml";

        /// <summary>
        /// DataSourceProduct and DataSourceVersion are separate strings from DataSourceProductName,
        /// DataSourceProductVersion and DataSourceProductVersionNormalized. An entry stored under
        /// any one of these keys is not found through the others.
        /// </summary>
        internal static readonly string DataSourceProduct = "DataSourceProduct";

        internal static readonly string DataSourceVersion = "DataSourceVersion";
    }
}
