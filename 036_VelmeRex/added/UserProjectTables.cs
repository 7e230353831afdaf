using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace VelmeRex.CacheAPI.MigrationsUserProject
{
    /// <summary>
    /// Brings the tables of Initial to the entities that UserProjectContext maps (VelmeRex.BI's UserProject and
    /// ParametreBaseUser): UserProject (Id, UserId, Project; a user's project stands once, compared without case) and
    /// Parameter (Id, Key, Value). The cached rows are dropped with the old tables; the cache fills again from the API.
    /// </summary>
    [DbContext(typeof(VelmeRex.Server.Classe.UserProjectContext))]
    [Migration("20210902102259_UserProjectTables")]
    public class UserProjectTables : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(name: "Parametres");
            migrationBuilder.DropTable(name: "UserProjet");

            migrationBuilder.CreateTable("UserProject", columns => new
            {
                Id = columns.Column<int>(type: "INTEGER", nullable: false).Annotation("Sqlite:Autoincrement", true),
                UserId = columns.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                Project = columns.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE")
            }, constraints: table => table.PrimaryKey("PK_UserProject", x => x.Id));
            migrationBuilder.CreateIndex("IX_UserProject_UserId_Project", "UserProject", ["UserId", "Project"], unique: true);

            migrationBuilder.CreateTable("Parameter", columns => new
            {
                Id = columns.Column<int>(type: "INTEGER", nullable: false).Annotation("Sqlite:Autoincrement", true),
                Key = columns.Column<string>(type: "TEXT", nullable: false),
                Value = columns.Column<string>(type: "TEXT", nullable: false)
            }, constraints: table => table.PrimaryKey("PK_Parameter", x => x.Id));
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(name: "Parameter");
            migrationBuilder.DropTable(name: "UserProject");
        }
    }
}
