/*
 * Entity Framework Core migration that copies each performance-log row's session name into a new
 * nullable Session column of PerformanceLog and then detaches the rows from their session id.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

using MyKernel.Server.MigrationsLog;

#nullable disable

namespace MyKernel.Server.MigrationsLog
{
    [DbContext(typeof(LogDbContext))]
    [Migration("20220124144627_AddSessionName")]
    public partial class AddSessionName : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<string>(
                name: "Session",
                table: "PerformanceLog",
                nullable: true);
            // The copy must run before IdSession is overwritten. Rows whose IdSession has no
            // Session row get null.
            migrationBuilder.Sql(
                @"UPDATE PerformanceLog
SET Session = (SELECT S.Nom
FROM Session as S
WHERE S.Id = PerformanceLog.IdSession)");
            // Every row gets -1, so the old session link is gone.
            migrationBuilder.Sql(
                @"UPDATE PerformanceLog
SET IdSession = -1");
        }

        /// <summary>
        /// Down only drops the column, and IdSession values stay at -1.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "Session",
                table: "PerformanceLog");
        }

        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            modelBuilder.HasAnnotation("ProductVersion", "6.0.0");
            modelBuilder.Entity(EntityName1, ConfigureEntity1);
            modelBuilder.Entity(EntityName2, ConfigureEntity2);
            modelBuilder.Entity(EntityName3, ConfigureEntity3);
            modelBuilder.Entity(EntityName4, ConfigureEntity4);
        }
    }
}
