/*
 * Converts download records between the DownloadEF database entity and DownloadDTO through
 * extension methods; the single DTO-to-entity conversion is private, so callers reach it only
 * through the sequence overload.
 */
using MyPersistanceCenter.Interface.Classes.DTO;
using System.Linq;

namespace MyPersistanceCenter.Server.Entity
{
    public static class DownloadEFHelper
    {
        private static DownloadEF ToEF(this DownloadDTO objetDTO)
                    => new()
                    {
                        Id = objetDTO.Id
                        ,
                        RecipientFileId = objetDTO.RecipientFileId
                        ,
                        DateDownload = objetDTO.DateDownload
                    };

        public static DownloadDTO ToDTO(this DownloadEF objetEF)
                   => new(objetEF.Id, objetEF.RecipientFileId, objetEF.DateDownload);


        public static IEnumerable<DownloadEF> ToEF(this IEnumerable<DownloadDTO> dto)
        {
            // Select is lazy, so each DTO is converted only when the result is enumerated, and
            // every enumeration builds new DownloadEF objects.
            return dto.Select(x => x.ToEF());
        }
    }
}
