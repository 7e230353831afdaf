/*
 * Network protocols, each plain form followed by its TLS-secured variant.
 */
namespace GalroVik.FW.Helper
{
    public enum EnumProtocole
    {
        HTTP,
        HTTPS,
        SMTP,
        SMTPS,
    }
}
