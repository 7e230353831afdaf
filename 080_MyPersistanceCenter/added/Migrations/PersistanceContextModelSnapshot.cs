using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;

#nullable disable

namespace MyKernel.Server.PersistanceCenter.Migrations
{
    /// <summary>
    /// The model of the Center store as its migrations leave it, for the pending-change check.
    /// </summary>
    [DbContext(typeof(PersistanceContext))]
    internal partial class PersistanceContextModelSnapshot : ModelSnapshot
    {
        private const string Entity = "MyPersistanceCenter.Server.Entity.";

        protected override void BuildModel(ModelBuilder modelBuilder)
        {
            modelBuilder.HasAnnotation("ProductVersion", "10.0.15");

            modelBuilder.Entity(Entity + "DistributionEF", b =>
            {
                Key(b, "Id");
                Text(b, "DistributionId", true);
                Text(b, "Name", true);
                Text(b, "Description", false);
                b.ToTable("Distribution");
            });

            modelBuilder.Entity(Entity + "ExecutionEF", b =>
            {
                Key(b, "Id");
                b.Property<int>("DistributionId").HasColumnType("INTEGER").HasColumnName("DistributionId");
                b.Property<DateTime>("DateExecution").HasColumnType("TEXT").HasColumnName("DateExecution");
                b.Property<Guid>("ExecutionGuid").HasColumnType("TEXT").HasColumnName("ExecutionGuid");
                b.Property<bool>("IsPublic").HasColumnType("INTEGER").HasColumnName("IsPublic");
                b.Property<string>("CreateurId").IsRequired().HasColumnType("TEXT").HasColumnName("Owner");
                b.HasIndex("DistributionId");
                b.ToTable("Execution");
            });

            modelBuilder.Entity(Entity + "FileEF", b =>
            {
                Key(b, "Id");
                b.Property<int>("ExecutionId").HasColumnType("INTEGER").HasColumnName("ExecutionId");
                Text(b, "FileGuid", true);
                Text(b, "FileName", true);
                Text(b, "PathCenter", true);
                Text(b, "Version", false);
                Text(b, "Description", false);
                b.HasIndex("ExecutionId");
                b.ToTable("File");
            });

            modelBuilder.Entity(Entity + "RecipientFileEF", b =>
            {
                Key(b, "Id");
                b.Property<int>("FileId").HasColumnType("INTEGER").HasColumnName("FileId");
                Text(b, "UserId", true);
                Text(b, "Login", true);
                b.Property<bool>("IsNew").HasColumnType("INTEGER").HasColumnName("IsNew");
                b.HasIndex("FileId");
                b.ToTable("RecipientFile");
            });

            modelBuilder.Entity(Entity + "DownloadEF", b =>
            {
                Key(b, "Id");
                b.Property<int>("RecipientFileId").HasColumnType("INTEGER").HasColumnName("RecipientFileId");
                b.Property<DateTime>("DateDownload").HasColumnType("TEXT").HasColumnName("DateDownload");
                b.HasIndex("RecipientFileId");
                b.ToTable("Download");
            });

            modelBuilder.Entity(Entity + "UserCenterEF", b =>
            {
                b.Property<int>("UserId").ValueGeneratedOnAdd().HasColumnType("INTEGER");
                b.Property<string>("Login").IsRequired().HasColumnType("TEXT");
                b.Property<string>("LicenceId").IsRequired().HasColumnType("TEXT");
                b.Property<DateTime>("CreateDate").HasColumnType("TEXT").HasColumnName("CreateDate");
                b.Property<DateTime>("AccessDate").HasColumnType("TEXT").HasColumnName("AccessDate");
                b.HasKey("UserId");
                b.ToTable("UserCenter");
            });

            modelBuilder.Entity(Entity + "FavorisCenterEF", b =>
            {
                Key(b, "Id");
                b.Property<int?>("UserId").HasColumnType("INTEGER");
                Text(b, "ElementId", true);
                b.Property<DateTime>("CreateDate").HasColumnType("TEXT").HasColumnName("CreateDate");
                b.HasIndex("UserId");
                b.ToTable("FavorisCenter");
            });

            modelBuilder.Entity(Entity + "ExecutionEF", b =>
                b.HasOne(Entity + "DistributionEF", "Distribution").WithMany("Executions").HasForeignKey("DistributionId").OnDelete(DeleteBehavior.Cascade).IsRequired());
            modelBuilder.Entity(Entity + "FileEF", b =>
                b.HasOne(Entity + "ExecutionEF", "Execution").WithMany("Files").HasForeignKey("ExecutionId").OnDelete(DeleteBehavior.Cascade).IsRequired());
            modelBuilder.Entity(Entity + "RecipientFileEF", b =>
                b.HasOne(Entity + "FileEF", "File").WithMany("RecipientFiles").HasForeignKey("FileId").OnDelete(DeleteBehavior.Cascade).IsRequired());
            modelBuilder.Entity(Entity + "DownloadEF", b =>
                b.HasOne(Entity + "RecipientFileEF", "RecipientFile").WithMany("Downloads").HasForeignKey("RecipientFileId").OnDelete(DeleteBehavior.Cascade).IsRequired());
            modelBuilder.Entity(Entity + "FavorisCenterEF", b =>
                b.HasOne(Entity + "UserCenterEF", "User").WithMany("Favoris").HasForeignKey("UserId"));
        }

        private static void Key(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder b, string name)
        {
            b.Property<int>(name).ValueGeneratedOnAdd().HasColumnType("INTEGER");
            b.HasKey(name);
        }

        private static void Text(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder b, string name, bool required)
        {
            b.Property<string>(name).IsRequired(required).HasColumnType("TEXT").HasColumnName(name);
        }
    }
}
