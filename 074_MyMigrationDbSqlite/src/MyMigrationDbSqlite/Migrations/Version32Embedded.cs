/*
 * Defines an Entity Framework Core migration whose Up step reshapes a SQLite schema and whose
 * BuildTargetModel records the model that results. Every table name, column name, index name and
 * SQL text is fetched at run time through ResourceStrings.GetString with a numeric key, so the
 * same key names the same object wherever it recurs. Several tables are rebuilt in the same
 * sequence: create a replacement, run raw SQL, drop the original, rename the replacement into its
 * place, then add indexes again. Two of these replacements are created early but renamed only near
 * the end. Down is empty, so rolling back this migration issues no schema operations.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;
using System;

namespace MyMigrationDbSqlite.Migrations
{
    [Migration("20200603123508_Version32Embedded")]
    public partial class Version32Embedded : Migration
    {
        public Version32Embedded()
            : base()
        {
        }
        /// <summary>
        /// Operations are recorded in call order and run in that order, so each step may rely on
        /// the names created, dropped or renamed by the steps above it.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Replacement table under key 1156357516 is built now, but it does not take the name
            // 1156378168 until near the end of Up, after every other rebuild has run.
            migrationBuilder.CreateTable(
                name: ResourceStrings.GetString(1156357516),
                columns: FrColumnsFactory,
                constraints: FrTableBuilder);
            // Runs while both the replacement and the table it will replace still exist, so any
            // statement here that reads the original table must stay before the DropTable that
            // removes it.
            migrationBuilder.Sql(ResourceStrings.GetString(1156357481));
            // Temporary key 1156357160 is the same key later passed to RenameTable, so this table
            // takes the name 1156377213 once the original is dropped.
            migrationBuilder.CreateTable(
                name: ResourceStrings.GetString(1156357160),
                columns: FuColumnsFactory,
                constraints: FuTableBuilder);
            migrationBuilder.Sql(ResourceStrings.GetString(1156357151));
            // The drop must come before the rename because the target name has to be free, and in
            // SQLite dropping a table also drops its indexes, which is why an index is created
            // again right after the rename.
            migrationBuilder.DropTable(
                name: ResourceStrings.GetString(1156377213));
            migrationBuilder.RenameTable(
                name: ResourceStrings.GetString(1156357160),
                newName: ResourceStrings.GetString(1156377213));
            // Targets the final name 1156377213 rather than the temporary one, which no longer
            // exists after the rename.
            migrationBuilder.CreateIndex(
                name: ResourceStrings.GetString(1156376573),
                table: ResourceStrings.GetString(1156377213),
                column: ResourceStrings.GetString(1156377251));
            // Same create, SQL, drop, rename and index sequence as above, here replacing
            // 1156377332 through temporary key 1156358030.
            migrationBuilder.CreateTable(
                name: ResourceStrings.GetString(1156358030),
                columns: BcColumnsFactory,
                constraints: BcTableBuilder);
            migrationBuilder.Sql(ResourceStrings.GetString(1156358141));
            migrationBuilder.DropTable(
                name: ResourceStrings.GetString(1156377332));
            migrationBuilder.RenameTable(
                name: ResourceStrings.GetString(1156358030),
                newName: ResourceStrings.GetString(1156377332));
            migrationBuilder.CreateIndex(
                name: ResourceStrings.GetString(1156376494),
                table: ResourceStrings.GetString(1156377332),
                column: ResourceStrings.GetString(1156377251));
            // Replacement for 1156377126 is created here, but its drop and rename wait until near
            // the end of Up, so the original 1156377126 keeps its old form while the rebuilds in
            // between run.
            migrationBuilder.CreateTable(
                name: ResourceStrings.GetString(1156357628),
                columns: CgColumnsFactory,
                constraints: CgTableBuilder);
            migrationBuilder.Sql(ResourceStrings.GetString(1156357814));
            // Rebuild of 1156376591, which is then indexed on column 1156374778.
            migrationBuilder.CreateTable(
                name: ResourceStrings.GetString(1156357855),
                columns: DhColumnsFactory,
                constraints: DhTableBuilder);
            migrationBuilder.Sql(ResourceStrings.GetString(1156357680));
            migrationBuilder.DropTable(
                name: ResourceStrings.GetString(1156376591));
            migrationBuilder.RenameTable(
                name: ResourceStrings.GetString(1156357855),
                newName: ResourceStrings.GetString(1156376591));
            migrationBuilder.CreateIndex(
                name: ResourceStrings.GetString(1156357523),
                table: ResourceStrings.GetString(1156376591),
                column: ResourceStrings.GetString(1156374778));
            // Rebuild of 1156377304, whose index on column 1156377318 is created only near the end
            // of Up rather than right after the rename.
            migrationBuilder.CreateTable(
                name: ResourceStrings.GetString(1156356520),
                columns: CdColumnsFactory,
                constraints: CdTableBuilder);
            migrationBuilder.Sql(ResourceStrings.GetString(1156356509));
            migrationBuilder.DropTable(
                name: ResourceStrings.GetString(1156377304));
            migrationBuilder.RenameTable(
                name: ResourceStrings.GetString(1156356520),
                newName: ResourceStrings.GetString(1156377304));
            // New table under key 1156374587 that is never renamed, and two SQL statements run
            // before its index is added.
            migrationBuilder.CreateTable(
                name: ResourceStrings.GetString(1156374587),
                columns: DeColumnsFactory,
                constraints: DeTableBuilder);
            migrationBuilder.Sql(ResourceStrings.GetString(1156356404));
            migrationBuilder.Sql(ResourceStrings.GetString(1156356382));
            migrationBuilder.CreateIndex(
                name: ResourceStrings.GetString(1156356267),
                table: ResourceStrings.GetString(1156374587),
                column: ResourceStrings.GetString(1156377503));
            // Rebuild of 1156375923, which then gets two indexes, on columns 1156376703 and
            // 1156377251.
            migrationBuilder.CreateTable(
                name: ResourceStrings.GetString(1156356226),
                columns: BfColumnsFactory,
                constraints: BfTableBuilder);
            migrationBuilder.Sql(ResourceStrings.GetString(1156356343));
            migrationBuilder.DropTable(
                name: ResourceStrings.GetString(1156375923));
            migrationBuilder.RenameTable(
                name: ResourceStrings.GetString(1156356226),
                newName: ResourceStrings.GetString(1156375923));
            migrationBuilder.CreateIndex(
                name: ResourceStrings.GetString(1156376525),
                table: ResourceStrings.GetString(1156375923),
                column: ResourceStrings.GetString(1156376703));
            migrationBuilder.CreateIndex(
                name: ResourceStrings.GetString(1156376360),
                table: ResourceStrings.GetString(1156375923),
                column: ResourceStrings.GetString(1156377251));
            // Rebuild of 1156377527, indexed on the same column key 1156376703 as 1156375923.
            migrationBuilder.CreateTable(
                name: ResourceStrings.GetString(1156356116),
                columns: AgColumnsFactory,
                constraints: AgTableBuilder);
            migrationBuilder.Sql(ResourceStrings.GetString(1156356109));
            migrationBuilder.DropTable(
                name: ResourceStrings.GetString(1156377527));
            migrationBuilder.RenameTable(
                name: ResourceStrings.GetString(1156356116),
                newName: ResourceStrings.GetString(1156377527));
            migrationBuilder.CreateIndex(
                name: ResourceStrings.GetString(1156375631),
                table: ResourceStrings.GetString(1156377527),
                column: ResourceStrings.GetString(1156376703));
            // Runs while the original 1156378168 and its replacement under 1156357516 both still
            // exist, before the delayed drop and rename.
            migrationBuilder.Sql(ResourceStrings.GetString(1156356998));
            migrationBuilder.DropTable(
                name: ResourceStrings.GetString(1156378168));
            // Completes the rebuild begun at the top of Up, giving the replacement built under key
            // 1156357516 the name 1156378168.
            migrationBuilder.RenameTable(
                name: ResourceStrings.GetString(1156357516),
                newName: ResourceStrings.GetString(1156378168));
            migrationBuilder.DropTable(
                name: ResourceStrings.GetString(1156377126));
            // Completes the second delayed rebuild, and any later operation on 1156377126 now
            // reaches the replacement table.
            migrationBuilder.RenameTable(
                name: ResourceStrings.GetString(1156357628),
                newName: ResourceStrings.GetString(1156377126));
            // Adds a nullable DateTime column to 1156368920, a table not rebuilt here, so existing
            // rows hold null in it.
            migrationBuilder.AddColumn<DateTime>(
                name: ResourceStrings.GetString(1156374880),
                table: ResourceStrings.GetString(1156368920),
                nullable: true);
            // These two nullable string columns are added only after the rename, so they go onto
            // the rebuilt 1156377126.
            migrationBuilder.AddColumn<string>(
                name: ResourceStrings.GetString(1156374564),
                table: ResourceStrings.GetString(1156377126),
                nullable: true);
            migrationBuilder.AddColumn<string>(
                name: ResourceStrings.GetString(1156374559),
                table: ResourceStrings.GetString(1156377126),
                nullable: true);
            // New table 1156374762, indexed on three columns by the calls that follow.
            migrationBuilder.CreateTable(
                name: ResourceStrings.GetString(1156374762),
                columns: BColumnsFactory,
                constraints: BTableBuilder);
            migrationBuilder.CreateIndex(
                name: ResourceStrings.GetString(1156357119),
                table: ResourceStrings.GetString(1156374762),
                column: ResourceStrings.GetString(1156377503));
            migrationBuilder.CreateIndex(
                name: ResourceStrings.GetString(1156357083),
                table: ResourceStrings.GetString(1156374762),
                column: ResourceStrings.GetString(1156376703));
            migrationBuilder.CreateIndex(
                name: ResourceStrings.GetString(1156356913),
                table: ResourceStrings.GetString(1156374762),
                column: ResourceStrings.GetString(1156376734));
            migrationBuilder.Sql(ResourceStrings.GetString(1156356909));
            // firstSql is fetched here but executed only after the next Sql call, so the run order
            // is 1156355272, then firstSql, then 1156355946, then secondSql.
            string firstSql = ResourceStrings.GetString(1156355347);
            migrationBuilder.Sql(ResourceStrings.GetString(1156355272));
            migrationBuilder.Sql(firstSql);
            string secondSql = ResourceStrings.GetString(1156355144);
            migrationBuilder.Sql(ResourceStrings.GetString(1156355946));
            migrationBuilder.Sql(secondSql);
            // Further indexes on 1156377213, added after all rebuilds and SQL statements have run.
            migrationBuilder.CreateIndex(
                name: ResourceStrings.GetString(1156355823),
                table: ResourceStrings.GetString(1156377213),
                column: ResourceStrings.GetString(1156377104));
            migrationBuilder.CreateIndex(
                name: ResourceStrings.GetString(1156355782),
                table: ResourceStrings.GetString(1156377213),
                column: ResourceStrings.GetString(1156377102));
            migrationBuilder.CreateIndex(
                name: ResourceStrings.GetString(1156355616),
                table: ResourceStrings.GetString(1156377213),
                column: ResourceStrings.GetString(1156377199));
            migrationBuilder.CreateIndex(
                name: ResourceStrings.GetString(1156355613),
                table: ResourceStrings.GetString(1156377304),
                column: ResourceStrings.GetString(1156377318));
            // Unique index on column 1156376837 of 1156368920, so creating it fails if existing
            // rows already share a value in that column.
            migrationBuilder.CreateIndex(
                name: ResourceStrings.GetString(1156355700),
                table: ResourceStrings.GetString(1156368920),
                column: ResourceStrings.GetString(1156376837),
                unique: true);
            // Indexes on the two tables renamed late come last, since their final names exist only
            // after those renames.
            migrationBuilder.CreateIndex(
                name: ResourceStrings.GetString(1156376533),
                table: ResourceStrings.GetString(1156378168),
                column: ResourceStrings.GetString(1156377503));
            migrationBuilder.CreateIndex(
                name: ResourceStrings.GetString(1156376454),
                table: ResourceStrings.GetString(1156377126),
                column: ResourceStrings.GetString(1156377503));
        }
        /// <summary>
        /// With no operations here, reverting this migration through EF Core leaves the schema as
        /// Up made it.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
        /// <summary>
        /// Describes the model as it stands once Up has run, naming entities by string rather than
        /// by CLR type.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // Model-wide annotation whose name and value both come from resource keys.
            modelBuilder
                .HasAnnotation(ResourceStrings.GetString(1156376326), ResourceStrings.GetString(1156376443));
            // Most entity names here are configured twice, once in this first run of calls and
            // again from ConfigureEntity12 onward. Entity with a name already used returns the
            // same entity type, so both actions apply to it. Keys 1156375723 and 1156376118 appear
            // only once.
            modelBuilder.Entity(ResourceStrings.GetString(1156375723), ConfigureEntity1);
            modelBuilder.Entity(ResourceStrings.GetString(1156376404), ConfigureEntity2);
            modelBuilder.Entity(ResourceStrings.GetString(1156375542), ConfigureEntity3);
            modelBuilder.Entity(ResourceStrings.GetString(1156376232), ConfigureEntity4);
            modelBuilder.Entity(ResourceStrings.GetString(1156375907), ConfigureEntity5);
            modelBuilder.Entity(ResourceStrings.GetString(1156376288), ConfigureEntity6);
            modelBuilder.Entity(ResourceStrings.GetString(1156376118), ConfigureEntity7);
            modelBuilder.Entity(ResourceStrings.GetString(1156376177), ConfigureEntity8);
            modelBuilder.Entity(ResourceStrings.GetString(1156376135), ConfigureEntity9);
            modelBuilder.Entity(ResourceStrings.GetString(1156375765), ConfigureEntity10);
            modelBuilder.Entity(ResourceStrings.GetString(1156374933), ConfigureEntity11);
            // Second pass begins here, and each call reopens an entity already declared in the
            // first pass.
            modelBuilder.Entity(ResourceStrings.GetString(1156376404), ConfigureEntity12);
            modelBuilder.Entity(ResourceStrings.GetString(1156375542), ConfigureEntity13);
            modelBuilder.Entity(ResourceStrings.GetString(1156376232), ConfigureEntity14);
            modelBuilder.Entity(ResourceStrings.GetString(1156375907), ConfigureEntity15);
            modelBuilder.Entity(ResourceStrings.GetString(1156376288), ConfigureEntity16);
            modelBuilder.Entity(ResourceStrings.GetString(1156376177), ConfigureEntity17);
            modelBuilder.Entity(ResourceStrings.GetString(1156376135), ConfigureEntity18);
            modelBuilder.Entity(ResourceStrings.GetString(1156375765), ConfigureEntity19);
            modelBuilder.Entity(ResourceStrings.GetString(1156374933), ConfigureEntity20);
        }
    }
}
