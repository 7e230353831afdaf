/*
 * Converts between the RPC client's protobuf messages and the persistence DTOs, in both
 * directions, through extension methods named ToDto and ToProto. Conversion is recursive: a
 * distribution maps its executions, each execution maps its files, each file maps its recipient
 * files and each recipient file maps its downloads. Private overloads map each repeated field or
 * list element by element. Timestamps travel as UTC and become local DateTime values on the DTO
 * side. The internal ResponseToRetour methods unwrap a response's oneof and return either the
 * converted payload or the error passed through ToRetour.
 */
namespace MyPersistanceCenter.RPC.Client.Converters
{
    using System.Collections.Generic;

    using Google.Protobuf.Collections;
    using Google.Protobuf.WellKnownTypes;

    using MyCore.FW.Helper;

    using MyException.FW.Classe;

    using MyIdentity.Service.Converters;

    using MyPersistanceCenter.Interface.Classes.DTO;

    using TelbeZa.RPC;

    using System;

    /// <summary>
    /// Holds no state, and every method only reads its input and builds new objects.
    /// </summary>
    public static class ConverterMyPersistanceMySystemHelper
    {
        /// <summary>
        /// Timestamp.ToDateTime yields a UTC DateTime, and ToLocalTime shifts it to the machine's
        /// zone: 12:00 UTC read at UTC+2 becomes 14:00 with Kind Local. DateDownload must be set on
        /// the message, because calling ToDateTime on an unset timestamp throws
        /// NullReferenceException.
        /// </summary>
        public static DownloadDTO ToDto(this DownloadDTOProto proto)
        {
            return new DownloadDTO {Id = proto.Id, RecipientFileId = proto.RecipientFileId, DateDownload = proto.DateDownload.ToDateTime().ToLocalTime()};
        }

        public static DownloadDTOProto ToProto(this DownloadDTO dto)
        {
            // ToUniversalTime is needed because ToTimestamp accepts only a DateTime of Kind Utc,
            // so a Local 14:00 at UTC+2 goes back as 12:00 UTC. ToUniversalTime treats a value of
            // Kind Unspecified as local time.
            return new DownloadDTOProto {Id = dto.Id, RecipientFileId = dto.RecipientFileId, DateDownload = dto.DateDownload.ToUniversalTime().ToTimestamp()};
        }

        public static RecipientFileDTO ToDto(this RecipientFileDTOProto proto)
        {
            // Downloads resolves to the private overload for RepeatedField<DownloadDTOProto>, so
            // the DTO gets a new List filled from the message's field.
            return new RecipientFileDTO {Id = proto.Id, FileId = proto.FileId, UserId = proto.UserId, Login = proto.Login, IsNew = proto.IsNew, Downloads = proto.Downloads.ToDto()};
        }

        public static RecipientFileDTOProto ToProto(this RecipientFileDTO dto)
        {
            // A repeated field on a generated message has no setter, so the collection-initializer
            // form calls Add on the existing Downloads with the whole converted sequence.
            // Generated string setters reject null, so Login must be non-null. Downloads must also
            // be non-null, or the helper's ForEach throws.
            return new RecipientFileDTOProto {Id = dto.Id, FileId = dto.FileId, UserId = dto.UserId, Login = dto.Login, IsNew = dto.IsNew, Downloads = {dto.Downloads.ToDto()}};
        }

        /// <summary>
        /// The collection helpers are told apart only by their element types, so overload
        /// resolution picks the right one from the field's type, and each new nested message type
        /// needs its own pair. An empty repeated field gives an empty list.
        /// </summary>
        private static List<DownloadDTO> ToDto(this RepeatedField<DownloadDTOProto> protos)
        {
            var dtos = new List<DownloadDTO>();
            protos.ForEach(proto => dtos.Add(proto.ToDto()));
            return dtos;
        }

        /// <summary>
        /// Maps a DTO list into a new RepeatedField, running each item through ToProto, and serves
        /// the recipient-file ToProto above.
        /// </summary>
        private static RepeatedField<DownloadDTOProto> ToDto(this List<DownloadDTO> dtos)
        {
            var protos = new RepeatedField<DownloadDTOProto>();
            dtos.ForEach(dto => protos.Add(dto.ToProto()));
            return protos;
        }

        public static FileDTO ToDto(this FileDTOProto proto)
        {
            return new FileDTO {Id = proto.Id, ExecutionId = proto.ExecutionId, FileGuid = proto.FileGuid, FileName = proto.FileName, PathCenter = proto.PathCenter, Description = proto.Description, Version = proto.Version, RecipientFiles = proto.RecipientFiles.ToDto()};
        }

        public static FileDTOProto ToProto(this FileDTO dto)
        {
            return new FileDTOProto {Id = dto.Id, ExecutionId = dto.ExecutionId, Description = dto.Description, FileGuid = dto.FileGuid, FileName = dto.FileName, PathCenter = dto.PathCenter, Version = dto.Version, RecipientFiles = {dto.RecipientFiles.ToDto()}};
        }

        private static List<RecipientFileDTO> ToDto(this RepeatedField<RecipientFileDTOProto> protos)
        {
            var dtos = new List<RecipientFileDTO>();
            protos.ForEach(proto => dtos.Add(proto.ToDto()));
            return dtos;
        }

        private static RepeatedField<RecipientFileDTOProto> ToDto(this List<RecipientFileDTO> dtos)
        {
            var protos = new RepeatedField<RecipientFileDTOProto>();
            dtos.ForEach(dto => protos.Add(dto.ToProto()));
            return protos;
        }

        public static ExecutionDTO ToDto(this ExecutionDTOProto proto)
        {
            // new Guid throws FormatException when ExecutionGuid is not GUID text, which includes
            // an unset field. Text written by ToProto below parses back to the same value. The
            // message's CreatorId lands in the DTO's CreateurId.
            return new ExecutionDTO {Id = proto.Id, DistributionId = proto.DistributionId, ExecutionGuid = new Guid(proto.ExecutionGuid), IsPublic = proto.IsPublic, CreateurId = proto.CreatorId, DateExecution = proto.DateExecution.ToDateTime().ToLocalTime(), Files = proto.Files.ToDto()};
        }

        public static ExecutionDTOProto ToProto(this ExecutionDTO dto)
        {
            // A null DateExecution is sent as DateTime.MinValue, so the far end receives a year-1
            // timestamp rather than an absence, and ToDto reading it back gives a non-null date.
            // Guid.ToString() gives the hyphenated form that new Guid in ToDto accepts.
            var proto = new ExecutionDTOProto {Id = dto.Id, DistributionId = dto.DistributionId, ExecutionGuid = dto.ExecutionGuid.ToString(), IsPublic = dto.IsPublic, CreatorId = dto.CreateurId, DateExecution = (dto.DateExecution ?? DateTime.MinValue).ToUniversalTime().ToTimestamp()};
            // Files is filled after construction by adding the converted sequence, which has the
            // same effect as the initializer form used in the other ToProto methods.
            proto.Files.Add(dto.Files.ToDto());
            return proto;
        }

        private static List<FileDTO> ToDto(this RepeatedField<FileDTOProto> protos)
        {
            var dtos = new List<FileDTO>();
            protos.ForEach(proto => dtos.Add(proto.ToDto()));
            return dtos;
        }

        private static RepeatedField<FileDTOProto> ToDto(this List<FileDTO> dtos)
        {
            var protos = new RepeatedField<FileDTOProto>();
            dtos.ForEach(dto => protos.Add(dto.ToProto()));
            return protos;
        }

        public static DistributionDTO ToDto(this DistributionDTOProto proto)
        {
            return new DistributionDTO {Id = proto.Id, DistributionId = proto.DistributionId, Name = proto.Name, Description = proto.Description, Executions = proto.Executions.ToDto()};
        }

        public static DistributionDTOProto ToProto(this DistributionDTO dto)
        {
            return new DistributionDTOProto {Id = dto.Id, DistributionId = dto.DistributionId, Name = dto.Name, Description = dto.Description, Executions = {dto.Executions.ToDto()}};
        }

        private static List<ExecutionDTO> ToDto(this RepeatedField<ExecutionDTOProto> protos)
        {
            var dtos = new List<ExecutionDTO>();
            protos.ForEach(proto => dtos.Add(proto.ToDto()));
            return dtos;
        }

        private static RepeatedField<ExecutionDTOProto> ToDto(this List<ExecutionDTO> dtos)
        {
            var protos = new RepeatedField<ExecutionDTOProto>();
            dtos.ForEach(dto => protos.Add(dto.ToProto()));
            return protos;
        }

        /// <summary>
        /// Unwraps the response's oneof: the Erreur case goes to ToRetour, the Distribution case is
        /// converted and wrapped, and any other case throws.
        /// </summary>
        internal static RetourAvecErreur<DistributionDTO> DistributionResponseToRetour(this DistributionDTOProtoResponse response)
        {
            switch (response.RetourCase)
            {
                case DistributionDTOProtoResponse.RetourOneofCase.Erreur:
                    return response.Erreur.ToRetour<DistributionDTO>();

                case DistributionDTOProtoResponse.RetourOneofCase.Distribution:
                    return new RetourAvecErreur<DistributionDTO>(response.Distribution.ToDto(), true, default, default, false, default);

                // Reached when the oneof is None, meaning neither field was set, or for any other
                // case; it throws InterneException rather than returning an empty result.
                default:
                    throw new MyCore.FW.Classe.InterneException("RetourCase inatendu");
            }
        }

        internal static RetourAvecErreur<List<VersionsHistoryCenterDTO>> VersionsHistoryResponseToRetour(this GetHistoriqueVersionsCenterResponse result)
        {
            switch (result.RetourCase)
            {
                case GetHistoriqueVersionsCenterResponse.RetourOneofCase.Erreur:
                    return result.Erreur.ToRetour<List<VersionsHistoryCenterDTO>>();

                case GetHistoriqueVersionsCenterResponse.RetourOneofCase.ListHistoriqueVersion:
                    // The bare list is returned where a RetourAvecErreur is declared, so this
                    // compiles only through an implicit conversion that RetourAvecErreur defines
                    // from the list type. The single-object responses call the constructor
                    // instead.
                    return result.ListHistoriqueVersion.HistoriqueVersions.ToDto();
                default:
                    throw new MyCore.FW.Classe.InterneException("RetourCase inatendu");
            }
        }

        private static List<VersionsHistoryCenterDTO> ToDto(this RepeatedField<HistoriqueVersionCenterDTOProto> protos)
        {
            var dtos = new List<VersionsHistoryCenterDTO>();
            protos.ForEach(proto => dtos.Add(proto.ToDto()));
            return dtos;
        }

        /// <summary>
        /// Public entry for the version history list: each entry carries its version and
        /// description and converts its executions through the ExecutionsHistoryCenterDTO helpers
        /// below.
        /// </summary>
        public static RepeatedField<HistoriqueVersionCenterDTOProto> ToProto(this List<VersionsHistoryCenterDTO> dtos)
        {
            var protos = new RepeatedField<HistoriqueVersionCenterDTOProto>();
            dtos.ForEach(dto => protos.Add(dto.ToProto()));
            return protos;
        }

        private static VersionsHistoryCenterDTO ToDto(this HistoriqueVersionCenterDTOProto proto)
        {
            return new VersionsHistoryCenterDTO {Version = proto.Version, Description = proto.Description, Executions = proto.Executions.ToDto()};
        }

        private static HistoriqueVersionCenterDTOProto ToProto(this VersionsHistoryCenterDTO dto)
        {
            return new HistoriqueVersionCenterDTOProto {Version = dto.Version, Description = dto.Description, Executions = {dto.Executions.ToProto()}};
        }

        private static List<ExecutionsHistoryCenterDTO> ToDto(this RepeatedField<ExecutionHistoriqueCenterDTOProto> protos)
        {
            var dtos = new List<ExecutionsHistoryCenterDTO>();
            protos.ForEach(proto => dtos.Add(proto.ToDto()));
            return dtos;
        }

        private static RepeatedField<ExecutionHistoriqueCenterDTOProto> ToProto(this List<ExecutionsHistoryCenterDTO> dtos)
        {
            var protos = new RepeatedField<ExecutionHistoriqueCenterDTOProto>();
            dtos.ForEach(dto => protos.Add(dto.ToProto()));
            return protos;
        }

        private static ExecutionsHistoryCenterDTO ToDto(this ExecutionHistoriqueCenterDTOProto proto)
        {
            // Follows the same rules as the other readers: the timestamp must be set, is read as
            // UTC and is stored as local time, and Guid must be GUID text.
            return new ExecutionsHistoryCenterDTO {Guid = new Guid(proto.Guid), Date = proto.Date.ToDateTime().ToLocalTime()};
        }

        private static ExecutionHistoriqueCenterDTOProto ToProto(this ExecutionsHistoryCenterDTO dto)
        {
            var proto = new ExecutionHistoriqueCenterDTOProto();

            proto.Guid = dto.Guid.ToString();
            // A null Date goes out as DateTime.MinValue converted to UTC, so a history entry
            // always carries a timestamp on the wire.
            proto.Date = (dto.Date ?? DateTime.MinValue).ToUniversalTime().ToTimestamp();
            return proto;
        }

        /// <summary>
        /// Unwraps the oneof the same way as VersionsHistoryResponseToRetour and returns the list
        /// through the same implicit conversion.
        /// </summary>
        internal static RetourAvecErreur<List<DistributionExecutionDTO>> DistributionExecutionsResponseToRetour(this GetDistributionsByUserLoginResponse result)
        {
            switch (result.RetourCase)
            {
                case GetDistributionsByUserLoginResponse.RetourOneofCase.Erreur:
                    return result.Erreur.ToRetour<List<DistributionExecutionDTO>>();

                case GetDistributionsByUserLoginResponse.RetourOneofCase.ListDistributionExecution:
                    return result.ListDistributionExecution.DistributionExecutions.ToDto();
                default:
                    throw new MyCore.FW.Classe.InterneException("RetourCase inatendu");
            }
        }

        /// <summary>
        /// Handles the file-to-download response like DistributionResponseToRetour: the error goes
        /// to ToRetour, the payload is converted and wrapped, and an unexpected case throws.
        /// </summary>
        internal static RetourAvecErreur<DistributionFileDTO> DistributionFileResponseToRetour(this GetFichierATelechargerResponse result)
        {
            switch (result.RetourCase)
            {
                case GetFichierATelechargerResponse.RetourOneofCase.Erreur:
                    return result.Erreur.ToRetour<DistributionFileDTO>();

                case GetFichierATelechargerResponse.RetourOneofCase.DistributionFile:
                    return new RetourAvecErreur<DistributionFileDTO>(result.DistributionFile.ToDto(), true, default, default, false, default);

                default:
                    throw new MyCore.FW.Classe.InterneException("RetourCase inatendu");
            }
        }

        private static DistributionFileDTO ToDto(this DistributionFileDTOProto proto)
        {
            // Carries only Nom, Chemin and Extension, and this class has no ToProto for the type.
            return new DistributionFileDTO {Nom = proto.Nom, Chemin = proto.Chemin, Extension = proto.Extension};
        }

        /// <summary>
        /// Public so callers can convert a DistributionExecution list without a response wrapper,
        /// and each element goes through the private per-item overloads below.
        /// </summary>
        public static List<DistributionExecutionDTO> ToDto(this RepeatedField<DistributionExecutionDTOProto> protos)
        {
            var dtos = new List<DistributionExecutionDTO>();
            protos.ForEach(proto => dtos.Add(proto.ToDto()));
            return dtos;
        }

        public static RepeatedField<DistributionExecutionDTOProto> ToProto(this List<DistributionExecutionDTO> dtos)
        {
            var protos = new RepeatedField<DistributionExecutionDTOProto>();
            dtos.ForEach(dto => protos.Add(dto.ToProto()));
            return protos;
        }

        private static DistributionExecutionDTO ToDto(this DistributionExecutionDTOProto proto)
        {
            // FileExecutions is mapped into FileExecutionsDTO, and each item gets a local
            // DateExecution.
            return new DistributionExecutionDTO {Id = proto.Id, Nom = proto.Nom, Description = proto.Description, PathCenter = proto.PathCenter, IsPublic = proto.IsPublic, FileExecutionsDTO = proto.FileExecutions.ToDto()};
        }

        private static DistributionExecutionDTOProto ToProto(this DistributionExecutionDTO dto)
        {
            // Adds into the setter-less FileExecutions field through the initializer form. Nom,
            // Description and PathCenter must be non-null for the generated string setters.
            return new DistributionExecutionDTOProto {Id = dto.Id, Nom = dto.Nom, Description = dto.Description, PathCenter = dto.PathCenter, IsPublic = dto.IsPublic, FileExecutions = {dto.FileExecutionsDTO.ToProto()}};
        }

        private static List<FileExecutionDTO> ToDto(this RepeatedField<FileExecutionDTOProto> proto)
        {
            var dto = new List<FileExecutionDTO>();
            proto.ForEach(ele => dto.Add(ele.ToDto()));
            return dto;
        }

        private static RepeatedField<FileExecutionDTOProto> ToProto(this List<FileExecutionDTO> dtos)
        {
            var proto = new RepeatedField<FileExecutionDTOProto>();
            dtos.ForEach(dto => proto.Add(dto.ToProto()));
            return proto;
        }

        private static FileExecutionDTO ToDto(this FileExecutionDTOProto proto)
        {
            // DateExecution must be set on the message, and the result is a local time that is
            // never null, even though the DTO property accepts null.
            return new FileExecutionDTO {Nom = proto.Nom, Version = proto.Version, Description = proto.Description, IsNew = proto.IsNew, DateExecution = proto.DateExecution.ToDateTime().ToLocalTime()};
        }

        private static FileExecutionDTOProto ToProto(this FileExecutionDTO dto)
        {
            // A null DateExecution is sent as DateTime.MinValue in UTC, the same rule as in
            // ExecutionDTO's ToProto.
            return new FileExecutionDTOProto {Nom = dto.Nom, Version = dto.Version, Description = dto.Description, IsNew = dto.IsNew, DateExecution = (dto.DateExecution ?? DateTime.MinValue).ToUniversalTime().ToTimestamp()};
        }
    }
}
