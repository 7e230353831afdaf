/*
 * Adds rental fields to the MachineConnector table: three optional DateTime columns (dtStart,
 * dtEnd and dtTimeStamp) and a required boolean, rent. EF Core's migrator applies Up to the
 * database behind SerialContext and records the migration id so the step is not repeated. Its id
 * sorts before CheminUNC's, so these columns are in place before that migration runs.
 * BuildTargetModel describes four link tables, each keyed on a pair of ids, with an extra index on
 * whichever key column is not first in the primary key.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using MyIdentity.Server.ServicePersistanceLicence;

#nullable disable

namespace MyIdentity.Server.MigrationsSerial
{
    /// <summary>
    /// The attributes tie this migration to SerialContext and fix its position in the migration
    /// order through the id string.
    /// </summary>
    [DbContext(typeof(SerialContext))]
[Migration("20220308143709_ConnectorRent")]
    public class ConnectorRent : Migration
    {
        /// <summary>
        /// Up adds four columns to one table. Existing rows stay in place, and each gets a value
        /// for every new column.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable with no default, so every MachineConnector row already in the table gets
            // NULL here. No store type is given, so the database provider chooses the column type
            // for DateTime.
            migrationBuilder.AddColumn<DateTime>(
                name: "dtEnd",
                table: "MachineConnector",
                nullable: true);

            // Added the same way as dtEnd, so existing rows also start with NULL.
            migrationBuilder.AddColumn<DateTime>(
                name: "dtStart",
                table: "MachineConnector",
                nullable: true);

            // Likewise nullable, so old rows hold NULL until the application writes a value.
            migrationBuilder.AddColumn<DateTime>(
                name: "dtTimeStamp",
                table: "MachineConnector",
                nullable: true);

            // rent is NOT NULL, so the default value false is written into each existing row.
            // Without a default, a non-null column could not be added to a table that already
            // holds rows.
            migrationBuilder.AddColumn<bool>(
                name: "rent",
                table: "MachineConnector",
                nullable: false,
                defaultValue: false);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {

        }

        /// <summary>
        /// Describes the model after this migration for EF Core tooling, without running any SQL.
        /// Names are given as strings, so the description does not depend on the current entity
        /// classes.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // Records which EF Core version built this model description.
            modelBuilder
                .HasAnnotation("ProductVersion", "6.0.2");

            // An article-to-machine link; the account ids, the timestamps, Id_X and isDeleted are
            // plain columns outside the key.
            modelBuilder.Entity("MyIdentity.ServicePersistanceLicence.MachineArticleLink", b =>
                {
                    b.Property<string>("IdArticle")
                        .HasColumnType("TEXT");

                    b.Property<string>("MachineId")
                        .HasColumnType("TEXT");

                    b.Property<bool>("Enable")
                        .HasColumnType("INTEGER");

                    b.Property<string>("IdAccount")
                        .HasColumnType("TEXT");

                    b.Property<string>("IdAccountDelete")
                        .HasColumnType("TEXT");

                    b.Property<string>("IdAccountInsert")
                        .HasColumnType("TEXT");

                    b.Property<string>("IdAccountUpdate")
                        .HasColumnType("TEXT");

                    b.Property<int>("Id_X")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("dtTimeDelete")
                        .HasColumnType("TEXT");

                    b.Property<DateTime>("dtTimeInsert")
                        .HasColumnType("TEXT");

                    b.Property<DateTime>("dtTimeUpdate")
                        .HasColumnType("TEXT");

                    b.Property<bool>("isDeleted")
                        .HasColumnType("INTEGER");

                    // Composite key (IdArticle, MachineId): each article-machine pair can occur
                    // once.
                    b.HasKey("IdArticle", "MachineId");

                    // The key index starts with IdArticle, so lookups by MachineId alone need this
                    // separate index.
                    b.HasIndex("MachineId");

                    b.ToTable("MachineArticleLink");
                });

            // Same shape as MachineArticleLink, keyed on (CenterId, MachineId).
            modelBuilder.Entity("MyIdentity.ServicePersistanceLicence.MachineCenterLink", b =>
                {
                    b.Property<int>("CenterId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("MachineId")
                        .HasColumnType("TEXT");

                    b.Property<bool>("Enable")
                        .HasColumnType("INTEGER");

                    b.Property<string>("IdAccount")
                        .HasColumnType("TEXT");

                    b.Property<string>("IdAccountDelete")
                        .HasColumnType("TEXT");

                    b.Property<string>("IdAccountInsert")
                        .HasColumnType("TEXT");

                    b.Property<string>("IdAccountUpdate")
                        .HasColumnType("TEXT");

                    b.Property<int>("Id_X")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("dtTimeDelete")
                        .HasColumnType("TEXT");

                    b.Property<DateTime>("dtTimeInsert")
                        .HasColumnType("TEXT");

                    b.Property<DateTime>("dtTimeUpdate")
                        .HasColumnType("TEXT");

                    b.Property<bool>("isDeleted")
                        .HasColumnType("INTEGER");

                    b.HasKey("CenterId", "MachineId");

                    // MachineId is second in the key, so it gets its own index.
                    b.HasIndex("MachineId");

                    b.ToTable("MachineCenterLink");
                });

            // This is the table that Up extends.
            modelBuilder.Entity("MyIdentity.ServicePersistanceLicence.MachineConnector", b =>
                {
                    b.Property<string>("MachineId")
                        .HasColumnType("TEXT");

                    b.Property<int>("ConnectorId")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Enable")
                        .HasColumnType("INTEGER");

                    b.Property<string>("IdAccount")
                        .HasColumnType("TEXT");

                    b.Property<string>("IdAccountDelete")
                        .HasColumnType("TEXT");

                    b.Property<string>("IdAccountInsert")
                        .HasColumnType("TEXT");

                    b.Property<string>("IdAccountUpdate")
                        .HasColumnType("TEXT");

                    b.Property<int>("Id_X")
                        .HasColumnType("INTEGER");

                    b.Property<string>("dtTimeDelete")
                        .HasColumnType("TEXT");

                    b.Property<string>("dtTimeInsert")
                        .HasColumnType("TEXT");

                    b.Property<string>("dtTimeUpdate")
                        .HasColumnType("TEXT");

                    b.Property<bool>("isDeleted")
                        .HasColumnType("INTEGER");

                    // The key order here is (MachineId, ConnectorId), the reverse of the article
                    // and center links.
                    b.HasKey("MachineId", "ConnectorId");

                    // With MachineId leading the key, the extra index goes on ConnectorId.
                    b.HasIndex("ConnectorId");

                    b.ToTable("MachineConnector");
                });

            // Keyed on (MachineId, IdLanguage), with IdLanguage indexed separately for the same
            // reason as ConnectorId.
            modelBuilder.Entity("MyIdentity.ServicePersistanceLicence.MachineLanguageLink", b =>
                {
                    b.Property<string>("MachineId")
                        .HasColumnType("TEXT");

                    b.Property<int>("IdLanguage")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Enable")
                        .HasColumnType("INTEGER");

                    b.Property<string>("IdAccount")
                        .HasColumnType("TEXT");

                    b.Property<string>("IdAccountDelete")
                        .HasColumnType("TEXT");

                    b.Property<string>("IdAccountInsert")
                        .HasColumnType("TEXT");

                    b.Property<string>("IdAccountUpdate")
                        .HasColumnType("TEXT");

                    b.Property<int>("Id_X")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("dtTimeDelete")
                        .HasColumnType("TEXT");

                    b.Property<DateTime>("dtTimeInsert")
                        .HasColumnType("TEXT");

                    b.Property<DateTime>("dtTimeUpdate")
                        .HasColumnType("TEXT");

                    b.Property<bool>("isDeleted")
                        .HasColumnType("INTEGER");

                    b.HasKey("MachineId", "IdLanguage");

                    b.HasIndex("IdLanguage");

                    b.ToTable("MachineLanguageLink");
                });
#pragma warning restore 612, 618
        }
    }
}
