/*
 * Converts Center API business objects to and from their gRPC messages in both directions. Most
 * result types travel as a tuple of a DTO and a slow-query info string. To build the message, the
 * DTO writes itself into a GroupePersistantDico keyed by its Cle, which is turned into a binary
 * group and then a proto; to read it, the chain runs in reverse and ends in Charger on a new DTO.
 * Enums are mapped by explicit switches, and licence permissions are converted one element at a
 * time into or out of a repeated field.
 */
using System;
using System.Collections.Generic;
using Google.Protobuf;
using Google.Protobuf.Collections;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Classe.DTO;
using VelmeRex.BI.Classe.DTO.Enum;
using VelmeRex.RPC.Client;
using MyIdentity.Service.Converters;
using MyKernel.RPC.Client.Converters;
using TelbeZa.RPC;
using MyCore.FW.Helper;
using MyIdentity.BI.Interface;
using MyKernel.BI.BI.Classe;
using MyPersistance.FW.Persistance.Classe;


namespace VelmeRex.RPC.Client.Converters
{
    /// <summary>
    /// Tous les Converters de Center qui sont dédiés à l'API.
    /// </summary>
    public static partial class ConverterCenterAPI
    {
        /// <summary>
        /// ContenuHTML is passed as the second constructor argument, matching the reverse ToProto,
        /// which fills ContenuHTML from the DTO's Contenu.
        /// </summary>
        private static ResultTextDTO ToObjet(this ResultTextDTOProto proto)
        {
            return new ResultTextDTO(proto.Titre, proto.ContenuHTML, proto.RequestId);
        }

        private static ResultTextDTOProto ToProto(this ResultTextDTO dto)
        {
            // Contenu is written into ContenuHTML; the message built by the initializer is handed
            // to the generated copy constructor, and that copy is what is returned.
            return new ResultTextDTOProto(new ResultTextDTOProto { Titre = dto.Titre, ContenuHTML = dto.Contenu, RequestId = dto.RequestId});
        }

        /// <summary>
        /// The nested DTO goes through the private ToProto above, so a null dto.dto throws
        /// NullReferenceException there when its properties are read.
        /// </summary>
        public static GetValeurTextProto ToProto(this (ResultTextDTO dto, string infosSlowQuery) dto)
        {
            return new GetValeurTextProto { ResultTextDTO = dto.dto.ToProto(), InfosSlowQuery = dto.infosSlowQuery };
        }

        /// <summary>
        /// Reverses the tuple ToProto, using the same element names, dto and infosSlowQuery, so
        /// both sides deconstruct alike.
        /// </summary>
        internal static (ResultTextDTO dto, string infosSlowQuery) ToObjet(this GetValeurTextProto proto)
        {
            return (dto: proto.ResultTextDTO.ToObjet(), infosSlowQuery: proto.InfosSlowQuery);
        }

        internal static (ResultGenericDTO dto, string infosSlowQuery) ToObjet(this GetValeurListingTableauCroiseChartProto proto)
        {
            // The DTO is rebuilt from the message through a binary group and then a dictionary
            // group, and Charger fills the new DTO from that group; this is ToProto below run in
            // reverse.
            var dto = new ResultGenericDTO();
            dto.Charger(proto.ResultGenericDTO.ToGroupePersistantBinaire().ToGroupePersistantDico());
            return (dto: dto, infosSlowQuery: proto.InfosSlowQuery);
        }

        public static GetValeurListingTableauCroiseChartProto ToProto(this (ResultGenericDTO dto, string infosSlowQuery) dto)
        {
            // The group is keyed by the DTO's own Cle so the key survives the round trip;
            // Enregistrer must run before ToGroupePersistantBinaire, since the conversion reads
            // what Enregistrer put into the group.
            var groupe = new GroupePersistantDico(dto.dto.Cle);
            dto.dto.Enregistrer(groupe);
            return new GetValeurListingTableauCroiseChartProto { ResultGenericDTO = groupe.ToGroupePersistantBinaire().ToProto(), InfosSlowQuery = dto.infosSlowQuery };
        }

        /// <summary>
        /// Uses the same load chain as the listing converter, applied to the map result.
        /// </summary>
        internal static (ResultMapDTO dto, string infosSlowQuery) ToObjet(this GetValeurCartoProto proto)
        {
            var dto = new ResultMapDTO();
            dto.Charger(proto.ResultMapDTO.ToGroupePersistantBinaire().ToGroupePersistantDico());
            return (dto: dto, infosSlowQuery: proto.InfosSlowQuery);
        }

        /// <summary>
        /// Uses the same save chain, with Enregistrer filling the Cle-keyed group before
        /// conversion.
        /// </summary>
        public static GetValeurCartoProto ToProto(this (ResultMapDTO dto, string infosSlowQuery) dto)
        {
            var groupe = new GroupePersistantDico(dto.dto.Cle);
            dto.dto.Enregistrer(groupe);
            return new GetValeurCartoProto { ResultMapDTO = groupe.ToGroupePersistantBinaire().ToProto(), InfosSlowQuery = dto.infosSlowQuery };
        }

        /// <summary>
        /// Default-value condition results follow the same load chain.
        /// </summary>
        internal static (ResultEngineConditionValeurParDefautDTO dto, string infosSlowQuery) ToObjet(this GetValeurParDefautConditionProto proto)
        {
            var dto = new ResultEngineConditionValeurParDefautDTO();
            dto.Charger(proto.ResultEngineConditionValeurParDefautDTO.ToGroupePersistantBinaire().ToGroupePersistantDico());
            return (dto: dto, infosSlowQuery: proto.InfosSlowQuery);
        }

        public static GetValeurParDefautConditionProto ToProto(this (ResultEngineConditionValeurParDefautDTO dto, string infosSlowQuery) dto)
        {
            var groupe = new GroupePersistantDico(dto.dto.Cle);
            dto.dto.Enregistrer(groupe);
            return new GetValeurParDefautConditionProto { ResultEngineConditionValeurParDefautDTO = groupe.ToGroupePersistantBinaire().ToProto(), InfosSlowQuery = dto.infosSlowQuery };
        }

        /// <summary>
        /// Condition results follow the same load chain, and the ToProto below follows the same
        /// save chain.
        /// </summary>
        internal static (ResultEngineConditionDTO dto, string infosSlowQuery) ToObjet(this GetValeurConditionProto proto)
        {
            var dto = new ResultEngineConditionDTO();
            dto.Charger(proto.ResultEngineConditionDTO.ToGroupePersistantBinaire().ToGroupePersistantDico());
            return (dto: dto, infosSlowQuery: proto.InfosSlowQuery);
        }

        public static GetValeurConditionProto ToProto(this (ResultEngineConditionDTO dto, string infosSlowQuery) dto)
        {
            var groupe = new GroupePersistantDico(dto.dto.Cle);
            dto.dto.Enregistrer(groupe);
            return new GetValeurConditionProto { ResultEngineConditionDTO = groupe.ToGroupePersistantBinaire().ToProto(), InfosSlowQuery = dto.infosSlowQuery };
        }

        /// <summary>
        /// Only Asc and Desc are mapped. Any other value, such as an unknown number received on the
        /// wire, which protobuf keeps in the enum, raises ArgumentOutOfRangeException carrying that
        /// value.
        /// </summary>
        public static EnumSorter ToEnum(this EnumSorterProto proto)
        {
            switch(proto)
            {
                case EnumSorterProto.Asc:
                    return EnumSorter.Asc;
                case EnumSorterProto.Desc:
                    return EnumSorter.Desc;
                default:
                throw new ArgumentOutOfRangeException(nameof(proto), proto, null);
            }
        }

        /// <summary>
        /// Mirrors ToEnum above; an EnumSorter outside Asc and Desc, for example one cast from an
        /// integer, throws instead of being sent.
        /// </summary>
        public static EnumSorterProto ToProto(this EnumSorter objet)
        {
            switch(objet)
            {
                case EnumSorter.Asc:
                    return EnumSorterProto.Asc;
                case EnumSorter.Desc:
                    return EnumSorterProto.Desc;
                default:
                throw new ArgumentOutOfRangeException(nameof(objet), objet, null);
            }
        }

        /// <summary>
        /// Each of the four export formats maps to the proto value of the same name. A format added
        /// to EnumTypeExport needs a case here and in ToEnum below, or converting it throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static EnumTypeExportProto ToProto(this EnumTypeExport objet)
        {
            switch(objet)
            {
                case EnumTypeExport.Excel:
                    return EnumTypeExportProto.Excel;
                case EnumTypeExport.Mrex:
                    return EnumTypeExportProto.Mrex;
                case EnumTypeExport.Png:
                    return EnumTypeExportProto.Png;
                case EnumTypeExport.Pdf:
                    return EnumTypeExportProto.Pdf;
                default:
                throw new ArgumentOutOfRangeException(nameof(objet), objet, null);
            }
        }

        public static EnumTypeExport ToEnum(this EnumTypeExportProto proto)
        {
            switch(proto)
            {
                case EnumTypeExportProto.Excel:
                    return EnumTypeExport.Excel;
                case EnumTypeExportProto.Mrex:
                    return EnumTypeExport.Mrex;
                case EnumTypeExportProto.Png:
                    return EnumTypeExport.Png;
                case EnumTypeExportProto.Pdf:
                    return EnumTypeExport.Pdf;
                default:
                throw new ArgumentOutOfRangeException(nameof(proto), proto, null);
            }
        }

        /// <summary>
        /// Here the proto field is ResultKPIDTO and the first tuple element is named
        /// resultEngineKpiDto; code that deconstructs by position is unaffected, but code that
        /// reads the element by name must use that name.
        /// </summary>
        internal static (ResultEngineKPIDTO resultEngineKpiDto, string infosSlowQuery) ToObjet(this GetValeurKPIProto proto)
        {
            var kpiDto = new ResultEngineKPIDTO();
            kpiDto.Charger(proto.ResultKPIDTO.ToGroupePersistantBinaire().ToGroupePersistantDico());
            return (resultEngineKpiDto: kpiDto, infosSlowQuery: proto.InfosSlowQuery);
        }

        public static GetValeurKPIProto ToProto(this (ResultEngineKPIDTO dto, string infosSlowQuery) dto)
        {
            var groupe = new GroupePersistantDico(dto.dto.Cle);
            dto.dto.Enregistrer(groupe);
            return new GetValeurKPIProto { ResultKPIDTO = groupe.ToGroupePersistantBinaire().ToProto(), InfosSlowQuery = dto.infosSlowQuery };
        }

        public static ExportReportProto ToProto(this (byte[] fileContents, string contentType, string fileName) dto)
        {
            // ByteString.CopyFrom copies the array, so later changes to fileContents do not reach
            // the message.
            return new ExportReportProto { FileContents = ByteString.CopyFrom(dto.fileContents), ContentType = dto.contentType, FileName = dto.fileName };
        }

        internal static (byte[] fileContents, string contentType, string fileName) ToObjet(this ExportReportProto proto)
        {
            // ToByteArray returns a new array, so the caller can modify it without touching the
            // message.
            return (fileContents: proto.FileContents.ToByteArray(), contentType: proto.ContentType, fileName: proto.FileName);
        }

        internal static (CalculIdDTO calculIdDTO, string infosSlowQuery) ToObjet(this GetCalculProto proto)
        {
            // Only CalculId is carried into a new CalculIdDTO. If CalculIdDTO is unset on the
            // message, the generated getter gives null and reading CalculId throws
            // NullReferenceException.
            return (calculIdDTO: new CalculIdDTO() { CalculId = proto.CalculIdDTO.CalculId }, infosSlowQuery: proto.InfosSlowQuery);
        }

        public static GetCalculProto ToProto(this (CalculIdDTO calculIdDTO, string infosSlowQuery) dto)
        {
            return new GetCalculProto { CalculIdDTO = new CalculIdDTOProto { CalculId = dto.calculIdDTO.CalculId }, InfosSlowQuery = dto.infosSlowQuery };
        }

        internal static RepeatedField<LicencePermissionsProto> ToProto(this List<IAuthLicencePermissions> permissions)
        {
            // Elements are added in list order, so indices match the source; a null list throws
            // NullReferenceException because List.ForEach is an instance call.
            var repeted = new RepeatedField<LicencePermissionsProto>();

            permissions.ForEach(licence =>
                {
                    repeted.Add(licence.ToProto());
                });
            return repeted;
        }

        public static List<IAuthLicencePermissions> ToDto(this RepeatedField<LicencePermissionsProto> protos)
        {
            // Builds a new list in the repeated field's order, converting each element with the
            // private ToDto below.
            var list = new List<IAuthLicencePermissions>();

            protos.ForEach(licenceProto =>
                {
                    list.Add(licenceProto.ToDto());
                });

            return list;
        }

        private static LicencePermissionsProto ToProto(this IAuthLicencePermissions permission)
        {
            // Each non-string member goes through its own ToProto overload, and the two editor
            // strings are copied unchanged.
            return new LicencePermissionsProto
                    {
                        IdLicence = permission.IdLicence,
                        EtatLicence = permission.EtatLicence.ToProto(),
                        Type = permission.Type.ToProto(),
                        Inside = permission.Inside.ToProto(),
                        CleEditeurInside = permission.CleEditeurInside,
                        NomEditeurInside = permission.NomEditeurInside,
                        DateActivation = permission.DateActivation.ToProto(),
                        DateDebutOffline = permission.DateDebutOffline.ToProto(),
                    };
        }

        private static IAuthLicencePermissions ToDto(this LicencePermissionsProto permission)
        {
            // AuthLicenceToken takes its arguments by position, in this order: identifier,
            // activation date, offline start date, type, Inside, editor key, editor name, and
            // state last. Swapping the two dates would still compile and silently exchange them.
            return new AuthLicenceToken(permission.IdLicence,
                                         permission.DateActivation.ToDto(),
                                         permission.DateDebutOffline.ToDto(),
                                         permission.Type.ToEnum(),
                                         permission.Inside.ToEnum(), permission.CleEditeurInside,
                                         permission.NomEditeurInside,
                                         permission.EtatLicence.ToEnum());
        }
    }
}
