/*
 * Sets up the user-project store as two tables: Parametres, keyed by user id and holding one
 * integer per user, and UserProjet, whose key pairs a user id with a project name and compares
 * both without case. Down drops the two tables again. BuildTargetModel records the same model, and
 * EF Core compares later model changes against it. The DbContext and Migration attributes bind
 * this step to UserProjectContext and give it the id EF Core uses to track it.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace VelmeRex.CacheAPI.MigrationsUserProject
{
    [DbContext(typeof(VelmeRex.Server.Classe.UserProjectContext))]
    [Migration("20210902102258_Initial")]
    public class Initial : Migration
    {
        public Initial()
        {
        }

        /// <summary>
        /// Methode d'upgrade
        /// </summary>
        /// <param name="migrationBuilder"></param>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Keyed on IdUser alone, so each user holds a single Utilisation value; this column
            // has no collation, so ids here compare with case.
            migrationBuilder.CreateTable("Parametres", columns => new { IdUser = columns.Column<string>(type: "TEXT", nullable: false), Utilisation = columns.Column<int>(type: "INTEGER", nullable: false) }, constraints: table => table.PrimaryKey("PK_Parametres", x => x.IdUser));

            // With NOCASE on both key columns, the pairs ("Alice", "ProjA") and ("alice", "proja")
            // count as the same key, so a second insert of either fails.
            migrationBuilder.CreateTable("UserProjet", columns => new { IdUser = columns.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"), Projet = columns.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE") }, constraints: table => table.PrimaryKey("PK_UserProjet", x => new { x.IdUser, x.Projet }));

            // Sent as raw SQL after both tables are created; Down does not undo it.
            migrationBuilder.Sql("PRAGMA page_size = 8192");
        }

        /// <summary>
        /// Methode de rollback
        /// </summary>
        /// <param name="migrationBuilder"></param>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // No foreign key links the two tables, so the order of the drops does not matter.
            migrationBuilder.DropTable(name: "Parametres");

            migrationBuilder.DropTable(name: "UserProjet");
        }

        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            modelBuilder
                .HasAnnotation("ProductVersion", "5.0.0");

            modelBuilder.Entity("VelmeRex.BI.Classe.ParametreBaseUser", b =>
                {
                    b.Property<string>("IdUser")
                        .HasColumnType("TEXT");

                    b.Property<int>("Utilisation")
                        .HasColumnType("INTEGER");

                    b.HasKey("IdUser");

                    b.ToTable("Parametres");
                });

            // Must match the columns, collations and composite key created in Up, because later
            // migrations are computed against this model.
            modelBuilder.Entity("VelmeRex.BI.Classe.UserProject", b =>
                {
                    b.Property<string>("IdUser")
                        .HasColumnType("TEXT")
                        .UseCollation("NOCASE");

                    b.Property<string>("Projet")
                        .HasColumnType("TEXT")
                        .UseCollation("NOCASE");

                    b.HasKey("IdUser", "Projet");

                    b.ToTable("UserProjet");
                });
        }
    }
}
