using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace MyKernel.Server.MigrationsLog
{
    /// <summary>
    /// The log store's tables as LogDbContext's model holds them (the detailed field, dashboard and distribution logs,
    /// the parameters); the other migrations of MigrationsLog (Initial, AddSessionName) belong to another store.
    /// </summary>
    public partial class JournalDetaille : Microsoft.EntityFrameworkCore.Migrations.Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "DetailedDashboardLogs",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    DatetimeLog = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Login = table.Column<string>(type: "TEXT", nullable: true),
                    FirstName = table.Column<string>(type: "TEXT", nullable: true),
                    LastName = table.Column<string>(type: "TEXT", nullable: true),
                    DashboardId = table.Column<string>(type: "TEXT", nullable: false),
                    DashboardName = table.Column<string>(type: "TEXT", nullable: false),
                    TabName = table.Column<string>(type: "TEXT", nullable: false),
                    ExecutionGuid = table.Column<Guid>(type: "TEXT", nullable: false),
                    IsEmbedded = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DetailedDashboardLogs", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "DetailedDistributionLogs",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    DatetimeLog = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Login = table.Column<string>(type: "TEXT", nullable: true),
                    FirstName = table.Column<string>(type: "TEXT", nullable: true),
                    LastName = table.Column<string>(type: "TEXT", nullable: true),
                    DistributionId = table.Column<string>(type: "TEXT", nullable: false),
                    DistributionName = table.Column<string>(type: "TEXT", nullable: false),
                    IsError = table.Column<bool>(type: "INTEGER", nullable: false),
                    ScheduleId = table.Column<string>(type: "TEXT", nullable: true),
                    ScheduleName = table.Column<string>(type: "TEXT", nullable: true),
                    ExecutionGuid = table.Column<Guid>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DetailedDistributionLogs", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "DetailedFieldLogs",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    DatetimeLog = table.Column<DateTime>(type: "TEXT", nullable: false),
                    ModelId = table.Column<string>(type: "TEXT", nullable: false),
                    ModelName = table.Column<string>(type: "TEXT", nullable: false),
                    TableId = table.Column<string>(type: "TEXT", nullable: true),
                    TableName = table.Column<string>(type: "TEXT", nullable: true),
                    RangeAddress = table.Column<string>(type: "TEXT", nullable: true),
                    FieldId = table.Column<string>(type: "TEXT", nullable: false),
                    FieldName = table.Column<string>(type: "TEXT", nullable: false),
                    Login = table.Column<string>(type: "TEXT", nullable: true),
                    FirstName = table.Column<string>(type: "TEXT", nullable: true),
                    LastName = table.Column<string>(type: "TEXT", nullable: true),
                    ExecutionType = table.Column<int>(type: "INTEGER", nullable: false),
                    ExecutionGuid = table.Column<Guid>(type: "TEXT", nullable: false),
                    WorkbookName = table.Column<string>(type: "TEXT", nullable: true),
                    WorkbookPath = table.Column<string>(type: "TEXT", nullable: true),
                    MachineName = table.Column<string>(type: "TEXT", nullable: true),
                    SessionName = table.Column<string>(type: "TEXT", nullable: true),
                    DistributionId = table.Column<string>(type: "TEXT", nullable: true),
                    DistributionName = table.Column<string>(type: "TEXT", nullable: true),
                    ScheduleId = table.Column<string>(type: "TEXT", nullable: true),
                    ScheduleName = table.Column<string>(type: "TEXT", nullable: true),
                    DashboardId = table.Column<string>(type: "TEXT", nullable: true),
                    DashboardName = table.Column<string>(type: "TEXT", nullable: true),
                    TabName = table.Column<string>(type: "TEXT", nullable: true),
                    IsEmbedded = table.Column<bool>(type: "INTEGER", nullable: false),
                    CompanyName = table.Column<string>(type: "TEXT", nullable: true),
                    GroupUser = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DetailedFieldLogs", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "Parameter",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Key = table.Column<string>(type: "TEXT", nullable: false),
                    Value = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Parameter", x => x.Id);
                });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "DetailedDashboardLogs");

            migrationBuilder.DropTable(
                name: "DetailedDistributionLogs");

            migrationBuilder.DropTable(
                name: "DetailedFieldLogs");

            migrationBuilder.DropTable(
                name: "Parameter");
        }
    }
}
