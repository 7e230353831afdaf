using MyIdentity.BI;
using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEnum;
using TelbeZa.RPC;

namespace MyKernel.RPC.Client.Converters;

/// <summary>
/// Les types de licence (EnumLicence de 054) et les niveaux Inside sur le fil, membre à membre par leur nom (ceux de
/// ConverterSerialProtoHelper nomment les membres d'une autre énumération de licence),
/// et les éléments seuls des sessions et des catégories que ConvertersMyUtilisateurLicenceHelper lit en liste.
/// </summary>
public static class ConverterLicenceHelper
{
    public static EnumLicence ToEnum(this EnumLicenceProto proto)
    {
        return proto switch
        {
            EnumLicenceProto.Manager => EnumLicence.Manager,
            EnumLicenceProto.Viewer => EnumLicence.Viewer,
            EnumLicenceProto.Center => EnumLicence.Center,
            EnumLicenceProto.Embedded => EnumLicence.Embedded,
            EnumLicenceProto.Administrator => EnumLicence.Administrator,
            EnumLicenceProto.ClientCreate => EnumLicence.ClientCreate,
            EnumLicenceProto.ClientSimpleCreate => EnumLicence.ClientSimpleCreate,
            EnumLicenceProto.DiffusionCollaborateur => EnumLicence.DiffusionCollaborateur,
            EnumLicenceProto.ExtensionCae => EnumLicence.ExtensionCAE,
            EnumLicenceProto.ExtensionVar => EnumLicence.ExtensionVAR,
            EnumLicenceProto.HubAdministrator => EnumLicence.HubAdministrator,
            EnumLicenceProto.InsideCreate => EnumLicence.InsideCreate,
            EnumLicenceProto.InsidePlusCreate => EnumLicence.InsidePlusCreate,
            EnumLicenceProto.InstanteViewer => EnumLicence.InstanteViewer,
            EnumLicenceProto.SiAdministrator => EnumLicence.SiAdministrator,
            EnumLicenceProto.SiMaker => EnumLicence.SiMaker,
            _ => throw new ArgumentOutOfRangeException(nameof(proto), proto, null)
        };
    }

    public static EnumLicenceProto ToProto(this EnumLicence objet)
    {
        return objet switch
        {
            EnumLicence.Manager => EnumLicenceProto.Manager,
            EnumLicence.Viewer => EnumLicenceProto.Viewer,
            EnumLicence.Center => EnumLicenceProto.Center,
            EnumLicence.Embedded => EnumLicenceProto.Embedded,
            EnumLicence.Administrator => EnumLicenceProto.Administrator,
            EnumLicence.ClientCreate => EnumLicenceProto.ClientCreate,
            EnumLicence.ClientSimpleCreate => EnumLicenceProto.ClientSimpleCreate,
            EnumLicence.DiffusionCollaborateur => EnumLicenceProto.DiffusionCollaborateur,
            EnumLicence.ExtensionCAE => EnumLicenceProto.ExtensionCae,
            EnumLicence.ExtensionVAR => EnumLicenceProto.ExtensionVar,
            EnumLicence.HubAdministrator => EnumLicenceProto.HubAdministrator,
            EnumLicence.InsideCreate => EnumLicenceProto.InsideCreate,
            EnumLicence.InsidePlusCreate => EnumLicenceProto.InsidePlusCreate,
            EnumLicence.InstanteViewer => EnumLicenceProto.InstanteViewer,
            EnumLicence.SiAdministrator => EnumLicenceProto.SiAdministrator,
            EnumLicence.SiMaker => EnumLicenceProto.SiMaker,
            _ => throw new ArgumentOutOfRangeException(nameof(objet), objet, null)
        };
    }

    public static EnumInside ToEnum(this EnumInsideProto proto)
    {
        return proto switch
        {
            EnumInsideProto.Non => EnumInside.Non,
            EnumInsideProto.Inside => EnumInside.Inside,
            EnumInsideProto.InsidePlus => EnumInside.InsidePlus,
            _ => throw new ArgumentOutOfRangeException(nameof(proto), proto, null)
        };
    }

    public static EnumInsideProto ToProto(this EnumInside objet)
    {
        return objet switch
        {
            EnumInside.Non => EnumInsideProto.Non,
            EnumInside.Inside => EnumInsideProto.Inside,
            EnumInside.InsidePlus => EnumInsideProto.InsidePlus,
            _ => throw new ArgumentOutOfRangeException(nameof(objet), objet, null)
        };
    }

    public static SessionDTO ToSessionDTO(this SessionDTOProto proto)
        => new(proto.Machine, proto.Session, proto.IsTSE);

    public static CategorieUserLicenceDTO ToCategorieUserDTO(this CategorieUserLicenceDTOProto proto)
        => new()
        {
            IdLicence = proto.IdLicence,
            Type = proto.Type.ToEnum(),
            IsLocatif = proto.IsLocatif,
            Inside = proto.Inside.ToEnum(),
            CleEditeurInside = proto.CleEditeurInside,
            NomEditeurInside = proto.NomEditeurInside
        };
}
