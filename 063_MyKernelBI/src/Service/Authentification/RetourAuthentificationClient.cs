/*
 * Result of a client sign-in. On success it carries the licence user, the project list and the
 * not-for-resale flag. The message and exception constructors leave those three at null, null and
 * false.
 */
namespace MyKernel.BI.Service.Authentification;

public sealed class RetourAuthentificationClient : MyException.FW.Classe.RetourAvecErreurBase
{
    private readonly MyIdentity.BI.DTO.AuthUserDTO _licence;

    private readonly List<MyIdentity.BI.DTO.ProjetDTO> _projets;

    private readonly bool _isNFR;

    internal RetourAuthentificationClient(MyIdentity.BI.DTO.AuthUserDTO licence, List<MyIdentity.BI.DTO.ProjetDTO> projets, bool isNFR)
        : base(true, false, string.Empty)
    {
        _licence = licence;
        // The caller's list instance is stored, not copied, so later changes to it show through
        // Projets.
        _projets = projets;
        _isNFR = isNFR;
    }

    internal RetourAuthentificationClient(string message, string detail = "")
        : base(false, false, message, detail)
    {
    }

    internal RetourAuthentificationClient(Exception exception)
        : base(exception)
    {
    }

    public MyIdentity.BI.DTO.AuthUserDTO Licence => _licence;

    public List<MyIdentity.BI.DTO.ProjetDTO> Projets => _projets;

    public bool IsNFR => _isNFR;
}
