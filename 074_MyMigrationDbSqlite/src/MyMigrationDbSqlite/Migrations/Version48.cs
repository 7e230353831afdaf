/*
 * Reshapes the configuration tables that Version42Inside created. It drops the Detail link table,
 * moves the ConfigDefault link table and MyMigrationConfigDefault onto the Detail names, and
 * renames their indexes to match. All of this runs between foreign_keys off and on statements.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace MyMigrationDbSqlite.Migrations
{
    public partial class Version48 : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // suppressTransaction runs this statement outside the migration's transaction, because
            // SQLite ignores changes to foreign_keys while a transaction is open.
            migrationBuilder.Sql("PRAGMA foreign_keys=off;", suppressTransaction: true);

            // Dropped first so that its name is free for the rename that follows.
            migrationBuilder.DropTable(
                name: "MyMigrationReqConfigMyMigrationConfigDetail");

            migrationBuilder.RenameTable(
                name: "MyMigrationReqConfigMyMigrationConfigDefault",
                newName: "MyMigrationReqConfigMyMigrationConfigDetail");

            migrationBuilder.RenameTable(
                name: "MyMigrationConfigDefault",
                newName: "MyMigrationConfigDetail");

            // The old index names are matched exactly as Version42Inside created them, including
            // the table name they carry.
            migrationBuilder.RenameIndex(
                name: "IX_MyMigrationReqConfigMyMigrationConfigDetail_MyMigrationConfigDefaultId",
                table: "MyMigrationReqConfigMyMigrationConfigDetail",
                newName: "IX_MyMigrationReqConfigMyMigrationConfigDetail_MyMigrationConfigDetailId");

            migrationBuilder.RenameIndex(
                name: "IX_MyMigrationReqConfigMyMigrationConfigDefault_MyMigrationConfigDetailId",
                table: "MyMigrationConfigDetail",
                newName: "IX_MyMigrationConfigDetail_MyMigrationConfigDetailId");

            migrationBuilder.RenameIndex(
                name: "IX_MyMigrationReqConfigMyMigrationConfigDefault_MyMigrationConfigDetailIdNoUsed",
                table: "MyMigrationConfigDetail",
                newName: "IX_MyMigrationConfigDetail_MyMigrationConfigDetailIdNoUsed");

            migrationBuilder.Sql("PRAGMA foreign_keys=on;", suppressTransaction: true);
        }
    }
}
