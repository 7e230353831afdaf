using MyIdentity.BI.Classe;
using MyIdentity.BI.Interface;
using TelbeZa.RPC;

namespace MyServer.RPC.ServiceAutorisationProjet;

/// <summary>
/// The Center's user, as the rights of a project read it (by login).
/// </summary>
internal static class ConverterAutorisationProjet
{
    internal static IUtilisateurLicence ToUserDTO(this UserDTOProto proto) => new UtilisateurSysteme { Login = proto.Login, Sid = proto.Sid };
}
