/*
 * Checks a certificate before it is used. A null handle or an empty list skips every check. A
 * handle whose CheckValidity result is nonzero raises EdiException 690. Otherwise the handle and
 * the list are passed to ValidateChain.
 */
namespace DataAccess
{
    sealed class CertificateValidator2
    {
        string status;
        ObjectList3 certificates;

        public CertificateValidator2()
        {
            Reset();
        }
        public void Reset()
        {
            status = "";
            certificates = new ObjectList3();
        }

        static public void ValidateCertificate(CertificateHandle b, ObjectList3 d)
        {
            var flag = b == null;
            if (!flag)
            {
                var flag2 = d.Count == 0;
                if (!flag2)
                {
                    var flag3 = b.CheckValidity() != 0;
                    if (flag3)
                    {
                        throw new EdiException(690, "The certificate is expired.");
                    }

                    ValidateChain(b, d);
                }
            }
        }

        static void ValidateChain(CertificateHandle b, ObjectList3 d)
        {
        }

    }
}
