/*
 * Adds a required text column Creator to the Distribution table and gives the model snapshot that
 * Entity Framework Core compares against for the next migration. Up runs the schema change, while
 * BuildTargetModel rebuilds the entity model by calling named configuration steps in a fixed
 * sequence.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace MyKernel.Server.PersistanceCenter.Migrations
{
    [DbContext(typeof(PersistanceContext))]
    [Migration("20220419135847_AddDistributionCreator")]
    public partial class AddDistributionCreator : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Because the column is not nullable, rows already in the table are filled with the
            // empty string as their default, so the non-null rule holds for old data too.
            migrationBuilder.AddColumn<string>(name: "Creator", table: "Distribution", type: "TEXT", nullable: false, defaultValue: string.Empty);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }

        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            modelBuilder
                .HasAnnotation("ProductVersion", "6.0.3");

            // Each Entity call with an entity name configures that same entity type through the
            // given step, so the calls below add to what the earlier ones set up.
            modelBuilder.Entity("Mynetcenter.Entity.DistributionEF", ConfigureStep01);

            modelBuilder.Entity("Mynetcenter.Entity.ExecutionEF", ConfigureStep02);

            modelBuilder.Entity("Mynetcenter.Entity.FileEF", ConfigureStep03);

            modelBuilder.Entity("Mynetcenter.Entity.LanguageEF", ConfigureStep04);

            modelBuilder.Entity("Mynetcenter.Entity.MyKeyValueEF", ConfigureStep05);

            // The second round over these entities runs only after all five have been registered
            // by the first round.
            modelBuilder.Entity("Mynetcenter.Entity.ExecutionEF", ConfigureStep06);

            modelBuilder.Entity("Mynetcenter.Entity.FileEF", ConfigureStep07);

            modelBuilder.Entity("Mynetcenter.Entity.LanguageEF", ConfigureStep08);

            modelBuilder.Entity("Mynetcenter.Entity.MyKeyValueEF", ConfigureStep09);

            modelBuilder.Entity("Mynetcenter.Entity.DistributionEF", ConfigureStep10);

            modelBuilder.Entity("Mynetcenter.Entity.FileEF", ConfigureStep11);

            modelBuilder.Entity("Mynetcenter.Entity.LanguageEF", ConfigureStep12);

            modelBuilder.Entity("Mynetcenter.Entity.MyKeyValueEF", ConfigureStep13);
        }
    }
}
