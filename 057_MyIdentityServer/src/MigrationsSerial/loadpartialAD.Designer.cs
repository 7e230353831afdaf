using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using MyIdentity.Server.ServicePersistanceLicence;

#nullable disable

namespace MyIdentity.Server.MigrationsSerial
{
    [DbContext(typeof(SerialContext))]
    [Migration("20240328094600_load_partial_AD")]
    public class loadpartialAD : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<bool>(
                name: "AuthentificationAutoWindows",
                table: "Preference",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "AuthentificationAutoWindows",
                table: "Preference");
        }

        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            modelBuilder
                .HasAnnotation("ProductVersion", "8.0.3");

            modelBuilder.Entity("MyIdentity.Server.ServicePersistanceLicence.ConnectionAudit", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<DateTime>("DateCreation")
                    .HasColumnType("TEXT");

                b.Property<DateTime>("DateModification")
                    .HasColumnType("TEXT");

                b.Property<bool>("Deleted")
                    .HasColumnType("INTEGER");

                b.Property<int>("ResultatCode")
                    .HasColumnType("INTEGER");

                b.Property<string>("SecurityCode")
                    .HasColumnType("TEXT");

                b.Property<string>("SecurityIdentityVersion")
                    .HasColumnType("TEXT");

                b.HasKey("Id");

                b.ToTable("Audit");
            });

            modelBuilder.Entity("MyIdentity.Server.ServicePersistanceLicence.ConnectionLogEntity", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<DateTime>("DateCreation")
                    .HasColumnType("TEXT");

                b.Property<DateTime>("DateModification")
                    .HasColumnType("TEXT");

                b.Property<bool>("Deleted")
                    .HasColumnType("INTEGER");

                b.HasKey("Id");

                b.ToTable("ConnectionLog");
            });

            modelBuilder.Entity("MyIdentity.Server.ServicePersistanceLicence.LoginEntity", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<DateTime>("DateCreation")
                    .HasColumnType("TEXT");

                b.Property<DateTime>("DateModification")
                    .HasColumnType("TEXT");

                b.Property<bool>("Deleted")
                    .HasColumnType("INTEGER");

                b.HasKey("Id");

                b.ToTable("Login");
            });

            modelBuilder.Entity("MyIdentity.Server.ServicePersistanceLicence.ActiviteEntity", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<DateTime>("DateCreation")
                    .HasColumnType("TEXT");

                b.Property<DateTime>("DateModification")
                    .HasColumnType("TEXT");

                b.Property<bool>("Deleted")
                    .HasColumnType("INTEGER");

                b.HasKey("Id");

                b.ToTable("Activite");
            });

            modelBuilder.Entity("MyIdentity.Server.ServicePersistanceLicence.DispatchEntity", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<DateTime>("DateCreation")
                    .HasColumnType("TEXT");

                b.Property<DateTime>("DateModification")
                    .HasColumnType("TEXT");

                b.Property<bool>("Deleted")
                    .HasColumnType("INTEGER");

                b.HasKey("Id");

                b.ToTable("Dispatch");
            });

            modelBuilder.Entity("MyIdentity.Server.ServicePersistanceLicence.EnvironnementEntity", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<DateTime>("DateCreation")
                    .HasColumnType("TEXT");

                b.Property<DateTime>("DateModification")
                    .HasColumnType("TEXT");

                b.Property<bool>("Deleted")
                    .HasColumnType("INTEGER");

                b.HasKey("Id");

                b.ToTable("Environnement");
            });

            modelBuilder.Entity("MyIdentity.Server.ServicePersistanceLicence.LicenceEntity", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<DateTime>("DateCreation")
                    .HasColumnType("TEXT");

                b.Property<DateTime>("DateModification")
                    .HasColumnType("TEXT");

                b.Property<bool>("Deleted")
                    .HasColumnType("INTEGER");

                b.HasKey("Id");

                b.ToTable("Licence");
            });

            modelBuilder.Entity("MyIdentity.Server.ServicePersistanceLicence.LicenceUseEntity", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<DateTime>("DateCreation")
                    .HasColumnType("TEXT");

                b.Property<DateTime>("DateModification")
                    .HasColumnType("TEXT");

                b.Property<bool>("Deleted")
                    .HasColumnType("INTEGER");

                b.HasKey("Id");

                b.ToTable("LicenceUse");
            });

            modelBuilder.Entity("MyIdentity.Server.ServicePersistanceLicence.CategoryEntity", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<DateTime>("DateCreation")
                    .HasColumnType("TEXT");

                b.Property<DateTime>("DateModification")
                    .HasColumnType("TEXT");

                b.Property<bool>("Deleted")
                    .HasColumnType("INTEGER");

                b.HasKey("Id");

                b.ToTable("Category");
            });

            modelBuilder.Entity("MyIdentity.Server.ServicePersistanceLicence.LicenceSlotEntity", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<DateTime>("DateCreation")
                    .HasColumnType("TEXT");

                b.Property<DateTime>("DateModification")
                    .HasColumnType("TEXT");

                b.Property<bool>("Deleted")
                    .HasColumnType("INTEGER");

                b.HasKey("Id");

                b.ToTable("LicenceSlot");
            });

            modelBuilder.Entity("MyIdentity.Server.ServicePersistanceLicence.MachineEntity", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<DateTime>("DateCreation")
                    .HasColumnType("TEXT");

                b.Property<DateTime>("DateModification")
                    .HasColumnType("TEXT");

                b.Property<bool>("Deleted")
                    .HasColumnType("INTEGER");

                b.HasKey("Id");

                b.ToTable("Machine");
            });

            modelBuilder.Entity("MyIdentity.Server.ServicePersistanceLicence.PackageEntity", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<DateTime>("DateCreation")
                    .HasColumnType("TEXT");

                b.Property<DateTime>("DateModification")
                    .HasColumnType("TEXT");

                b.Property<bool>("Deleted")
                    .HasColumnType("INTEGER");

                b.HasKey("Id");

                b.ToTable("Package");
            });

            modelBuilder.Entity("MyIdentity.Server.ServicePersistanceLicence.PartnerEntity", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<DateTime>("DateCreation")
                    .HasColumnType("TEXT");

                b.Property<DateTime>("DateModification")
                    .HasColumnType("TEXT");

                b.Property<bool>("Deleted")
                    .HasColumnType("INTEGER");

                b.HasKey("Id");

                b.ToTable("Partner");
            });

            modelBuilder.Entity("MyIdentity.Server.ServicePersistanceLicence.ConnectionAudit", b =>
            {
                b.OwnsOne("MyIdentity.BI.IdentityToken", "Token", b1 =>
                {
                    b1.Property<int?>("ConnectionAuditId")
                        .HasColumnType("INTEGER");

                    b1.Property<Guid>("AppSessionId")
                        .HasColumnType("TEXT");

                    b1.Property<string>("ConnectionString")
                        .HasColumnType("TEXT");

                    b1.Property<string>("DataSource")
                        .HasColumnType("TEXT");

                    b1.Property<int?>("EnvironnementId")
                        .HasColumnType("INTEGER");

                    b1.Property<string>("IdentityTokenVersion")
                        .HasColumnType("TEXT");

                    b1.Property<int>("LicenceId")
                        .HasColumnType("INTEGER");

                    b1.Property<DateTime>("LogonDate")
                        .HasColumnType("TEXT");

                    b1.Property<string>("ProductId")
                        .HasColumnType("TEXT");

                    b1.Property<int>("Reference")
                        .HasColumnType("INTEGER");

                    b1.Property<string>("SmtpHost")
                        .HasColumnType("TEXT");

                    b1.Property<int?>("SmtpPort")
                        .HasColumnType("INTEGER");

                    b1.Property<int>("Utilisateur")
                        .HasColumnType("INTEGER");

                    b1.Property<string>("Version")
                        .HasColumnType("TEXT");

                    b1.HasIndex("AppSessionId");

                    b1.HasIndex("EnvironnementId");

                    b1.HasIndex("LicenceId");

                    b1.HasIndex("Reference", "AppSessionId");

                    b1.ToTable("Audit");

                    b1.WithOwner()
                        .HasForeignKey("ConnectionAuditId");
                });
            });

            modelBuilder.Entity("MyIdentity.Server.ServicePersistanceLicence.LoginEntity", b =>
            {
                b.OwnsOne("MyIdentity.Server.ServicePersistanceLicence.ConnectionLogLogin", "LoginData", b1 =>
                {
                    b1.Property<int?>("LoginEntityId")
                        .HasColumnType("INTEGER");

                    b1.Property<bool?>("AuthentificationAutoWindows")
                        .HasColumnType("INTEGER");

                    b1.Property<int?>("BilanAgenceId")
                        .HasColumnType("INTEGER");

                    b1.Property<bool?>("EstBlocked")
                        .HasColumnType("INTEGER");

                    b1.Property<int?>("GroupeId")
                        .HasColumnType("INTEGER");

                    b1.Property<bool?>("IsHabillitationConfidentielleRead")
                        .HasColumnType("INTEGER");

                    b1.Property<bool?>("IsHabillitationConfidentielleWrite")
                        .HasColumnType("INTEGER");

                    b1.Property<string>("LoginName")
                        .HasColumnType("TEXT");

                    b1.Property<int?>("RowReference")
                        .HasColumnType("INTEGER");

                    b1.Property<int?>("UtilisateurId")
                        .HasColumnType("INTEGER");

                    b1.Property<int?>("UtilisateurTypeId")
                        .HasColumnType("INTEGER");

                    b1.HasIndex("RowReference");

                    b1.ToTable("Login");

                    b1.WithOwner()
                        .HasForeignKey("LoginEntityId");
                });
            });

            modelBuilder.Entity("MyIdentity.Server.ServicePersistanceLicence.ActiviteEntity", b =>
            {
                b.OwnsOne("MyIdentity.Server.ServicePersistanceLicence.ConnectionLogActivite", "ActiviteData", b1 =>
                {
                    b1.Property<int?>("ActiviteEntityId")
                        .HasColumnType("INTEGER");

                    b1.Property<Guid?>("CodeSession")
                        .HasColumnType("TEXT");

                    b1.Property<string>("DetailActivite")
                        .HasColumnType("TEXT");

                    b1.Property<int?>("LicenceId")
                        .HasColumnType("INTEGER");

                    b1.Property<int?>("LicenceUseId")
                        .HasColumnType("INTEGER");

                    b1.Property<DateTime?>("Moment")
                        .HasColumnType("TEXT");

                    b1.Property<string>("NumeroVersion")
                        .HasColumnType("TEXT");

                    b1.Property<string>("ObjetRef1")
                        .HasColumnType("TEXT");

                    b1.Property<string>("ObjetRef2")
                        .HasColumnType("TEXT");

                    b1.Property<string>("ProduitId")
                        .HasColumnType("TEXT");

                    b1.Property<int?>("Speed")
                        .HasColumnType("INTEGER");

                    b1.Property<int?>("TempsExecution")
                        .HasColumnType("INTEGER");

                    b1.HasIndex("LicenceId");

                    b1.HasIndex("LicenceUseId");

                    b1.HasIndex("Moment");

                    b1.HasIndex("ProduitId");

                    b1.ToTable("Activite");

                    b1.WithOwner()
                        .HasForeignKey("ActiviteEntityId");
                });
            });

            modelBuilder.Entity("MyIdentity.Server.ServicePersistanceLicence.DispatchEntity", b =>
            {
                b.OwnsOne("MyIdentity.Server.ServicePersistanceLicence.ConnectionLogMail", "MailData", b1 =>
                {
                    b1.Property<int?>("DispatchEntityId")
                        .HasColumnType("INTEGER");

                    b1.Property<string>("Dispatch_Object")
                        .HasColumnType("TEXT");

                    b1.Property<bool?>("Dispatch_TextMailBodyAndDossier")
                        .HasColumnType("INTEGER");

                    b1.Property<bool?>("Dispatch_TextMailBodyWhithoutDossier")
                        .HasColumnType("INTEGER");

                    b1.Property<string>("Email_CC")
                        .HasColumnType("TEXT");

                    b1.Property<string>("Email_From")
                        .HasColumnType("TEXT");

                    b1.Property<string>("Email_To")
                        .HasColumnType("TEXT");

                    b1.Property<bool?>("Envoi_DossierAsAttachment")
                        .HasColumnType("INTEGER");

                    b1.Property<bool?>("Envoi_DossierAsZipInBody")
                        .HasColumnType("INTEGER");

                    b1.Property<bool?>("Envoi_DossierInBody")
                        .HasColumnType("INTEGER");

                    b1.Property<bool?>("Envoi_DossierInMLVue")
                        .HasColumnType("INTEGER");

                    b1.Property<bool?>("Envoi_DossierInPushMail")
                        .HasColumnType("INTEGER");

                    b1.Property<bool?>("Envoi_JustUrlInTemplate")
                        .HasColumnType("INTEGER");

                    b1.Property<string>("Envoi_Message")
                        .HasColumnType("TEXT");

                    b1.Property<string>("Envoi_PushModelEnregistrementRef1")
                        .HasColumnType("TEXT");

                    b1.Property<string>("Envoi_PushModelEnregistrementRef2")
                        .HasColumnType("TEXT");

                    b1.Property<string>("Envoi_PushModelRef3")
                        .HasColumnType("TEXT");

                    b1.Property<string>("Envoi_PushModelRef4")
                        .HasColumnType("TEXT");

                    b1.Property<string>("Envoi_PushModelRef5")
                        .HasColumnType("TEXT");

                    b1.Property<string>("Envoi_Url")
                        .HasColumnType("TEXT");

                    b1.HasIndex("Email_To");

                    b1.HasIndex("Envoi_DossierAsAttachment");

                    b1.HasIndex("Envoi_DossierAsZipInBody");

                    b1.HasIndex("Envoi_DossierInBody");

                    b1.HasIndex("Envoi_DossierInMLVue");

                    b1.HasIndex("Envoi_DossierInPushMail");

                    b1.HasIndex("Envoi_PushModelEnregistrementRef1");

                    b1.HasIndex("Envoi_PushModelEnregistrementRef2");

                    b1.HasIndex("Envoi_PushModelRef3");

                    b1.HasIndex("Envoi_PushModelRef4");

                    b1.HasIndex("Envoi_PushModelRef5");

                    b1.HasIndex("Envoi_Url");

                    b1.ToTable("Dispatch");

                    b1.WithOwner()
                        .HasForeignKey("DispatchEntityId");
                });
            });

            modelBuilder.Entity("MyIdentity.Server.ServicePersistanceLicence.EnvironnementEntity", b =>
            {
                b.OwnsOne("MyIdentity.Server.ServicePersistanceLicence.EnvironnementData", "EnvironnementData", b1 =>
                {
                    b1.Property<int?>("EnvironnementEntityId")
                        .HasColumnType("INTEGER");

                    b1.Property<int>("LicenceId")
                        .HasColumnType("INTEGER");

                    b1.Property<string>("EnvironnementLibelle")
                        .HasColumnType("TEXT");

                    b1.Property<int?>("OrigineEnvironnementId")
                        .HasColumnType("INTEGER");

                    b1.HasIndex("LicenceId");

                    b1.ToTable("Environnement");

                    b1.WithOwner()
                        .HasForeignKey("EnvironnementEntityId");
                });
            });

            modelBuilder.Entity("MyIdentity.Server.ServicePersistanceLicence.LicenceEntity", b =>
            {
                b.OwnsOne("MyIdentity.Server.ServicePersistanceLicence.LicenceData", "LicenceData", b1 =>
                {
                    b1.Property<int?>("LicenceEntityId")
                        .HasColumnType("INTEGER");

                    b1.Property<string>("CompanyName")
                        .HasColumnType("TEXT");

                    b1.Property<string>("CompanyNameLicence")
                        .HasColumnType("TEXT");

                    b1.Property<int?>("ConcurrencyMode")
                        .HasColumnType("INTEGER");

                    b1.Property<bool>("ContingentByMachine")
                        .HasMaxLength(200)
                        .HasColumnType("INTEGER");

                    b1.Property<int?>("ContingentByMachinneOk")
                        .HasColumnType("INTEGER");

                    b1.Property<bool>("EnvironnementSeul")
                        .HasMaxLength(200)
                        .HasColumnType("INTEGER");

                    b1.Property<int>("Grace")
                        .HasMaxLength(200)
                        .HasColumnType("INTEGER");

                    b1.Property<int?>("HabilitationConfidentielle")
                        .HasColumnType("INTEGER");

                    b1.Property<bool?>("IsAgent")
                        .HasMaxLength(200)
                        .HasColumnType("INTEGER");

                    b1.Property<bool?>("IsGroupe")
                        .HasMaxLength(200)
                        .HasColumnType("INTEGER");

                    b1.Property<bool>("IsLimited")
                        .HasMaxLength(200)
                        .HasColumnType("INTEGER");

                    b1.Property<int?>("Langue")
                        .HasColumnType("INTEGER");

                    b1.Property<int?>("LicenceStatus")
                        .HasColumnType("INTEGER");

                    b1.Property<int?>("MaxInstance")
                        .HasMaxLength(200)
                        .HasColumnType("INTEGER");

                    b1.Property<string>("Numero")
                        .HasColumnType("TEXT");

                    b1.Property<int?>("SessionTimeOutMinute")
                        .HasColumnType("INTEGER");

                    b1.Property<string>("Terme")
                        .HasMaxLength(200)
                        .HasColumnType("TEXT");

                    b1.HasIndex("Numero")
                        .IsUnique();

                    b1.ToTable("Licence");

                    b1.WithOwner()
                        .HasForeignKey("LicenceEntityId");
                });
            });

            modelBuilder.Entity("MyIdentity.Server.ServicePersistanceLicence.LicenceUseEntity", b =>
            {
                b.OwnsOne("MyIdentity.Server.ServicePersistanceLicence.LicenceUseData", "LicenceUseData", b1 =>
                {
                    b1.Property<int?>("LicenceUseEntityId")
                        .HasColumnType("INTEGER");

                    b1.Property<Guid>("CodeSession")
                        .HasColumnType("TEXT");

                    b1.Property<int?>("Inactivite")
                        .HasColumnType("INTEGER");

                    b1.Property<int>("LicenceId")
                        .HasColumnType("INTEGER");

                    b1.Property<DateTime?>("Moment")
                        .HasColumnType("TEXT");

                    b1.Property<DateTime?>("MomentDeb")
                        .HasColumnType("TEXT");

                    b1.Property<DateTime?>("MomentFin")
                        .HasColumnType("TEXT");

                    b1.Property<int?>("OrigineId")
                        .HasColumnType("INTEGER");

                    b1.Property<int?>("OriginePlageId")
                        .HasColumnType("INTEGER");

                    b1.Property<int?>("ProduitId")
                        .HasColumnType("INTEGER");

                    b1.Property<int?>("RetourOrigineId")
                        .HasColumnType("INTEGER");

                    b1.Property<int?>("UtilisateurId")
                        .HasColumnType("INTEGER");

                    b1.HasIndex("LicenceId");

                    b1.HasIndex("Moment");

                    b1.HasIndex("MomentDeb");

                    b1.HasIndex("MomentFin");

                    b1.HasIndex("ProduitId");

                    b1.ToTable("LicenceUse");

                    b1.WithOwner()
                        .HasForeignKey("LicenceUseEntityId");
                });
            });

            modelBuilder.Entity("MyIdentity.Server.ServicePersistanceLicence.LicenceSlotEntity", b =>
            {
                b.OwnsMany("MyIdentity.Server.ServicePersistanceLicence.LicenceSlot", "_Slots", b1 =>
                {
                    b1.Property<int?>("LicenceSlotEntityId")
                        .HasColumnType("INTEGER");

                    b1.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b1.Property<DateTime>("DateBegin")
                        .HasColumnType("TEXT");

                    b1.Property<DateTime>("DateEnd")
                        .HasColumnType("TEXT");

                    b1.Property<bool>("Deleted")
                        .HasColumnType("INTEGER");

                    b1.Property<string>("EndPoint")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("TEXT");

                    b1.Property<int?>("LicenceDataConcurrencyMode")
                        .HasColumnType("INTEGER");

                    b1.Property<bool>("LicenceDataContingentByMachine")
                        .HasMaxLength(200)
                        .HasColumnType("INTEGER");

                    b1.Property<int?>("LicenceDataContingentByMachinneOk")
                        .HasColumnType("INTEGER");

                    b1.Property<string>("LicenceDataEnvironnementLibelle")
                        .HasColumnType("TEXT");

                    b1.Property<bool>("LicenceDataEnvironnementSeul")
                        .HasMaxLength(200)
                        .HasColumnType("INTEGER");

                    b1.Property<int>("LicenceDataGrace")
                        .HasMaxLength(200)
                        .HasColumnType("INTEGER");

                    b1.Property<int?>("LicenceDataHabilitationConfidentielle")
                        .HasColumnType("INTEGER");

                    b1.Property<int>("LicenceDataId")
                        .HasColumnType("INTEGER");

                    b1.Property<string>("LicenceDataIdentification")
                        .HasMaxLength(200)
                        .HasColumnType("TEXT");

                    b1.Property<bool?>("LicenceDataIsAgent")
                        .HasMaxLength(200)
                        .HasColumnType("INTEGER");

                    b1.Property<bool?>("LicenceDataIsGroupe")
                        .HasMaxLength(200)
                        .HasColumnType("INTEGER");

                    b1.Property<bool>("LicenceDataIsLimited")
                        .HasMaxLength(200)
                        .HasColumnType("INTEGER");

                    b1.Property<int?>("LicenceDataLangue")
                        .HasColumnType("INTEGER");

                    b1.Property<int?>("LicenceDataLicenceStatus")
                        .HasColumnType("INTEGER");

                    b1.Property<int?>("LicenceDataMaxInstance")
                        .HasMaxLength(200)
                        .HasColumnType("INTEGER");

                    b1.Property<int?>("LicenceDataOrigineEnvironnementId")
                        .HasColumnType("INTEGER");

                    b1.Property<int?>("LicenceDataSessionTimeOutMinute")
                        .HasColumnType("INTEGER");

                    b1.Property<string>("LicenceDataTerme")
                        .HasMaxLength(200)
                        .HasColumnType("TEXT");

                    b1.HasKey("LicenceSlotEntityId", "Id");

                    b1.ToTable("LicenceSlot");

                    b1.WithOwner()
                        .HasForeignKey("LicenceSlotEntityId");

                    b1.OwnsMany("MyIdentity.Server.ServicePersistanceLicence.PackageRequette", "PackageList", b2 =>
                        {
                            b2.Property<int>("SlotId")
                                .HasColumnType("INTEGER");

                            b2.Property<int>("Id")
                                .ValueGeneratedOnAdd()
                                .HasColumnType("INTEGER");

                            b2.Property<DateTime?>("Acces")
                                .HasColumnType("TEXT");

                            b2.Property<DateTime>("DateBegin")
                                .HasColumnType("TEXT");

                            b2.Property<DateTime>("DateEnd")
                                .HasColumnType("TEXT");

                            b2.Property<bool>("Deleted")
                                .HasColumnType("INTEGER");

                            b2.Property<int?>("FormatEnum")
                                .HasColumnType("INTEGER");

                            b2.Property<double?>("PackageVersion")
                                .HasColumnType("REAL");

                            b2.Property<int>("Quantity")
                                .HasColumnType("INTEGER");

                            b2.Property<int>("RequestId")
                                .HasColumnType("INTEGER");

                            b2.HasKey("SlotId", "Id");

                            b2.ToTable("PackageRequette");

                            b2.WithOwner()
                                .HasForeignKey("SlotId");
                        });

                    b1.Navigation("PackageList");
                });
            });

            modelBuilder.Entity("MyIdentity.Server.ServicePersistanceLicence.MachineEntity", b =>
            {
                b.OwnsMany("MyIdentity.Server.ServicePersistanceLicence.Machine", "_Machines", b1 =>
                {
                    b1.Property<int?>("MachineEntityId")
                        .HasColumnType("INTEGER");

                    b1.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b1.Property<Guid>("AppSessionId")
                        .HasColumnType("TEXT");

                    b1.Property<string>("ComputerUserName")
                        .IsRequired()
                        .HasMaxLength(150)
                        .HasColumnType("TEXT");

                    b1.Property<string>("DisplayName")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("TEXT");

                    b1.Property<string>("IpAdresse")
                        .HasMaxLength(15)
                        .HasColumnType("TEXT");

                    b1.Property<string>("MachineToken")
                        .HasColumnType("TEXT");

                    b1.HasKey("MachineEntityId", "Id");

                    b1.ToTable("Machine");

                    b1.WithOwner()
                        .HasForeignKey("MachineEntityId");
                });
            });

            modelBuilder.Entity("MyIdentity.Server.ServicePersistanceLicence.PackageEntity", b =>
            {
                b.OwnsOne("MyIdentity.Server.ServicePersistanceLicence.PackageData", "PackageData", b1 =>
                {
                    b1.Property<int?>("PackageEntityId")
                        .HasColumnType("INTEGER");

                    b1.Property<string>("Identification")
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b1.Property<int>("LicenceId")
                        .HasColumnType("INTEGER");

                    b1.Property<double?>("PackageVersion")
                        .HasColumnType("REAL");

                    b1.Property<int>("Skeep")
                        .HasColumnType("INTEGER");

                    b1.Property<int?>("Status")
                        .HasColumnType("INTEGER");

                    b1.HasIndex("LicenceId");

                    b1.ToTable("Package");

                    b1.WithOwner()
                        .HasForeignKey("PackageEntityId");
                });
            });

            modelBuilder.Entity("MyIdentity.Server.ServicePersistanceLicence.PartnerEntity", b =>
            {
                b.OwnsOne("MyIdentity.Server.ServicePersistanceLicence.PartnerData", "PartnerData", b1 =>
                {
                    b1.Property<int?>("PartnerEntityId")
                        .HasColumnType("INTEGER");

                    b1.Property<string>("Alias")
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b1.Property<int?>("GroupId")
                        .HasColumnType("INTEGER");

                    b1.Property<int>("LicenceId")
                        .HasColumnType("INTEGER");

                    b1.Property<int?>("ModeAuthentificationId")
                        .HasColumnType("INTEGER");

                    b1.Property<int?>("Organisme1Id")
                        .HasColumnType("INTEGER");

                    b1.Property<int?>("Organisme2Id")
                        .HasColumnType("INTEGER");

                    b1.Property<int?>("Organisme3Id")
                        .HasColumnType("INTEGER");

                    b1.Property<int?>("PartnerTypeId")
                        .HasColumnType("INTEGER");

                    b1.Property<string>("Password")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("TEXT");

                    b1.Property<string>("Password2")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("TEXT");

                    b1.Property<int?>("RowReference")
                        .HasColumnType("INTEGER");

                    b1.Property<int?>("Setup")
                        .HasColumnType("INTEGER");

                    b1.Property<int?>("Translate")
                        .HasColumnType("INTEGER");

                    b1.Property<string>("Username")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("TEXT");

                    b1.HasIndex("LicenceId");

                    b1.HasIndex("RowReference");

                    b1.ToTable("Partner");

                    b1.WithOwner()
                        .HasForeignKey("PartnerEntityId");
                });
            });

            modelBuilder.Entity("MyIdentity.Server.ServicePersistanceLicence.ConnectionAudit", b =>
            {
                b.Navigation("Token");
            });

            modelBuilder.Entity("MyIdentity.Server.ServicePersistanceLicence.ConnectionLogEntity", b =>
            {
                b.OwnsOne("MyIdentity.Server.ServicePersistanceLicence.ConnectionLogLicence", "LicenceData", b1 =>
                {
                    b1.Property<int?>("ConnectionLogEntityId")
                        .HasColumnType("INTEGER");

                    b1.Property<string>("CompanyName")
                        .HasColumnType("TEXT");

                    b1.Property<int?>("Langue")
                        .HasColumnType("INTEGER");

                    b1.Property<int?>("Org1")
                        .HasColumnType("INTEGER");

                    b1.Property<int?>("Org10")
                        .HasColumnType("INTEGER");

                    b1.Property<int?>("Org2")
                        .HasColumnType("INTEGER");

                    b1.Property<int?>("Org3")
                        .HasColumnType("INTEGER");

                    b1.Property<int?>("Org4")
                        .HasColumnType("INTEGER");

                    b1.Property<int?>("Org5")
                        .HasColumnType("INTEGER");

                    b1.Property<int?>("Org6")
                        .HasColumnType("INTEGER");

                    b1.Property<int?>("Org7")
                        .HasColumnType("INTEGER");

                    b1.Property<int?>("Org8")
                        .HasColumnType("INTEGER");

                    b1.Property<int?>("Org9")
                        .HasColumnType("INTEGER");

                    b1.Property<int>("Reference")
                        .HasColumnType("INTEGER");

                    b1.HasIndex("Reference");

                    b1.ToTable("ConnectionLog");

                    b1.WithOwner()
                        .HasForeignKey("ConnectionLogEntityId");
                });

                b.Navigation("LicenceData");
            });

            modelBuilder.Entity("MyIdentity.Server.ServicePersistanceLicence.ActiviteEntity", b =>
            {
                b.Navigation("ActiviteData")
                    .IsRequired();
            });

            modelBuilder.Entity("MyIdentity.Server.ServicePersistanceLicence.LicenceEntity", b =>
            {
                b.Navigation("LicenceData")
                    .IsRequired();
            });

            modelBuilder.Entity("MyIdentity.Server.ServicePersistanceLicence.PackageEntity", b =>
            {
                b.Navigation("PackageData")
                    .IsRequired();
            });
#pragma warning restore 612, 618
        }
    }
}
