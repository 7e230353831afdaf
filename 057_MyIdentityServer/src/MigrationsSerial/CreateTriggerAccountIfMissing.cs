/*
 * Adds a database trigger to the Trial table that rejects any update leaving a row with no
 * account, through a raw SQL statement that EF Core's migration runner executes when it applies
 * this migration. BuildTargetModel supplies the model snapshot that EF Core compares against when
 * it plans later migrations for SerialContext.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using MyIdentity.Server.ServicePersistanceLicence;

#nullable disable

namespace MyIdentity.Server.MigrationsSerial
{
    /// <summary>
    /// These attributes tie the migration to SerialContext, and the timestamp at the start of the
    /// identifier sets where it runs among that context's migrations.
    /// </summary>
    [DbContext(typeof(SerialContext))]
    [Migration("20240412151103_CreateTriggerAccountIfMissing")]
    public class CreateTriggerAccountIfMissing : Migration
    {
        #region ruby
        // METHODS

        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // RAISE(FAIL) and WHEN clauses on a trigger are SQLite syntax. The check runs only
            // before UPDATE, so inserts are not checked. Example: an update setting both
            // AccountName and AccountNameId to NULL aborts with the message shown, while a row
            // keeping either value non-null passes. With FAIL, rows that the same statement
            // already changed before the failing row keep their changes.
            migrationBuilder.Sql("CREATE TRIGGER accountIfMissing BEFORE UPDATE ON Trial WHEN NEW.AccountName IS NULL AND NEW.AccountNameId IS NULL BEGIN SELECT RAISE(FAIL, 'Between Trial and Account, one account is needed'); END;");
        }

        /// <summary>
        /// Rolling back this migration runs no SQL, so the trigger remains in the database.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {

        }

        /// <summary>
        /// EF Core reads this snapshot instead of the live SerialContext model when it computes
        /// differences for later migrations.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            #region Annotations
            modelBuilder
                .HasAnnotation("ProductVersion", "8.0.4");
            #endregion

            #region Entities  

            // Every call in this region passes the same name with an empty body, so they all refer
            // to one entity type and add no properties or keys to it.
            modelBuilder.Entity("SerialDataOrigin", b =>
            {
            });

            modelBuilder.Entity("SerialDataOrigin", b =>
            {
            });

            modelBuilder.Entity("SerialDataOrigin", b =>
            {
            });

            modelBuilder.Entity("SerialDataOrigin", b =>
            {
            });

            modelBuilder.Entity("SerialDataOrigin", b =>
            {
            });

            modelBuilder.Entity("SerialDataOrigin", b =>
            {
            });

            modelBuilder.Entity("SerialDataOrigin", b =>
            {
            });

            modelBuilder.Entity("SerialDataOrigin", b =>
            {
            });

            modelBuilder.Entity("SerialDataOrigin", b =>
            {
            });

            modelBuilder.Entity("SerialDataOrigin", b =>
            {
            });

            modelBuilder.Entity("SerialDataOrigin", b =>
            {
            });

            modelBuilder.Entity("SerialDataOrigin", b =>
            {
            });

            modelBuilder.Entity("SerialDataOrigin", b =>
            {
            });

            modelBuilder.Entity("SerialDataOrigin", b =>
            {
            });

            modelBuilder.Entity("SerialDataOrigin", b =>
            {
            });

            modelBuilder.Entity("SerialDataOrigin", b =>
            {
            });

            modelBuilder.Entity("SerialDataOrigin", b =>
            {
            });

            modelBuilder.Entity("SerialDataOrigin", b =>
            {
            });

            modelBuilder.Entity("SerialDataOrigin", b =>
            {
            });

            modelBuilder.Entity("SerialDataOrigin", b =>
            {
            });

            modelBuilder.Entity("SerialDataOrigin", b =>
            {
            });

            modelBuilder.Entity("SerialDataOrigin", b =>
            {
            });

            modelBuilder.Entity("SerialDataOrigin", b =>
            {
            });

            modelBuilder.Entity("SerialDataOrigin", b =>
            {
            });

            modelBuilder.Entity("SerialDataOrigin", b =>
            {
            });

            modelBuilder.Entity("SerialDataOrigin", b =>
            {
            });

            modelBuilder.Entity("SerialDataOrigin", b =>
            {
            });

            modelBuilder.Entity("SerialDataOrigin", b =>
            {
            });

            modelBuilder.Entity("SerialDataOrigin", b =>
            {
            });

            modelBuilder.Entity("SerialDataOrigin", b =>
            {
            });

            modelBuilder.Entity("SerialDataOrigin", b =>
            {
            });

            modelBuilder.Entity("SerialDataOrigin", b =>
            {
            });

            modelBuilder.Entity("SerialDataOrigin", b =>
            {
            });

            modelBuilder.Entity("SerialDataOrigin", b =>
            {
            });

            #endregion
        }
        #endregion
    }
}
