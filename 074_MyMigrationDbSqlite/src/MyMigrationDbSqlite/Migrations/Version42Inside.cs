using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace MyMigrationDbSqlite.Migrations
{
    public partial class Version42Inside : Migration
    {
        /// <summary>
        /// Each call only queues an operation on migrationBuilder, and EF Core turns the queued
        /// list into SQLite statements afterwards, so the order of calls here is the order in which
        /// the statements run.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Switches SQLite foreign key enforcement off for the connection before the first
            // block of table changes; the matching statement after this block's index turns it
            // back on.
            migrationBuilder.Sql("PRAGMA foreign_keys=off;");

            // Nullable, so rows already in MyMigrationReqConfig get NULL for Mode and no default
            // value is needed.
            migrationBuilder.AddColumn<string>(
                name: "Mode",
                table: "MyMigrationReqConfig",
                type: "TEXT",
                nullable: true);

            // SQLite rejects ADD COLUMN with NOT NULL unless a non-null default is supplied.
            // defaultValue false fills every existing row with 0, because bools are stored as
            // INTEGER 0 or 1.
            migrationBuilder.AddColumn<bool>(
                name: "Trs",
                table: "MyMigrationReqConfig",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            // Where is an SQL keyword; EF Core quotes identifiers in the generated ALTER TABLE, so
            // SQLite accepts it as a column name.
            migrationBuilder.AddColumn<string>(
                name: "Where",
                table: "MyMigrationReqConfig",
                type: "TEXT",
                nullable: true);

            // One row per file and language pair, with no surrogate id; the row holds only the two
            // foreign keys.
            migrationBuilder.CreateTable(
                name: "MyMigrationFileTranslation",
                columns: table => new
                {
                    MyMigrationFileId = table.Column<int>(type: "INTEGER", nullable: false),
                    MyLanguageId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Composite key, so a file can have a given language at most once: inserting
                    // the pair (3, 1) a second time fails on this key.
                    table.PrimaryKey("PK_MyMigrationFileTranslation", x => new { x.MyMigrationFileId, x.MyLanguageId });
                    // Restrict means that, while enforcement is on, deleting a MyLanguage row that
                    // is still referenced here is refused instead of removing its translations.
                    table.ForeignKey(
                        name: "FK_MyMigrationFileTranslation_MyLanguage_MyLanguageId",
                        column: x => x.MyLanguageId,
                        principalTable: "MyLanguage",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // The same rule applies toward MyMigrationFile: a file that still has
                    // translation rows cannot be deleted until those rows are removed.
                    table.ForeignKey(
                        name: "FK_MyMigrationFileTranslation_MyMigrationFile_MyMigrationFileId",
                        column: x => x.MyMigrationFileId,
                        principalTable: "MyMigrationFile",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // Only MyLanguageId gets an index here, because MyMigrationFileId leads the composite
            // primary key and that key's own index already serves lookups by file.
            migrationBuilder.CreateIndex(
                name: "IX_MyMigrationFileTranslation_MyLanguageId",
                table: "MyMigrationFileTranslation",
                column: "MyLanguageId");

            // Turns enforcement back on once this block's tables and index exist.
            migrationBuilder.Sql("PRAGMA foreign_keys=on;");

            // Opens the next block, again with enforcement off.
            migrationBuilder.Sql("PRAGMA foreign_keys=off;");

            // The Sqlite:Autoincrement annotation makes SQLite hand out ever-increasing ids that
            // are not reused after deletes. DateTime values are stored as TEXT, and SQLite's TEXT
            // type does not itself cut strings at the given maxLength.
            migrationBuilder.CreateTable(
                name: "MyMigrationConfigDetail",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Editable = table.Column<bool>(type: "INTEGER", nullable: false),
                    Selected = table.Column<bool>(type: "INTEGER", nullable: false),
                    MyRight = table.Column<string>(type: "TEXT", maxLength: 25, nullable: false),
                    MyModelKeyType = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    IdModels = table.Column<string>(type: "TEXT", maxLength: 150, nullable: true),
                    MyMigrationReqConfigIdNoUsed = table.Column<int>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_MyMigrationConfigDetail", x => x.Id);
                    // No onDelete is given, so deletes do not cascade. The column is nullable, and
                    // a NULL value is not checked against MyMigrationReqConfig, which simply
                    // leaves the row unlinked.
                    table.ForeignKey(
                        name: "FK_MyMigrationConfigDetail_MyMigrationReqConfig_MyMigrationReqConfigIdNoUsed",
                        column: x => x.MyMigrationReqConfigIdNoUsed,
                        principalTable: "MyMigrationReqConfig",
                        principalColumn: "Id");
                });

            // Indexes the foreign key column so that finding detail rows for one
            // MyMigrationReqConfig, and checking references when such a row is deleted, can avoid
            // a full table scan.
            migrationBuilder.CreateIndex(
                name: "IX_MyMigrationConfigDetail_MyMigrationReqConfigIdNoUsed",
                table: "MyMigrationConfigDetail",
                column: "MyMigrationReqConfigIdNoUsed");

            // Link table between MyMigrationReqConfig and MyMigrationConfigDefault. It has its own
            // autoincrement Id rather than a composite key, so the same pair can appear more than
            // once. MyMigrationConfigDefault is only created in a later block; SQLite accepts a
            // foreign key that names a table which does not exist yet.
            migrationBuilder.CreateTable(
                name: "MyMigrationReqConfigMyMigrationConfigDefault",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    MyMigrationReqConfigId = table.Column<int>(type: "INTEGER", nullable: false),
                    MyMigrationConfigDefaultId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_MyMigrationReqConfigMyMigrationConfigDefault", x => x.Id);
                    // Cascade means that deleting a MyMigrationConfigDefault row, while
                    // enforcement is on, also deletes the link rows that point at it.
                    table.ForeignKey(
                        name: "FK_MyMigrationReqConfigMyMigrationConfigDefault_MyMigrationConfigDefault_MyMigrationConfigDefaultId",
                        column: x => x.MyMigrationConfigDefaultId,
                        principalTable: "MyMigrationConfigDefault",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // In the same way, deleting a MyMigrationReqConfig row removes its links to
                    // configuration defaults.
                    table.ForeignKey(
                        name: "FK_MyMigrationReqConfigMyMigrationConfigDefault_MyMigrationReqConfig_MyMigrationReqConfigId",
                        column: x => x.MyMigrationReqConfigId,
                        principalTable: "MyMigrationReqConfig",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Version48 later finds this index by exactly this name on the renamed table, so the
            // name must stay as written.
            migrationBuilder.CreateIndex(
                name: "IX_MyMigrationReqConfigMyMigrationConfigDetail_MyMigrationConfigDefaultId",
                table: "MyMigrationReqConfigMyMigrationConfigDefault",
                column: "MyMigrationConfigDefaultId");

            // Serves lookups of link rows by MyMigrationReqConfigId and the cascade from
            // MyMigrationReqConfig.
            migrationBuilder.CreateIndex(
                name: "IX_MyMigrationReqConfigMyMigrationConfigDefault_MyMigrationReqConfigId",
                table: "MyMigrationReqConfigMyMigrationConfigDefault",
                column: "MyMigrationReqConfigId");

            // Closes the second block by turning enforcement back on.
            migrationBuilder.Sql("PRAGMA foreign_keys=on;");

            // Opens the third block, which creates the table that the previous link table already
            // points at.
            migrationBuilder.Sql("PRAGMA foreign_keys=off;");

            // Has the same columns as MyMigrationConfigDetail, except that two required references
            // to that table take the place of its nullable MyMigrationReqConfigIdNoUsed column.
            migrationBuilder.CreateTable(
                name: "MyMigrationConfigDefault",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Editable = table.Column<bool>(type: "INTEGER", nullable: false),
                    Selected = table.Column<bool>(type: "INTEGER", nullable: false),
                    MyRight = table.Column<string>(type: "TEXT", maxLength: 25, nullable: false),
                    MyModelKeyType = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    MyMigrationConfigDetailId = table.Column<int>(type: "INTEGER", nullable: false),
                    MyMigrationConfigDetailIdNoUsed = table.Column<int>(type: "INTEGER", nullable: false),
                    IdModels = table.Column<string>(type: "TEXT", maxLength: 150, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_MyMigrationConfigDefault", x => x.Id);
                    // Restrict means that, while enforcement is on, a MyMigrationConfigDetail row
                    // referenced through MyMigrationConfigDetailId cannot be deleted.
                    table.ForeignKey(
                        name: "FK_MyMigrationConfigDefault_MyMigrationConfigDetail_MyMigrationConfigDetailId",
                        column: x => x.MyMigrationConfigDetailId,
                        principalTable: "MyMigrationConfigDetail",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // A second reference to the same table. It is non-nullable and has no
                    // onDelete, so with enforcement on each row needs an existing detail id in
                    // this column as well.
                    table.ForeignKey(
                        name: "FK_MyMigrationConfigDefault_MyMigrationConfigDetail_MyMigrationConfigDetailIdNoUsed",
                        column: x => x.MyMigrationConfigDetailIdNoUsed,
                        principalTable: "MyMigrationConfigDetail",
                        principalColumn: "Id");
                });

            // Indexes each of the two foreign key columns separately, so each reference can be
            // searched on its own.
            migrationBuilder.CreateIndex(
                name: "IX_MyMigrationConfigDefault_MyMigrationConfigDetailId",
                table: "MyMigrationConfigDefault",
                column: "MyMigrationConfigDetailId");

            migrationBuilder.CreateIndex(
                name: "IX_MyMigrationConfigDefault_MyMigrationConfigDetailIdNoUsed",
                table: "MyMigrationConfigDefault",
                column: "MyMigrationConfigDetailIdNoUsed");

            // Closes the third block.
            migrationBuilder.Sql("PRAGMA foreign_keys=on;");

            // Opens the last block, which creates the second link table.
            migrationBuilder.Sql("PRAGMA foreign_keys=off;");

            // Joins MyMigrationReqConfig to MyMigrationConfigDetail and has the same shape as the
            // ConfigDefault link table: its own Id plus one required id for each side.
            migrationBuilder.CreateTable(
                name: "MyMigrationReqConfigMyMigrationConfigDetail",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    MyMigrationReqConfigId = table.Column<int>(type: "INTEGER", nullable: false),
                    MyMigrationConfigDetailId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_MyMigrationReqConfigMyMigrationConfigDetail", x => x.Id);
                    // Cascade means that deleting a MyMigrationConfigDetail row removes its link
                    // rows.
                    table.ForeignKey(
                        name: "FK_MyMigrationReqConfigMyMigrationConfigDetail_MyMigrationConfigDetail_MyMigrationConfigDetailId",
                        column: x => x.MyMigrationConfigDetailId,
                        principalTable: "MyMigrationConfigDetail",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Cascade means that deleting a MyMigrationReqConfig row also removes its
                    // links to detail rows.
                    table.ForeignKey(
                        name: "FK_MyMigrationReqConfigMyMigrationConfigDetail_MyMigrationReqConfig_MyMigrationReqConfigId",
                        column: x => x.MyMigrationReqConfigId,
                        principalTable: "MyMigrationReqConfig",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // One index per side of the link, matching the pattern used for the ConfigDefault link
            // table.
            migrationBuilder.CreateIndex(
                name: "IX_MyMigrationReqConfigMyMigrationConfigDetail_MyMigrationConfigDetailId",
                table: "MyMigrationReqConfigMyMigrationConfigDetail",
                column: "MyMigrationConfigDetailId");

            migrationBuilder.CreateIndex(
                name: "IX_MyMigrationReqConfigMyMigrationConfigDetail_MyMigrationReqConfigId",
                table: "MyMigrationReqConfigMyMigrationConfigDetail",
                column: "MyMigrationReqConfigId");

            // Leaves foreign key enforcement on when Up finishes.
            migrationBuilder.Sql("PRAGMA foreign_keys=on;");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
