using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace MyKernel.Server.PersistanceCenter.Migrations
{
    /// <summary>
    /// Creates the Center tables as the entities map them; AddDistributionCreator then adds the
    /// distribution's creator.
    /// </summary>
    [DbContext(typeof(PersistanceContext))]
    [Migration("20220101000000_InitialCenter")]
    public partial class InitialCenter : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(name: "Distribution", columns: table => new
            {
                Id = table.Column<int>(type: "INTEGER", nullable: false).Annotation("Sqlite:Autoincrement", true),
                DistributionId = table.Column<string>(type: "TEXT", nullable: false),
                Name = table.Column<string>(type: "TEXT", nullable: false),
                Description = table.Column<string>(type: "TEXT", nullable: true)
            }, constraints: table => table.PrimaryKey("PK_Distribution", x => x.Id));

            migrationBuilder.CreateTable(name: "UserCenter", columns: table => new
            {
                UserId = table.Column<int>(type: "INTEGER", nullable: false).Annotation("Sqlite:Autoincrement", true),
                Login = table.Column<string>(type: "TEXT", nullable: false),
                LicenceId = table.Column<string>(type: "TEXT", nullable: false),
                CreateDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                AccessDate = table.Column<DateTime>(type: "TEXT", nullable: false)
            }, constraints: table => table.PrimaryKey("PK_UserCenter", x => x.UserId));

            migrationBuilder.CreateTable(name: "Execution", columns: table => new
            {
                Id = table.Column<int>(type: "INTEGER", nullable: false).Annotation("Sqlite:Autoincrement", true),
                DistributionId = table.Column<int>(type: "INTEGER", nullable: false),
                DateExecution = table.Column<DateTime>(type: "TEXT", nullable: false),
                ExecutionGuid = table.Column<Guid>(type: "TEXT", nullable: false),
                IsPublic = table.Column<bool>(type: "INTEGER", nullable: false),
                Owner = table.Column<string>(type: "TEXT", nullable: false)
            }, constraints: table =>
            {
                table.PrimaryKey("PK_Execution", x => x.Id);
                table.ForeignKey("FK_Execution_Distribution_DistributionId", x => x.DistributionId, "Distribution", "Id", onDelete: ReferentialAction.Cascade);
            });

            migrationBuilder.CreateTable(name: "FavorisCenter", columns: table => new
            {
                Id = table.Column<int>(type: "INTEGER", nullable: false).Annotation("Sqlite:Autoincrement", true),
                UserId = table.Column<int>(type: "INTEGER", nullable: true),
                ElementId = table.Column<string>(type: "TEXT", nullable: false),
                CreateDate = table.Column<DateTime>(type: "TEXT", nullable: false)
            }, constraints: table =>
            {
                table.PrimaryKey("PK_FavorisCenter", x => x.Id);
                table.ForeignKey("FK_FavorisCenter_UserCenter_UserId", x => x.UserId, "UserCenter", "UserId");
            });

            migrationBuilder.CreateTable(name: "File", columns: table => new
            {
                Id = table.Column<int>(type: "INTEGER", nullable: false).Annotation("Sqlite:Autoincrement", true),
                ExecutionId = table.Column<int>(type: "INTEGER", nullable: false),
                FileGuid = table.Column<string>(type: "TEXT", nullable: false),
                FileName = table.Column<string>(type: "TEXT", nullable: false),
                PathCenter = table.Column<string>(type: "TEXT", nullable: false),
                Version = table.Column<string>(type: "TEXT", nullable: true),
                Description = table.Column<string>(type: "TEXT", nullable: true)
            }, constraints: table =>
            {
                table.PrimaryKey("PK_File", x => x.Id);
                table.ForeignKey("FK_File_Execution_ExecutionId", x => x.ExecutionId, "Execution", "Id", onDelete: ReferentialAction.Cascade);
            });

            migrationBuilder.CreateTable(name: "RecipientFile", columns: table => new
            {
                Id = table.Column<int>(type: "INTEGER", nullable: false).Annotation("Sqlite:Autoincrement", true),
                FileId = table.Column<int>(type: "INTEGER", nullable: false),
                UserId = table.Column<string>(type: "TEXT", nullable: false),
                Login = table.Column<string>(type: "TEXT", nullable: false),
                IsNew = table.Column<bool>(type: "INTEGER", nullable: false)
            }, constraints: table =>
            {
                table.PrimaryKey("PK_RecipientFile", x => x.Id);
                table.ForeignKey("FK_RecipientFile_File_FileId", x => x.FileId, "File", "Id", onDelete: ReferentialAction.Cascade);
            });

            migrationBuilder.CreateTable(name: "Download", columns: table => new
            {
                Id = table.Column<int>(type: "INTEGER", nullable: false).Annotation("Sqlite:Autoincrement", true),
                RecipientFileId = table.Column<int>(type: "INTEGER", nullable: false),
                DateDownload = table.Column<DateTime>(type: "TEXT", nullable: false)
            }, constraints: table =>
            {
                table.PrimaryKey("PK_Download", x => x.Id);
                table.ForeignKey("FK_Download_RecipientFile_RecipientFileId", x => x.RecipientFileId, "RecipientFile", "Id", onDelete: ReferentialAction.Cascade);
            });

            migrationBuilder.CreateIndex("IX_Execution_DistributionId", "Execution", "DistributionId");
            migrationBuilder.CreateIndex("IX_FavorisCenter_UserId", "FavorisCenter", "UserId");
            migrationBuilder.CreateIndex("IX_File_ExecutionId", "File", "ExecutionId");
            migrationBuilder.CreateIndex("IX_RecipientFile_FileId", "RecipientFile", "FileId");
            migrationBuilder.CreateIndex("IX_Download_RecipientFileId", "Download", "RecipientFileId");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(name: "Download");
            migrationBuilder.DropTable(name: "FavorisCenter");
            migrationBuilder.DropTable(name: "RecipientFile");
            migrationBuilder.DropTable(name: "UserCenter");
            migrationBuilder.DropTable(name: "File");
            migrationBuilder.DropTable(name: "Execution");
            migrationBuilder.DropTable(name: "Distribution");
        }
    }
}
