/*
 * Declares event-handler delegates for row updates, template row updates and schema transforms,
 * along with an ExceptionKind classification. It also defines storage contracts for schema
 * definitions, tokens and user-defined views; ITokenStoreFactory hands out an ITokenStore for each
 * context string.
 */
namespace System.Data.CData.GoogleAnalytics;
using System.Collections.Generic;
using global::EvdeFen.Sql;

public delegate void RowUpdatedEventHandler(object sender, System.Data.Common.RowUpdatedEventArgs e);
public delegate void RowUpdatingEventHandler(object sender, System.Data.Common.RowUpdatingEventArgs e);
public delegate void SyncTransformEventHandler(object sender, TransformEventArgs e);
internal delegate void TemplateRowUpdatedEventHandler(object sender, TemplateRowUpdatedEventArgs e);
internal delegate void TemplateRowUpdatingEventHandler(object sender, TemplateRowUpdatingEventArgs e);

public enum ExceptionKind
{
    OtherError, ConfigurationError, AuthenticationError, SqlSyntaxError, NetworkError, PermissionsError, ApiLimitError, CertValidation, DynamicsSQL
}

public interface ISchemaDefinition
{
    List<string> ListSchemas();
    string GetSchema(string schemaName);
}
public interface ITokenStore
{
    string ReadToken(string TokenName);
    void WriteToken(string TokenName, string Token);
    /// <summary>
    /// Lock and release take the same token name as read and write, so reading and rewriting one
    /// token can be bracketed between them; the wait limit is in milliseconds by its name.
    /// </summary>
    void AcquireLock(string TokenName, int MaxWaitMs);
    void ReleaseLock(string TokenName);
}
public interface ITokenStoreFactory
{
    ITokenStore GetStore(string context);
}
public interface IUserDefinedViewsStore
{
    List<string> ListViews();
    string GetView(string name);
}
