/*
 * Database context for the UserProjet and Parametres tables, with file path and password supplied
 * through DbContextCipherBase overrides. Its static constructor stores a fixed string in the Dbg
 * instance. The file path is built from the directory given to SetPath, so SetPath must run first.
 */
using MyFile.Data.Helper;
using Microsoft.EntityFrameworkCore;
using GalroVik;
using GalroVik.FW;
using MyMigrationEntities.UserProject;

namespace MyMigrationDbSqliteCipher
{
    public sealed class UserProjectContextCipher : DbContextCipherBase
    {
        static UserProjectContextCipher() { var o = Dbg.Ins(); o.ListeNoms(); o[o[0]] = "deI"; }
        public UserProjectContextCipher()
        {

        }

        private protected override string PasswordTrimed
        {
            // Hands this type's full name, "O" and the instance to CallingStaticMethod; the result
            // must be a string or the cast throws.
            get => (string)Dbg.Ins().CallingStaticMethod(GetType().FullName, "O", this);
        }
        private protected override string FilePath
        {
            // Reads PathReg on each access, so the path follows the most recent SetPath call.
            get { return PathHelper.Combiner(PathReg, Dbg.Ins()._Mpt[-1188140591]); }
        }

        public static void SetPath(string path)
        {
            PathReg = path;
        }

        #region table
        public DbSet<UserProject> UserProjet { get; set; }
        public DbSet<ParametreBaseUser> Parametres { get; set; }
        #endregion table
    }
}
