/*
 * Adds an integer ConnectorId column to ParameterBasic, sets it and PersistedData.Param28 to zero
 * in every row, then rebuilds ParameterBasic and indexes ConnectorId. The rebuild creates a
 * replacement table, copies all rows into it, drops the old table and renames the copy into place.
 * Up runs these steps strictly in order, because each depends on the one before it: the copy reads
 * the column added first, and the rename needs the old name to be free. BuildTargetModel describes
 * the resulting ParameterBasic and PersistedData entities for Entity Framework Core's tooling and
 * executes no SQL.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

namespace MyMigrationDbSqlite.Migrations
{
    /// <summary>
    /// Entity Framework Core orders migrations by this identifier string and records it in the
    /// migrations history table once Up has run, so changing it makes the migration look new.
    /// </summary>
    [Migration("20200428135658_Version31Connector")]
    public class Version31Connector : Migration
    {
        /// <summary>
        /// Steps run in the listed order against the live database; a failure partway leaves
        /// whatever the earlier steps already changed.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column must exist on the old table before the copy below, because the insert
            // selects ConnectorId from ParameterBasic. The default of 0 fills it for rows that
            // already exist.
            migrationBuilder.AddColumn<int>(
                name: "ConnectorId",
                table: "ParameterBasic",
                nullable: false,
                defaultValue: 0);

            // No where clause, so every existing row gets ConnectorId 0 and copies across with
            // that value.
            migrationBuilder.Sql("update ParameterBasic set ConnectorId = 0");
            // Also unconditional: Param28 becomes 0 in every PersistedData row, whatever it held
            // before.
            migrationBuilder.Sql("update PersistedData set Param28 = 0");

            // Column order here matters. The insert that follows names no target columns, so its
            // select list fills these columns by position. Adding, removing or reordering a column
            // here without matching the select list would put values in the wrong columns or make
            // the insert fail. For example, the sixteenth selected value, ConnectorId, lands in
            // the sixteenth column declared here.
            migrationBuilder.CreateTable(
                "_ParameterBasic",
                table => new
                {
                    IdParameter = table.Column<int>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PlatformId = table.Column<int>(nullable: false),
                    Text = table.Column<string>(nullable: true),
                    Name = table.Column<string>(nullable: true),
                    IsDataRequired = table.Column<bool>(nullable: true),
                    ColumnLength = table.Column<int>(nullable: true),
                    IsCompressed = table.Column<bool>(nullable: false),
                    Comment = table.Column<string>(nullable: true),
                    IsCreatedAutomatic = table.Column<bool>(nullable: false),
                    Value = table.Column<object>(nullable: false),
                    ParameterTypeName = table.Column<string>(nullable: true),
                    SystemtypeName = table.Column<string>(nullable: true),
                    RoundingDigits = table.Column<bool>(nullable: true),
                    Unit = table.Column<string>(nullable: true),
                    ListValues = table.Column<string>(nullable: true),
                    ConnectorId = table.Column<int>(nullable: false),
                    FactorValue = table.Column<int>(nullable: true),
                    ShowInitialised = table.Column<bool?>(nullable: true)
                },
                constraints: table =>
                {
                    // The key constraint takes the final table name, while the table itself keeps
                    // its temporary name until the rename below.
                    table.PrimaryKey("ParameterBasic", x => x.IdParameter);
                });

            //Move the data
            migrationBuilder.Sql(
                "insert into _ParameterBasic select IdParameter, PlatformId, Text, Name, IsDataRequired, ColumnLength, IsCompressed, Comment, IsCreatedAutomatic, Value, ParameterTypeName, SystemtypeName, RoundingDigits, Unit, ListValues, ConnectorId, FactorValue, ShowInitialised from ParameterBasic");

            // The old table has to go before the rename, since SQLite will not rename onto a name
            // that is still in use. By this point every row already sits in _ParameterBasic.
            migrationBuilder.DropTable("ParameterBasic");

            // Afterwards the copied table answers to the original name, so later queries and the
            // index below see it as ParameterBasic.
            migrationBuilder.RenameTable(
                name: "_ParameterBasic",
                newName: "ParameterBasic");

            // The index is built after the rename so it belongs to the final table. An index made
            // on the old table would have been removed by the drop.
            migrationBuilder.CreateIndex(
                name: "IX_ParameterBasic_ConnectorId",
                table: "ParameterBasic",
                column: "ConnectorId");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }

        /// <summary>
        /// This snapshot of the model as it stands after this migration is what the tooling
        /// compares against when it generates the next migration. It is not used when Up runs.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // Records the Entity Framework Core version that produced this snapshot.
            modelBuilder
                .HasAnnotation("ProductVersion", "3.1.3");

            // The entity is named by string, so the snapshot does not depend on the ParameterBasic
            // class as it exists now.
            modelBuilder.Entity("MyEntity.ParameterBasic", b =>
                {
                    // The key is generated by the database on insert, which matches the
                    // autoincrement annotation on the table created in Up.
                    b.Property<int>("IdParameter")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("Comment")
                        .HasColumnType("TEXT");

                    b.Property<int>("ConnectorId")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("FactorValue")
                        .HasColumnType("INTEGER");

                    // SQLite has no boolean type, so bool properties are mapped to INTEGER
                    // columns.
                    b.Property<bool>("IsCompressed")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsCreatedAutomatic")
                        .HasColumnType("INTEGER");

                    b.Property<bool?>("IsDataRequired")
                        .HasColumnType("INTEGER");

                    b.Property<string>("ListValues")
                        .HasColumnType("TEXT");

                    b.Property<string>("Name")
                        .HasColumnType("TEXT");

                    b.Property<string>("ParameterTypeName")
                        .HasColumnType("TEXT");

                    b.Property<int>("PlatformId")
                        .HasColumnType("INTEGER");

                    b.Property<bool?>("RoundingDigits")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("ShowInitialised")
                        .HasColumnType("INTEGER");

                    b.Property<string>("SystemtypeName")
                        .HasColumnType("TEXT");

                    b.Property<string>("Text")
                        .HasColumnType("TEXT");

                    b.Property<string>("Unit")
                        .HasColumnType("TEXT");

                    // IsRequired matches the non-nullable Value column in Up. Without it the
                    // snapshot would model the column as nullable, and the next migration diff
                    // would try to alter it.
                    b.Property<object>("Value")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("IdParameter");

                    // Mirrors the IX_ParameterBasic_ConnectorId index that Up creates after the
                    // rename.
                    b.HasIndex("ConnectorId");

                    b.ToTable("ParameterBasic");
                });

            // PersistedData is only touched by the data update in Up; its schema is listed here so
            // the snapshot describes the whole model.
            modelBuilder.Entity("MyEntity.PersistedData", b =>
                {
                    b.Property<int>("IdPersistedData")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("CalculationMethodId")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("CreatedId")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsColumnSaved")
                        .HasColumnType("INTEGER");

                    b.Property<bool?>("IsOverridden")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime?>("LastModifiedTime")
                        .HasColumnType("timestamp with time zone");

                    b.Property<object>("OriginalValue")
                        .HasColumnType("TEXT");

                    b.Property<int?>("OwnerId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Param1")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Param10")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Param11")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Param12")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Param13")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Param14")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Param15")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Param16")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Param17")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Param18")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Param19")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Param2")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Param20")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Param21")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Param22")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Param23")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Param24")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Param25")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Param26")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Param27")
                        .HasColumnType("INTEGER");

                    // This is the column that Up resets to 0 in every row.
                    b.Property<int>("Param28")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Param3")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Param4")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Param5")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Param6")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Param7")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Param8")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Param9")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("UserChangedId")
                        .HasColumnType("INTEGER");

                    b.Property<bool?>("Visible")
                        .HasColumnType("INTEGER");

                    // IdPersistedData is the primary key and, as with ParameterBasic, its value is
                    // generated on add.
                    b.HasKey("IdPersistedData");

                    b.ToTable("PersistedData");
                });
        }
    }
}
