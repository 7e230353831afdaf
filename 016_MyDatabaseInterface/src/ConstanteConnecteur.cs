/*
 * Holds string constants, mostly connection-string keywords, plus the host value localhost.
 * Because they are const, their values are copied into each compiled caller, so changing one takes
 * effect in another assembly only after that assembly is rebuilt. Keywords built from several
 * words keep their spaces, for example "User Id" and "Integrated Security".
 */
using System;





namespace MyDatabase.Interface;
public static class ConstanteConnecteur
{
    public const string SERVER = "Server";
    public const string DATABASE = "Database";
    public const string PASSWORD = "Password";
    public const string ACCESS_OLED_PASSWORD = "Jet OLEDB:Database Password";
    public const string DATA_SOURCE = "DataSource";
    public const string USER_ID = "User Id";
    public const string INITIAL_CATALOG = "Initial Catalog";
    public const string INITIAL_SCHEMA = "Initial Schema";
    public const string DIALECT = "Dialect";
    public const string CHARSET = "Charset";
    public const string ROLE = "Role";
    public const string DSN = "Dsn";
    public const string PROVIDER = "Provider";
    public const string PORT = "Port";
    public const string INTEGRATED_SECURITY = "Integrated Security";
    public const string CUSTOM_STRING = "Custom String";
    public const string CONNECTION_STRING = "ConnectionString";
    public const string LOCAL_HOST = "localhost";
    public const string DEFAULT_COLLECTION = "Default Collection";
    public const string TRIMCHAR = "TrimChar";
    public const string POOLING = "Pooling";
    public const string ACCOUNT = "Account";
    public const string ALWAYS_ENCRYPTED = "Always Encrypted";
}
