namespace DataAccess
{
    partial class OAuthSettings
    {
        // JwtCertificateLoader hands the service account's private key over as the JWT certificate store right after
        // setting its type to PEMKEY_BLOB (xK, SetJwtCertStoreTypeName), as the store itself (ga14g).
        public void xR(string value) => SetJwtCertStore(value);
    }
}
