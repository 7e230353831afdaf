/*
 * Defines bit flags for kinds of operation along with the lowercase keywords that name them. Each
 * flag occupies its own bit, so a set of operations combines with bitwise OR. For example,
 * InsertFlag | UpdateFlag is 6, and AllMask has all 32 bits set.
 */
namespace DataAccess
{
    using System;

    internal class OperationNames
    {
        /// <summary>
        /// AllMask contains every flag bit declared below, so masking any flag with it leaves the
        /// flag unchanged.
        /// </summary>
        public static readonly UInt32 AllMask = 0xffffffff;
        public static readonly UInt32 DdlFlag = 1;
        public static readonly UInt32 InsertFlag = 2;
        public static readonly UInt32 UpdateFlag = 4;
        public static readonly UInt32 DeleteFlag = 8;
        public static readonly UInt32 ExecuteFlag = 16;
        public static readonly UInt32 ReplicateFlag = 32;
        public static readonly UInt32 CacheFlag = 64;
        public static readonly UInt32 SysConnectionPropsFlag = 128;
        public static readonly UInt32 SelectIntoFlag = 256;
        public static readonly UInt32 LoggingToFileFlag = 512;
        public static readonly UInt32 CreateSchemaFlag = 1024;
        public static readonly UInt32 LocalViewDdlFlag = 2048;
        public static readonly UInt32 DiskIoFlag = 4096;
        public static readonly UInt32 ReservedFlag = 8192;

        /// <summary>
        /// The keywords follow the flag names with two exceptions: upsert has no flag of its own,
        /// and ReservedFlag has no keyword.
        /// </summary>
        public static readonly string AllKeyword = "all";
        public static readonly string DdlKeyword = "ddl";
        public static readonly string InsertKeyword = "insert";
        public static readonly string UpdateKeyword = "update";
        public static readonly string UpsertKeyword = "upsert";
        public static readonly string DeleteKeyword = "delete";
        public static readonly string ExecuteKeyword = "execute";
        public static readonly string ReplicateKeyword = "replicate";
        public static readonly string CacheKeyword = "cache";
        public static readonly string SysConnectionPropsKeyword = "sysconnectionprops";
        public static readonly string SelectIntoKeyword = "selectinto";
        public static readonly string LoggingToFileKeyword = "loggingtofile";
        public static readonly string CreateSchemaKeyword = "createschema";
        public static readonly string LocalViewDdlKeyword = "localviewddl";
        public static readonly string DiskIoKeyword = "diskio";
    }
}
