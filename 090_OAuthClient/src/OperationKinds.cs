/*
 * Defines bit flags for kinds of operations, plus a lowercase keyword for each kind; a flag and
 * its keyword are paired only by their names.
 */
using System.Collections.Concurrent;
using System.Data.Common;
using System.Security.Cryptography;
using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
	internal class OperationKinds
	{
		public OperationKinds()
		{
		}
		/// <summary>
		/// All 32 bits set, so ANDing it with any flag value returns that value unchanged.
		/// </summary>
		public static readonly uint AllFlags = 4294967295U;
		/// <summary>
		/// Each flag is a distinct power of two from 1 to 8192, so kinds combine with OR. For
		/// example, InsertFlag | UpdateFlag is 6, and (value &amp; DeleteFlag) != 0 tests a single
		/// kind.
		/// </summary>
		public static readonly uint DdlFlag = 1U;
		public static readonly uint InsertFlag = 2U;
		public static readonly uint UpdateFlag = 4U;
		public static readonly uint UpsertFlag = 8U;
		public static readonly uint DeleteFlag = 16U;
		public static readonly uint ExecuteFlag = 32U;
		public static readonly uint ReplicateFlag = 64U;
		public static readonly uint CacheFlag = 128U;
		public static readonly uint SysConnectionPropsFlag = 256U;
		public static readonly uint SelectIntoFlag = 512U;
		public static readonly uint LoggingToFileFlag = 1024U;
		public static readonly uint CreateSchemaFlag = 2048U;
		public static readonly uint LocalViewDdlFlag = 4096U;
		public static readonly uint DiskIoFlag = 8192U;
		/// <summary>
		/// Keyword for AllFlags; like the keywords below, it is all lowercase.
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
