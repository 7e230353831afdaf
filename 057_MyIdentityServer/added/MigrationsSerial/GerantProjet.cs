using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using MyIdentity.Server.ServicePersistanceLicence;

#nullable disable

namespace MyIdentity.Server.MigrationsSerial
{
    /// <summary>
    /// A project's edition, id and licence manager (the login of the Creation licence that manages it).
    /// </summary>
    [DbContext(typeof(SerialContext))]
    [Migration("20240412151105_GerantProjet")]
    public partial class GerantProjet : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<int>(name: "Edition", table: "Project", type: "INTEGER", nullable: false, defaultValue: 0);
            migrationBuilder.AddColumn<string>(name: "IdSain", table: "Project", type: "TEXT", nullable: true);
            migrationBuilder.AddColumn<string>(name: "GerantLicence", table: "Project", type: "TEXT", nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(name: "Edition", table: "Project");
            migrationBuilder.DropColumn(name: "IdSain", table: "Project");
            migrationBuilder.DropColumn(name: "GerantLicence", table: "Project");
        }
    }
}
