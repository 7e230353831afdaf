using Microsoft.EntityFrameworkCore;
using VelmeRex.BI.Classe;
using MyCipher.Database;
using MyCipher.Database.Helper;
using MyFile.Data;
using MyFile.Data.Helper;

namespace VelmeRex.Server.Classe
{
    /// <summary>
    /// Classe de contexte pour le stockage des projets des utilisateurs
    /// </summary>
    public sealed class UserProjectContext : DbContextCipherBase
    {
        #region Private Variables

        /// <summary>
        /// Variable static persistante d'unicite d'acces
        /// </summary>
        private static UserProjectContext _UserProjectContext;

        /// <summary>
        /// Variable contenant le chemin de base des donnees
        /// </summary>
        private static string _CheminBaseDonnees;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructeur
        /// </summary>
        public UserProjectContext() : base(path: _CheminBaseDonnees, password: ".#M'/Vj9,Kq/k(]k") { }

        /// <summary>
        /// Constructeur static pour condider les cas d'aquisition de variables
        /// </summary>
        static UserProjectContext()
        {
            // The static constructor runs before the first instance is built. That guarantees the
            // path is set before the instance constructor passes it to the base class.
            Obfuscate.Complexe(out Obfuscate _O);
            // Every instance opens the same file, "cuser.mdf", inside the folder obtained here.
            // VerifierEtatBase creates that folder when it is missing.
            _CheminBaseDonnees = PathHelper.Combiner(_O.Decrypter(), "cuser.mdf");
        }
        #endregion

        #region Static internal methods

        /// <summary>
        /// Methode static interne d'obtention de la variable de trace d'acces
        /// </summary>
        internal static UserProjectContext GetCurrent() { return _UserProjectContext; }

        /// <summary>
        /// Methode static d'affectation de la variable de trace d'acces
        /// </summary>
        private static void SetTrace(UserProjectContext trace) { _UserProjectContext = trace; }

        /// <summary>
        /// Methode static d'affectation de la variable de trace d'acces
        /// </summary>
        internal static void InitializeCurrent() { SetTrace(new UserProjectContext()); }

        /// <summary>
        /// Methode static interne d'obtention du chemin de base de donnees
        /// </summary>
        internal static string GetDatabasePath() { return _CheminBaseDonnees; }
        #endregion

        #region DbSet related

        /// <summary>
        /// Variable de donnees pour les projets des utilisateurs
        /// </summary>
        internal DbSet<UserProject> UserProjet { get; set; }

        /// <summary>
        /// Variable de donnees pour les parametres globaux
        /// </summary>
        internal DbSet<ParametreBaseUser> Parametres { get; set; }
        #endregion
        #region Model

        /// <summary>
        /// The tables as the migration creates them: a user's projects keyed by user and project,
        /// compared without case, and one parameter row per user.
        /// </summary>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<UserProject>(b =>
            {
                b.ToTable("UserProjet");
                b.Ignore(p => p.Id);
                b.HasKey(p => new { p.IdUser, p.Projet });
                b.Property(p => p.IdUser).HasColumnName("IdUser").UseCollation("NOCASE");
                b.Property(p => p.Projet).HasColumnName("Projet").UseCollation("NOCASE");
            });

            modelBuilder.Entity<ParametreBaseUser>(b =>
            {
                b.ToTable("Parametres");
                b.Ignore(p => p.Id);
                b.HasKey(p => p.Key);
                b.Property(p => p.Key).HasColumnName("IdUser");
                b.Property(p => p.Value).HasColumnName("Utilisation");
            });
        }
        #endregion
    }
}
