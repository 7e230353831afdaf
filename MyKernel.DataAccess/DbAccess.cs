namespace MyKernel.DataAccess
{
    /// <summary>
    /// Clés de persistance des DTO du Center (078) ; chacune est le nom du DataMember qu'elle accompagne,
    /// et les clés de classe celles de leur ClasseAutomatized.
    /// </summary>
    public static class DbAccess
    {
        public const string Id = "Id";
        public const string DistributionId = "DistributionId";
        public const string RecipientFileId = "RecipientFileId";
        public const string Name = "Name";
        public const string Description = "Description";
        public const string PathCenter = "PathCenter";
        public const string IsPublic = "IsPublic";
        public const string IsFavori = "IsFavori";
        public const string Executions = "Executions";
        public const string FileExecutions = "FileExecutions";
        public const string Authors = "Authors";
        public const string DateDownload = "DateDownload";
        public const string FileName = "FileName";
        public const string FilePath = "FilePath";
        public const string FileExtension = "FileExtension";

        public const string DistributionDTOCle = "Distribution";
        public const string DistributionExecutionDTOCle = "DistributionExecution";
        public const string DistributionFileDTOCle = "DistributionFile";
        public const string DownloadDTOCle = "Download";

        /// <summary> Message d'une copie entre deux types différents : CannotCopyClass + type source + ToType + type cible. </summary>
        public const string CannotCopyClass = "Cannot copy class ";
        public const string ToType = " to type ";
    }
}
