using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using MyIdentity.Server.ServicePersistanceLicence;

#nullable disable

namespace MyIdentity.Server.MigrationsSerial
{
    /// <inheritdoc />
    [DbContext(typeof(SerialContext))]
    [Migration("20240129130749_AddVersionExtension")]
    public class AddVersionExtension : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder) => migrationBuilder.AddColumn<string>(
                    name: "BinaryVersion",
                    table: "Extension",
                    type: "TEXT",
                    nullable: true);

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
