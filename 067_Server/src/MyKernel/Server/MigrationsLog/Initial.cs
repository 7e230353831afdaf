/*
 * Defines a schema migration for the log database context. Up creates four delivery-log tables
 * keyed by a string Id and then seeds one row into the User table. Down drops those four tables.
 * BuildTargetModel describes the model state this migration leaves behind. The EF Core migrations
 * runner finds the class through its attributes and calls Up or Down when the database moves
 * forward or back past it. All four tables share six leading columns (Id, DateInOut, IdUser,
 * TxDateInOut, TxDetail, TxSecurity) and differ only in the columns that follow.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace MyKernel.Server.MigrationsLog
{
    /// <summary>
    /// DbContext binds this migration to LogDbContext, so it runs only against that context's
    /// database. The Migration id is what the runner sorts by and records in the migrations history
    /// table once Up succeeds.
    /// </summary>
    [DbContext(typeof(LogDbContext))]
    [Migration("20210914154050_Initial")]
    public class Initial : Migration
    {
        /// <summary>
        /// Empty and parameterless because the migrations runner creates the instance itself; all
        /// work happens in the overridden methods.
        /// </summary>
        public Initial()
        {

        }

        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Bool flags map to INTEGER and DateTime to TEXT, the storage types a SQLite provider
            // uses for them. Nothing in the schema ties a flag such as LgHaveException to its text
            // column being non-null, so callers must keep the two consistent.
            migrationBuilder.CreateTable(
                name: "Error_Delivery",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    DateInOut = table.Column<DateTime>(type: "TEXT", nullable: false),
                    IdUser = table.Column<string>(type: "TEXT", nullable: false),
                    TxDateInOut = table.Column<string>(type: "TEXT", nullable: false),
                    TxDetail = table.Column<string>(type: "TEXT", nullable: false),
                    TxSecurity = table.Column<string>(type: "TEXT", nullable: false),
                    LgHaveCode = table.Column<bool>(type: "INTEGER", nullable: false),
                    LgHaveException = table.Column<bool>(type: "INTEGER", nullable: false),
                    LgHaveParams = table.Column<bool>(type: "INTEGER", nullable: false),
                    LgHaveInnerException = table.Column<bool>(type: "INTEGER", nullable: false),
                    TxSummary = table.Column<string>(type: "TEXT", nullable: false),
                    TxParams = table.Column<string>(type: "TEXT", nullable: true),
                    TxException = table.Column<string>(type: "TEXT", nullable: true),
                    TxInnerException = table.Column<string>(type: "TEXT", nullable: true),
                    TxActionCode = table.Column<string>(type: "TEXT", nullable: true),
                    TxErrorType = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // Id is a TEXT primary key with no default or generation, so every insert must
                    // supply a unique, non-null string.
                    table.PrimaryKey("PK_Error_Delivery", x => x.Id);
                });

            // The four Id columns are required but carry no foreign-key constraint, so their
            // values are not checked against any other table.
            migrationBuilder.CreateTable(
                name: "Media_Delivery",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    DateInOut = table.Column<DateTime>(type: "TEXT", nullable: false),
                    IdUser = table.Column<string>(type: "TEXT", nullable: false),
                    TxDateInOut = table.Column<string>(type: "TEXT", nullable: false),
                    TxDetail = table.Column<string>(type: "TEXT", nullable: false),
                    TxSecurity = table.Column<string>(type: "TEXT", nullable: false),
                    IdMedia = table.Column<string>(type: "TEXT", nullable: false),
                    IdDownload = table.Column<string>(type: "TEXT", nullable: false),
                    IdProject = table.Column<string>(type: "TEXT", nullable: false),
                    IdConnection = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Media_Delivery", x => x.Id);
                });

            // LgQueued, LgPublished and LgFailed are separate non-null flags, so the schema allows
            // any combination of them. TxTitle is required, while TxBody may be null.
            migrationBuilder.CreateTable(
                name: "Message_Delivery",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    DateInOut = table.Column<DateTime>(type: "TEXT", nullable: false),
                    IdUser = table.Column<string>(type: "TEXT", nullable: false),
                    TxDateInOut = table.Column<string>(type: "TEXT", nullable: false),
                    TxDetail = table.Column<string>(type: "TEXT", nullable: false),
                    TxSecurity = table.Column<string>(type: "TEXT", nullable: false),
                    LgHaveBody = table.Column<bool>(type: "INTEGER", nullable: false),
                    LgHaveAttachment = table.Column<bool>(type: "INTEGER", nullable: false),
                    LgQueued = table.Column<bool>(type: "INTEGER", nullable: false),
                    LgPublished = table.Column<bool>(type: "INTEGER", nullable: false),
                    LgFailed = table.Column<bool>(type: "INTEGER", nullable: false),
                    IdSender = table.Column<string>(type: "TEXT", nullable: false),
                    IdReceiver = table.Column<string>(type: "TEXT", nullable: false),
                    TxTitle = table.Column<string>(type: "TEXT", nullable: false),
                    TxBody = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Message_Delivery", x => x.Id);
                });

            // Same status flags and sender/receiver columns as Message_Delivery, without the body,
            // attachment or title columns.
            migrationBuilder.CreateTable(
                name: "MessageHub_Delivery",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    DateInOut = table.Column<DateTime>(type: "TEXT", nullable: false),
                    IdUser = table.Column<string>(type: "TEXT", nullable: false),
                    TxDateInOut = table.Column<string>(type: "TEXT", nullable: false),
                    TxDetail = table.Column<string>(type: "TEXT", nullable: false),
                    TxSecurity = table.Column<string>(type: "TEXT", nullable: false),
                    LgQueued = table.Column<bool>(type: "INTEGER", nullable: false),
                    LgPublished = table.Column<bool>(type: "INTEGER", nullable: false),
                    LgFailed = table.Column<bool>(type: "INTEGER", nullable: false),
                    IdSender = table.Column<string>(type: "TEXT", nullable: false),
                    IdReceiver = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_MessageHub_Delivery", x => x.Id);
                });

            // Runs after the CreateTable calls, as part of the same Up, and expects a User table
            // to exist already, since this migration does not create one. With no column list, the
            // nine selected values fill User's columns by position, so the statement fails if that
            // table's column count or order differs. Id and IdUser hold the same value, and
            // TxDescription and ConfirmationCode are empty strings rather than NULL.
            migrationBuilder.Sql(@"
INSERT INTO [User]
SELECT '0419a72ffde04238a720502df23d8ecd' as Id
  , '2021-04-01 00:00:00.000' as DateInOut
  , '0419a72ffde04238a720502df23d8ecd' as IdUser
  , '2020-04-01 00:00:00.000' as TxDateInOut
  , 'Insert row 0419a72ffde04238a720502df23d8ecd' as TxDetail  
  , '<PASSWORD_HASH>' as TxPassword
  , 'Anonymous user record' as TxCaption
  , '' as TxDescription
  , '' as ConfirmationCode
  ;
");

        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // None of the four tables has a foreign key, so the order of these drops does not
            // matter.
            migrationBuilder.DropTable(
                name: "Error_Delivery");

            migrationBuilder.DropTable(
                name: "Media_Delivery");

            migrationBuilder.DropTable(
                name: "Message_Delivery");

            migrationBuilder.DropTable(
                name: "MessageHub_Delivery");
        }

        /// <summary>
        /// Gives the tooling the model snapshot after this migration, for comparison when the next
        /// migration is scaffolded. It registers four entity types by name only, with no
        /// properties, keys or table mappings.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            modelBuilder
                .HasAnnotation("ProductVersion", "6.0.0-preview.7.21378.6");

            // Entities are named by string rather than CLR type, so the snapshot does not need
            // those types to be loadable.
            modelBuilder.Entity("MyError.MyTable", b =>
                {
                });

            modelBuilder.Entity("MyProjectRelease.MyTable", b =>
                {
                });

            modelBuilder.Entity("MyMessenger.MyTable", b =>
                {
                });

            modelBuilder.Entity("MyMedia.MyTable", b =>
                {
                });
        }
    }
}
