/*
 * Result for one certificate in an OCSP response; certStatus is 0 for good, 1 for revoked and 2
 * for unknown.
 */
namespace DataAccess
{
    internal sealed class SingleResponse
    {
        internal CertificateId certId;
        internal int certStatus = 0;
        internal string revocationTime;
        internal int revocationReason = 0;
        internal string thisUpdate;
        internal string nextUpdate;
        internal BasicConstraintsList singleExtensions;
    }
}
