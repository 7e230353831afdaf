using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace MyKernel.Server.PersistanceCenter.Migrations
{
    /// <summary>
    /// The configuration steps of AddDistributionCreator's target model: each entity's key and
    /// table, the distribution's creator, and the links that the entities show (an execution to
    /// its distribution, a file to its execution). The language and key-value entities of that
    /// model show no more than their key and table.
    /// </summary>
    public partial class AddDistributionCreator
    {
        private static void ConfigureStep01(EntityTypeBuilder b)
        {
            b.Property<int>("Id").ValueGeneratedOnAdd().HasColumnType("INTEGER");
            b.Property<string>("Creator").IsRequired().HasColumnType("TEXT");
            b.HasKey("Id");
            b.ToTable("Distribution");
        }

        private static void ConfigureStep02(EntityTypeBuilder b) => ConfigureKeyAndTable(b, "Execution");

        private static void ConfigureStep03(EntityTypeBuilder b) => ConfigureKeyAndTable(b, "File");

        private static void ConfigureStep04(EntityTypeBuilder b) => ConfigureKeyAndTable(b, "Language");

        private static void ConfigureStep05(EntityTypeBuilder b) => ConfigureKeyAndTable(b, "MyKeyValue");

        private static void ConfigureStep06(EntityTypeBuilder b)
        {
            b.Property<int>("DistributionId").HasColumnType("INTEGER");
            b.HasOne("Mynetcenter.Entity.DistributionEF", "Distribution").WithMany("Executions").HasForeignKey("DistributionId");
        }

        private static void ConfigureStep07(EntityTypeBuilder b)
        {
            b.Property<int>("ExecutionId").HasColumnType("INTEGER");
            b.HasOne("Mynetcenter.Entity.ExecutionEF", "Execution").WithMany("Files").HasForeignKey("ExecutionId");
        }

        private static void ConfigureStep08(EntityTypeBuilder b) { }

        private static void ConfigureStep09(EntityTypeBuilder b) { }

        private static void ConfigureStep10(EntityTypeBuilder b) => b.Navigation("Executions");

        private static void ConfigureStep11(EntityTypeBuilder b) => b.Navigation("Execution");

        private static void ConfigureStep12(EntityTypeBuilder b) { }

        private static void ConfigureStep13(EntityTypeBuilder b) { }

        private static void ConfigureKeyAndTable(EntityTypeBuilder b, string table)
        {
            b.Property<int>("Id").ValueGeneratedOnAdd().HasColumnType("INTEGER");
            b.HasKey("Id");
            b.ToTable(table);
        }
    }
}
