/*
 * Records when a user last reached the user center for a given login and licence. If no row
 * matches that pair, one is created with both its creation and access dates set to the timestamp.
 * An existing row keeps its creation date and gets only its access date moved forward. Then the
 * change is saved.
 */
using GalroVik.FW.Classe;
using MyPersistanceCenter.Server.Entity;
using System;
using System.Linq;

/// <summary>
/// 用户中心访问记录器
/// </summary>
internal static partial class UserAccessRecorder
{
    /// <summary>
    /// 更新用户中心的记录
    /// </summary>
    /// <param name="login">用户登录名</param>
    /// <param name="licenseId">license id</param>
    /// <param name="lockKey">加锁用的键</param>
    /// <param name="context">持久化中心数据库上下文</param>
    /// <param name="timestamp">当前时间</param>
    internal static async void UpdateUserCenterAccessRecord(string login, string licenseId, string lockKey, PersistanceContext context, DateTime timestamp)
    {
        // The lookup, the possible insert and the save all run inside this using block, so the
        // locker built from the key is disposed only after SaveChanges returns.
        using (var locker = new KeyLocker($@"lockPersistance{lockKey}"))
        {
            // A row matches only when both the login and the licence id are equal.
            var record = context.UserCenter.FirstOrDefault(m => m.Login == login && m.LicenceId == licenseId);

            if (record == null)
            {
                record = new UserCenterEF
                {
                    CreateDate = timestamp,
                    Login = login,
                    LicenceId = licenseId
                };
                context.UserCenter.Add(record);
            }

            // This runs for new and existing rows alike.
            record.AccessDate = timestamp;

            context.SaveChanges();
        }
    }
}
