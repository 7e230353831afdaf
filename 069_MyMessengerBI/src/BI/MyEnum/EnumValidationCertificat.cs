/*
 * Holds the two outcomes of a certificate validation: accepted or refused.
 */
namespace MyMessenger.BI.BI.MyEnum
{
    public enum EnumValidationCertificat
    {
        Accepted,
        Refused
    }
}
