/*
 * Adds the ChemDest text column to the LanguageOpen table and describes the schema EF Core expects
 * once that change is in place. EF Core's migrator finds the class through its attributes, runs Up
 * against the database behind SerialContext, and records the migration id in its history table so
 * the step is applied only once. BuildTargetModel is never run as SQL; tooling reads it as the
 * model state after this step. That model holds five entities: four link tables, each keyed on a
 * machine id paired with another id, and LanguageOpen, keyed on Id_X.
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
    /// The DbContext attribute means only migrations for SerialContext pick this class up, and the
    /// id in the Migration attribute sets its place in the sequence: migrations apply in id order,
    /// so it runs after ConnectorRent, whose id sorts earlier.
    /// </summary>
    [DbContext(typeof(SerialContext))]
[Migration("20220411222434_CheminUNC")]
    public class CheminUNC : Migration
    {
        /// <summary>
        /// Up is the only step that changes the database in this migration, and it makes a single
        /// change, to LanguageOpen.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The new column is NOT NULL, so rows already in LanguageOpen need a value at the
            // moment it is added. defaultValue gives each of them an empty string; without a
            // default, adding a non-null column to a table that already has rows would fail.
            migrationBuilder.AddColumn<string>(
                name: "ChemDest",
                table: "LanguageOpen",
                type: "TEXT",
                nullable: false,
                defaultValue: "");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {

        }

        /// <summary>
        /// Builds the full model as it stands after this migration, for tooling to compare against.
        /// Entities and properties are named by strings rather than by CLR types, so this
        /// description keeps working even if the entity classes are later renamed or removed.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // Stamps the model with the EF Core version that produced it.
            modelBuilder
                .HasAnnotation("ProductVersion", "6.0.3");
            
            // MachineArticleLink joins an article id to a machine id. Id_X, the account ids, the
            // three dtTime values and isDeleted are ordinary columns that sit outside the key.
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

                    // The primary key is the pair (IdArticle, MachineId), so one article can
                    // appear once per machine, and the same pair cannot be stored twice.
                    b.HasKey("IdArticle", "MachineId");

                    // The key's own index leads with IdArticle, so it cannot serve lookups by
                    // machine alone; this separate index on MachineId covers those.
                    b.HasIndex("MachineId");

                    b.ToTable("MachineArticleLink");
                });

            // MachineCenterLink has the same layout, with an integer CenterId in place of the
            // article id.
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

                    // The key leads with CenterId, so MachineId gets its own index, for the same
                    // reason as in MachineArticleLink.
                    b.HasIndex("MachineId");

                    b.ToTable("MachineCenterLink");
                });

            // MachineConnector reverses the key order and puts MachineId first.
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

                    b.HasKey("MachineId", "ConnectorId");

                    // Because MachineId already leads the key, the extra index goes on ConnectorId
                    // instead.
                    b.HasIndex("ConnectorId");

                    b.ToTable("MachineConnector");
                });

            // MachineLanguageLink follows the MachineConnector pattern: the key is (MachineId,
            // IdLanguage) and the extra index is on IdLanguage.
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
            
            // LanguageOpen is the table that Up alters. ChemDest, two entries below, is the column
            // that Up adds.
            modelBuilder.Entity("MyIdentity.ServicePersistanceLicence.LanguageOpen", b =>
                {
                    // Here Id_X is the only key column and the database generates its value on
                    // insert. In the link tables, Id_X is a plain integer that is not generated.
                    b.Property<int>("Id_X")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int?>("Category")
                        .HasColumnType("int");

                    // ChemDest is described with no required flag, while Up creates it NOT NULL
                    // with an empty-string default.
                    b.Property<string>("ChemDest")
                        .HasColumnType("TEXT");

                    b.Property<string>("ChemImg")
                        .HasColumnType("TEXT");

                    b.Property<string>("DescriptionArabe")
                        .HasColumnType("TEXT");

                    b.Property<string>("DescriptionEng")
                        .HasColumnType("TEXT");

                    b.Property<string>("DescriptionFr")
                        .HasColumnType("TEXT");

                    b.Property<string>("DescriptionTurc")
                        .HasColumnType("TEXT");

                    b.Property<bool>("Enable")
                        .HasColumnType("INTEGER");

                    b.Property<string>("EncodeRegister")
                        .HasColumnType("TEXT");

                    b.Property<string>("FileImg")
                        .HasColumnType("TEXT");

                    b.Property<bool>("IsAllMachine")
                        .HasColumnType("INTEGER");

                    b.Property<bool?>("IsAssembly")
                        .HasColumnType("bit");

                    b.Property<bool>("IsHaveCenter")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsImageArticle")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsImageCategorie")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsImageLocation")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsImageRayon")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsImageSoustype")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsImageTypeArticle")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsImageUnity")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsSpareArticle")
                        .HasColumnType("INTEGER");

                    b.Property<string>("IsVariable")
                        .HasColumnType("TEXT");

                    b.Property<string>("IsVariableArticle")
                        .HasColumnType("TEXT");

                    b.Property<string>("IsVariableFamilyArticle")
                        .HasColumnType("TEXT");

                    b.Property<string>("IsVariable_Test")
                        .HasColumnType("TEXT");

                    b.Property<string>("LanguageCode")
                        .HasColumnType("TEXT");

                    b.Property<string>("TitleArabe")
                        .HasColumnType("TEXT");

                    b.Property<string>("TitleEng")
                        .HasColumnType("TEXT");

                    b.Property<string>("TitleFr")
                        .HasColumnType("TEXT");

                    b.Property<string>("TitleTurc")
                        .HasColumnType("TEXT");

                    b.Property<string>("VariableMachine")
                        .HasColumnType("TEXT");

                    b.Property<string>("VariableMachineFamilygr")
                        .HasColumnType("TEXT");

                    b.Property<double>("_2dDesignDistance")
                        .HasColumnType("float");

                    b.Property<double>("dWeight")
                        .HasColumnType("float");

                    // A single-column key on Id_X, so no second index is declared for this entity.
                    b.HasKey("Id_X");

                    b.ToTable("LanguageOpen");
                });
            
#pragma warning restore 612, 618
        }
    }
}
