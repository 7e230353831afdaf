/*
 * Connection-string key names for SSL settings; LIST_SSL_FILES holds the four keys that
 * IsParametreFileOpen treats as file parameters for MySQL and MariaDB.
 */
namespace MyDatabase.Interface {
	public static class ConstanteSSL {
		public const string SSLMODE = "SslMode";

		public const string SSLCA = "SslCa";
		public const string SSLCERT = "SslCert";
		public const string SSLKEY = "SslKey";

		public const string CERTIFICATEFILE = "CertificateFile";
		public const string CERTIFICATEPASSWORD = "CertificatePassword";

		public static readonly string[] LIST_SSL_FILES = new[] { SSLCA, SSLCERT, SSLKEY, CERTIFICATEFILE };
	}
}
