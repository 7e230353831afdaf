/*
 * Retry timing modes: exponentially growing delays or a constant interval between attempts.
 */
namespace GalroVik.FW.Helper.Retry
{
    public enum EnumModeRetry
    {
        Exponentiel,
        IntervalleFixe
    }
}
