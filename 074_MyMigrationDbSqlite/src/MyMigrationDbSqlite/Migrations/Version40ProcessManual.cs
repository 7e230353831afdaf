/*
 * An Entity Framework Core migration that adds two columns to one table, then runs three raw SQL
 * statements, the first of them built around the number 22. BuildTargetModel describes the
 * resulting model snapshot by registering entity types by name with configuration callbacks, and
 * several of those names are registered twice. Operations in Up run in the order they are added to
 * the builder.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using MyTranslation.Translation;

namespace MyMigrationDbSqlite.Migrations
{
    [Migration("20201020144447_Version40ProcessManual")]
    public partial class Version40ProcessManual : Migration
    {
        /// <summary>
        /// Does nothing beyond the base Migration constructor.
        /// </summary>
        public Version40ProcessManual()
        {
        }

        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is non-nullable, so a default of false is supplied to fill the rows that
            // already exist.
            migrationBuilder.AddColumn<bool>(
                name: ResourceStrings.GetString(1156374848),
                table: ResourceStrings.GetString(1156368920),
                nullable: false,
                defaultValue: false);

            // The column is nullable, so existing rows receive NULL and no default is needed. It
            // goes on the same table as the column above.
            migrationBuilder.AddColumn<string>(
                name: ResourceStrings.GetString(1156374717),
                table: ResourceStrings.GetString(1156368920),
                nullable: true);

            // Gives the text "22", which is spliced between two SQL fragments below.
            string process = 22.ToString();
            // Runs after both AddColumn operations, so this statement and the two below can use
            // the new columns.
            migrationBuilder.Sql(ResourceStrings.GetString(1156355665) + process + ResourceStrings.GetString(1156354339));
            // The remaining two statements run after the first one, in this order.
            migrationBuilder.Sql(ResourceStrings.GetString(1156354314));
            migrationBuilder.Sql(ResourceStrings.GetString(1156354237));
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }

        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // Records a model-level annotation on the snapshot.
            modelBuilder
                .HasAnnotation(ResourceStrings.GetString(1156376326), ResourceStrings.GetString(1156376443));

            // Each call names an entity type and passes a callback that configures it.
            modelBuilder.Entity(ResourceStrings.GetString(1156375723), ConfigureEntity01);
            modelBuilder.Entity(ResourceStrings.GetString(1156376404), ConfigureEntity02);
            modelBuilder.Entity(ResourceStrings.GetString(1156375542), ConfigureEntity03);
            modelBuilder.Entity(ResourceStrings.GetString(1156376232), ConfigureEntity04);
            modelBuilder.Entity(ResourceStrings.GetString(1156375907), ConfigureEntity05);
            modelBuilder.Entity(ResourceStrings.GetString(1156376288), ConfigureEntity06);
            modelBuilder.Entity(ResourceStrings.GetString(1156376118), ConfigureEntity07);
            modelBuilder.Entity(ResourceStrings.GetString(1156376177), ConfigureEntity08);
            modelBuilder.Entity(ResourceStrings.GetString(1156376135), ConfigureEntity09);
            modelBuilder.Entity(ResourceStrings.GetString(1156375765), ConfigureEntity10);
            modelBuilder.Entity(ResourceStrings.GetString(1156374933), ConfigureEntity11);

            // Reuses names registered above. Calling Entity with an existing name returns the same
            // entity type, so these callbacks add to its configuration. The first and seventh
            // names are not repeated.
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
