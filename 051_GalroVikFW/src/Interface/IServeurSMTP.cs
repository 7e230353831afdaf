/*
 * Describes an SMTP server by its authentication settings and the sender's display name and
 * address.
 */
using GalroVik.FW.Authentification;

namespace GalroVik.FW.Interface
{
    public interface IServeurSMTP
    {
        IAuthentificationParametres AuthentificationParametres { get; }
        string NomExpediteur { get; }
        string EmailExpediteur { get; }
    }
}
