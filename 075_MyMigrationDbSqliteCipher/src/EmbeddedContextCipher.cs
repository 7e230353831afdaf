/*
 * Database context whose only table is the Logs set of EmbeddedLogEF records, with the file path
 * and password supplied through overrides of DbContextCipherBase. The file path joins the
 * directory last passed to SetPath with a name looked up in Dbg.Ins()._Mpt, so SetPath has to run
 * before FilePath is read.
 */
using Microsoft.EntityFrameworkCore;
using MyFile.Data.Helper;
using GalroVik;
using GalroVik.FW;
using MyMigrationEntities.Embedded;
using MyMigrationEntities.Serial;
using MyMigrationEntities.UserProject;
using System.Data.Common;
using System.Reflection.Metadata;

namespace MyMigrationDbSqliteCipher
{
    public sealed class EmbeddedContextCipher : DbContextCipherBase
    {
        #region ctor
        /// <summary>
        /// Runs once, before the type is first used, and stores a fixed string in the shared Dbg
        /// instance under the key that o[0] returns after ListeNoms.
        /// </summary>
        static EmbeddedContextCipher() { var o = Dbg.Ins(); o.ListeNoms(); o[o[0]] = "cMs"; }
        public EmbeddedContextCipher()
        {
        }
        #endregion ctor

        private protected override string PasswordTrimed
        {
            // The cast throws if CallingStaticMethod returns a non-string, and a null result is
            // passed on as null.
            get => (string)Dbg.Ins().CallingStaticMethod(GetType().FullName, "O", this);
        }
        private protected override string FilePath
        {
            // PathReg is read on every access, so the result follows the latest SetPath call.
            get { return PathHelper.Combiner(PathReg, Dbg.Ins()._Mpt[-1188141334]); }
        }

        public static void SetPath(string path)
        {
            PathReg = path;
        }

        #region table
        public DbSet<EmbeddedLogEF> Logs { get; set; }
        #endregion table
    }
}
