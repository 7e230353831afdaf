/*
 * Creates the whole schema in one EF Core migration and describes the matching model. Up first
 * creates the tables that declare no foreign key, then the tables whose foreign keys point at
 * earlier tables, and only after the last CreateTable adds the secondary and unique indexes. Each
 * table's primary key and foreign keys are declared inside its own CreateTable call, so a
 * referenced table is created earlier in the method. BuildTargetModel configures entity types by
 * name string through ModelBuilder: properties, key, named indexes and table first, then
 * relationships in later Entity calls, most of which reopen an entity already configured. The two
 * methods share no state.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;
using GalroVik.FW.Helper;
using System;

namespace MyMigrationDbSqlite.Migrations
{
    /// <summary>
    /// EF Core writes this id to its migrations history table once Up has run, and on later updates
    /// it skips any migration whose id is already recorded there. Migrations are applied in the
    /// order of their ids compared as strings, so a later migration needs an id that sorts after
    /// this one. Changing this id makes a database that already ran the migration treat it as new,
    /// so Up would be run again and its first CreateTable would meet a table that already exists.
    /// </summary>
    [Migration("20200422150847_Initial")]
    public class Initial : Migration
    {
        /// <summary>
        /// Issues every schema operation of this migration in source order: tables without foreign
        /// keys, then tables with them, then all indexes. No step checks whether its table or index
        /// already exists, so Up expects an empty schema. Nothing here inserts data, so every table
        /// starts empty, and any code that expects lookup rows must add them elsewhere.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Three columns: an int key, an 8-character type string and a required bool. unicode:
            // false asks the provider for a non-Unicode string type where it has one, so the type
            // string is meant for plain single-byte text. The key column carries no identity or
            // default annotation in this call.
            migrationBuilder.CreateTable(
                name: "TBH_ADMINISTRATEUR",
                columns: table => new
                {
                    ADM_AUT_KEY_1 = table.Column<int>(nullable: false),
                    ADM_AUT_TYPE_1 = table.Column<string>(unicode: false, maxLength: 8, nullable: false),
                    ADM_AUT_SOUS_ARB = table.Column<bool>(nullable: false)
                },
                constraints: table =>
                {
                    // The constraint name PK_TBH_AUTORISATION does not follow the table name; a
                    // later migration that drops or renames this key has to refer to it by this
                    // exact name, since the provider stores the constraint under the name given
                    // here.
                    table.PrimaryKey("PK_TBH_AUTORISATION", x => x.ADM_AUT_KEY_1);
                });

            // Same three columns, types and lengths as TBH_ADMINISTRATEUR above, created as a
            // separate table. No constraint links the two, so a key present in one table says
            // nothing about the other, and rows have to be written to each on their own.
            migrationBuilder.CreateTable(
                name: "TBH_AGENTDEMANDE",
                columns: table => new
                {
                    ADM_AUT_KEY_1 = table.Column<int>(nullable: false),
                    ADM_AUT_TYPE_1 = table.Column<string>(unicode: false, maxLength: 8, nullable: false),
                    ADM_AUT_SOUS_ARB = table.Column<bool>(nullable: false)
                },
                constraints: table =>
                {
                    // As with every PrimaryKey call in Up, the key column must be non-null and
                    // unique per row: inserting two rows with ADM_AUT_KEY_1 equal to 5 makes the
                    // second insert fail. Later changes to this key use the name PK_AGENTSDEMANDE.
                    table.PrimaryKey("PK_AGENTSDEMANDE", x => x.ADM_AUT_KEY_1);
                });

            // Code-list table. COD_TABLE and COD_TABLE_KEY are required, while COD_LANCODE,
            // COD_SERVICE and COD_CODIFICATION are unbounded nullable strings. COD_DESACTIVE is a
            // nullable byte, so it holds null or a value from 0 to 255 rather than a true/false
            // flag, and readers have to handle all three kinds of value.
            migrationBuilder.CreateTable(
                name: "TBH_CODE",
                columns: table => new
                {
                    COD_KEY = table.Column<int>(nullable: false),
                    COD_TABLE = table.Column<string>(unicode: false, maxLength: 20, nullable: false),
                    COD_TABLE_KEY = table.Column<int>(nullable: false),
                    COD_NOLIG = table.Column<int>(nullable: false),
                    COD_LANCODE = table.Column<string>(nullable: true),
                    COD_DESIGNATION = table.Column<string>(unicode: false, maxLength: 100, nullable: false),
                    COD_SERVICE = table.Column<string>(nullable: true),
                    COD_CODIFICATION = table.Column<string>(nullable: true),
                    COD_DESACTIVE = table.Column<byte>(nullable: true)
                },
                constraints: table =>
                {
                    // Only COD_KEY is unique; nothing here stops two rows from sharing the same
                    // COD_TABLE and COD_TABLE_KEY pair, and Up adds no index on those columns
                    // later, so lookups by table name go through a scan.
                    table.PrimaryKey("PK_CODE", x => x.COD_KEY);
                });

            // PRM_DERNIERE_MAJ_DATE and PRM_ACCEPT_CG_DATE use the date column type, so on
            // providers that honor it only the day is kept; PRM_DERNIERE_MAJ_DATETIME uses
            // datetime and keeps the time of day too. Of the three, only PRM_DERNIERE_MAJ_DATE is
            // required, so every row needs at least that value at insert.
            migrationBuilder.CreateTable(
                name: "TBH_PARAMETRES",
                columns: table => new
                {
                    PRM_KEY = table.Column<int>(nullable: false),
                    PRM_NOSERIE = table.Column<string>(unicode: false, maxLength: 64, nullable: true),
                    PRM_DERNIERE_MAJ_DATE = table.Column<DateTime>(type: "date", nullable: false),
                    PRM_DERNIERE_MAJ_DATETIME = table.Column<DateTime>(type: "datetime", nullable: true),
                    PRM_ACCEPT_CG_DATE = table.Column<DateTime>(type: "date", nullable: true)
                },
                constraints: table =>
                {
                    // Up adds no index, check or row limit to this table beyond the key, so it can
                    // hold any number of rows with distinct PRM_KEY values.
                    table.PrimaryKey("PK_PARAMETRES", x => x.PRM_KEY);
                });

            // First of several TBK_ tables built on one pattern: an int key, a required string of
            // up to 50 characters, an optional designation, an order number and a required
            // date-only update stamp. Here CAT_DESIGNATION allows 100 characters, and the strings
            // are Unicode since no unicode: false is given.
            migrationBuilder.CreateTable(
                name: "TBK_CATEGORIE_BATIMENT",
                columns: table => new
                {
                    CAT_KEY_50 = table.Column<int>(nullable: false),
                    CAT_STR_50 = table.Column<string>(maxLength: 50, nullable: false),
                    CAT_DESIGNATION = table.Column<string>(maxLength: 100, nullable: true),
                    CAT_ORDRE = table.Column<int>(nullable: false),
                    CAT_DATE_MAJ = table.Column<DateTime>(type: "date", nullable: false)
                },
                constraints: table =>
                {
                    // The key is the int CAT_KEY_50, not the 50-character CAT_STR_50; CAT_STR_50
                    // gets no unique index anywhere in Up, so two categories may carry the same
                    // string.
                    table.PrimaryKey("PK_TBK_CATEGORIE_BATIMENT", x => x.CAT_KEY_50);
                });

            // Follows the TBK_ pattern with two differences: CEQ_DESIGNATION is capped at 80
            // characters, and CEQ_ORDRE is nullable, so a row may carry no order value and sorting
            // on it has to place nulls somewhere.
            migrationBuilder.CreateTable(
                name: "TBK_CODE_GROUPE_EQUIPEMENT",
                columns: table => new
                {
                    CEQ_KEY_50 = table.Column<int>(nullable: false),
                    CEQ_STR_50 = table.Column<string>(maxLength: 50, nullable: false),
                    CEQ_DESIGNATION = table.Column<string>(maxLength: 80, nullable: true),
                    CEQ_ORDRE = table.Column<int>(nullable: true),
                    CEQ_DATE_MAJ = table.Column<DateTime>(type: "date", nullable: false)
                },
                constraints: table =>
                {
                    // Named key constraint; no foreign key in Up points at this table, so rows can
                    // be deleted without any database check on other tables.
                    table.PrimaryKey("PK_TBK_CODE_GROUPE_EQUIPEMENT", x => x.CEQ_KEY_50);
                });

            // Same column shape as TBK_CATEGORIE_BATIMENT with the DCO_ prefix, including a
            // required DCO_ORDRE, a 100-character Unicode designation and a required date-only
            // DCO_DATE_MAJ.
            migrationBuilder.CreateTable(
                name: "TBK_DOMAINE_CONNAISSANCES",
                columns: table => new
                {
                    DCO_KEY_50 = table.Column<int>(nullable: false),
                    DCO_STR_50 = table.Column<string>(maxLength: 50, nullable: false),
                    DCO_DESIGNATION = table.Column<string>(maxLength: 100, nullable: true),
                    DCO_ORDRE = table.Column<int>(nullable: false),
                    DCO_DATE_MAJ = table.Column<DateTime>(type: "date", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TBK_DOMAINE_CONNAISSANCES", x => x.DCO_KEY_50);
                });

            // Frequency table that extends the TBK_ pattern with day and month counts.
            // FME_FREQUENCE_REFERENCE_EN_JOURS and the three advance columns are nullable ints
            // with no range check, so zero or negative values are accepted by the schema.
            // FME_RECURRENT is the only required flag, and FME_DESIGNATION here allows 50
            // characters instead of the usual 100.
            migrationBuilder.CreateTable(
                name: "TBK_FREQUENCES_MAINTENANCE",
                columns: table => new
                {
                    FME_KEY_50 = table.Column<int>(nullable: false),
                    FME_STR_50 = table.Column<string>(maxLength: 50, nullable: false),
                    FME_DESIGNATION = table.Column<string>(maxLength: 50, nullable: true),
                    FME_FREQUENCE_REFERENCE_EN_JOURS = table.Column<int>(nullable: true),
                    FME_ORDRE = table.Column<int>(nullable: false),
                    FME_DATE_MAJ = table.Column<DateTime>(type: "date", nullable: false),
                    FME_MOIS_PERIODE_DEBUT_AVANCE = table.Column<int>(nullable: true),
                    FME_JOURS_AVANCE_PLANIFICATION_W1 = table.Column<int>(nullable: true),
                    FME_JOURS_AVANCE_PLANIFICATION_W2 = table.Column<int>(nullable: true),
                    FME_RECURRENT = table.Column<bool>(nullable: false)
                },
                constraints: table =>
                {
                    // Key constraint for the frequency table; FME_STR_50 is not unique, so the
                    // same frequency string may appear under two keys.
                    table.PrimaryKey("PK_TBK_FREQUENCES_MAINTENANCE", x => x.FME_KEY_50);
                });

            // Same pattern as the other TBK_ tables. MET_STR_50 is the column that
            // TBK_INTERVENANT_H's ITV_MET_CODE_1 foreign key points at, so this table has to be
            // created before TBK_INTERVENANT_H further down.
            migrationBuilder.CreateTable(
                name: "TBK_METIERS",
                columns: table => new
                {
                    MET_KEY_50 = table.Column<int>(nullable: false),
                    MET_STR_50 = table.Column<string>(maxLength: 50, nullable: false),
                    MET_DESIGNATION = table.Column<string>(maxLength: 100, nullable: true),
                    MET_ORDRE = table.Column<int>(nullable: false),
                    MET_DATE_MAJ = table.Column<DateTime>(type: "date", nullable: false)
                },
                constraints: table =>
                {
                    // The constraint is named PK_TBK_METIER, singular, while the table is
                    // TBK_METIERS; later migrations must use the constraint name as written.
                    table.PrimaryKey("PK_TBK_METIER", x => x.MET_KEY_50);
                });

            // Same five-column pattern with the OPM_ prefix. Nothing in Up references this table
            // by foreign key, and it gets no secondary index.
            migrationBuilder.CreateTable(
                name: "TBK_OPERATIONS",
                columns: table => new
                {
                    OPM_KEY_50 = table.Column<int>(nullable: false),
                    OPM_STR_50 = table.Column<string>(maxLength: 50, nullable: false),
                    OPM_DESIGNATION = table.Column<string>(maxLength: 100, nullable: true),
                    OPM_ORDRE = table.Column<int>(nullable: false),
                    OPM_DATE_MAJ = table.Column<DateTime>(type: "date", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TBK_OPERATIONS", x => x.OPM_KEY_50);
                });

            // Same five-column pattern with the PRO_ prefix: required PRO_STR_50 and PRO_ORDRE,
            // optional 100-character designation, date-only update stamp.
            migrationBuilder.CreateTable(
                name: "TBK_PROCEDURE",
                columns: table => new
                {
                    PRO_KEY_50 = table.Column<int>(nullable: false),
                    PRO_STR_50 = table.Column<string>(maxLength: 50, nullable: false),
                    PRO_DESIGNATION = table.Column<string>(maxLength: 100, nullable: true),
                    PRO_ORDRE = table.Column<int>(nullable: false),
                    PRO_DATE_MAJ = table.Column<DateTime>(type: "date", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TBK_PROCEDURE", x => x.PRO_KEY_50);
                });

            // TBK_ pattern plus four nullable bool flags. A null flag is a third state distinct
            // from false, so code reading these columns has to handle null as well as true and
            // false, and a filter on "not true" differs from a filter on "false".
            migrationBuilder.CreateTable(
                name: "TBK_TYPE_DEMANDE",
                columns: table => new
                {
                    DEM_KEY_50 = table.Column<int>(nullable: false),
                    DEM_STR_50 = table.Column<string>(maxLength: 50, nullable: false),
                    DEM_DESIGNATION = table.Column<string>(maxLength: 100, nullable: true),
                    DEM_ORDRE = table.Column<int>(nullable: false),
                    DEM_DATE_MAJ = table.Column<DateTime>(type: "date", nullable: false),
                    DEM_VALEURS_SPECIFIQUES = table.Column<bool>(nullable: true),
                    DEM_FLAG_FAMILLE = table.Column<bool>(nullable: true),
                    DEM_ACTIF = table.Column<bool>(nullable: true),
                    DEM_ACTIF_PLANIFICATION_TACHES = table.Column<bool>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TBK_TYPE_DEMANDE", x => x.DEM_KEY_50);
                });

            // Adds three nullable per-country flags to the TBK_ pattern. Each flag is independent
            // of the others; the schema neither requires any of them to be set nor prevents all
            // three from being true.
            migrationBuilder.CreateTable(
                name: "TBK_TYPE_EQUIPEMENT",
                columns: table => new
                {
                    COT_KEY_50 = table.Column<int>(nullable: false),
                    COT_STR_50 = table.Column<string>(maxLength: 50, nullable: false),
                    COT_DESIGNATION = table.Column<string>(maxLength: 100, nullable: true),
                    COT_ORDRE = table.Column<int>(nullable: false),
                    COT_DATE_MAJ = table.Column<DateTime>(type: "date", nullable: false),
                    COT_OBLIGATOIRE_FRANCE = table.Column<bool>(nullable: true),
                    COT_OBLIGATOIRE_LUXEMBOURG = table.Column<bool>(nullable: true),
                    COT_OBLIGATOIRE_ROUMANIE = table.Column<bool>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TBK_TYPE_EQUIPEMENT", x => x.COT_KEY_50);
                });

            // TBK_ pattern with the TIN_ prefix. TBX_INTERVENANT and TBK_INTERVENANT_H store an
            // 8-character ITV_TIN_CODE_1, but their values are not checked against this table by
            // the database, so a code can be stored there that has no row here.
            migrationBuilder.CreateTable(
                name: "TBK_TYPE_INTERVENANT",
                columns: table => new
                {
                    TIN_KEY_50 = table.Column<int>(nullable: false),
                    TIN_STR_50 = table.Column<string>(maxLength: 50, nullable: false),
                    TIN_DESIGNATION = table.Column<string>(maxLength: 100, nullable: true),
                    TIN_ORDRE = table.Column<int>(nullable: false),
                    TIN_DATE_MAJ = table.Column<DateTime>(type: "date", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TBK_TYPE_INTERVENANT", x => x.TIN_KEY_50);
                });

            // UNT_DESIGNATION is capped at 80 and UNT_ORDRE is nullable, matching
            // TBK_CODE_GROUPE_EQUIPEMENT rather than the other TBK_ tables.
            migrationBuilder.CreateTable(
                name: "TBK_UNITE",
                columns: table => new
                {
                    UNT_KEY_50 = table.Column<int>(nullable: false),
                    UNT_STR_50 = table.Column<string>(maxLength: 50, nullable: false),
                    UNT_DESIGNATION = table.Column<string>(maxLength: 80, nullable: true),
                    UNT_ORDRE = table.Column<int>(nullable: true),
                    UNT_DATE_MAJ = table.Column<DateTime>(type: "date", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TBK_UNITE", x => x.UNT_KEY_50);
                });

            // Constraint rules table. CRO_OPRO_KEY_1 is a required int, but it is declared without
            // a foreign key, so the database accepts any int in it even though TBO_CTRLOPERATION's
            // key column is OPRO_KEY_1. The paired TABLE, CHAMP and INI columns are short
            // non-Unicode strings, and CRO_TYPE holds one character at most.
            migrationBuilder.CreateTable(
                name: "TBO_CTRLCONTRAINTE",
                columns: table => new
                {
                    CRO_KEY_1 = table.Column<int>(nullable: false),
                    CRO_OPRO_KEY_1 = table.Column<int>(nullable: false),
                    CRO_TYPE = table.Column<string>(unicode: false, maxLength: 1, nullable: true),
                    CRO_TABLE1 = table.Column<string>(unicode: false, maxLength: 10, nullable: true),
                    CRO_CHAMP1 = table.Column<string>(unicode: false, maxLength: 100, nullable: true),
                    CRO_INI1 = table.Column<string>(unicode: false, maxLength: 64, nullable: true),
                    CRO_TABLE2 = table.Column<string>(unicode: false, maxLength: 10, nullable: true),
                    CRO_CHAMP2 = table.Column<string>(unicode: false, maxLength: 100, nullable: true),
                    CRO_INI2 = table.Column<string>(unicode: false, maxLength: 64, nullable: true),
                    CRO_MESSAGE = table.Column<string>(nullable: true),
                    CRO_ORDRE = table.Column<int>(nullable: true)
                },
                constraints: table =>
                {
                    // Key constraint named PK_TBO_CTRLCONTRAINTE_FIELD; later migrations that
                    // alter this key have to use that name.
                    table.PrimaryKey("PK_TBO_CTRLCONTRAINTE_FIELD", x => x.CRO_KEY_1);
                });

            // Most string columns here are required, including five with maxLength 2147483647,
            // which is int.MaxValue and leaves the length effectively unbounded. Because they are
            // non-null, an insert has to supply a value for every one of them or the database
            // rejects the row. Only OPRO_DESIGN and the two bool columns may be null.
            migrationBuilder.CreateTable(
                name: "TBO_CTRLOPERATION",
                columns: table => new
                {
                    OPRO_KEY_1 = table.Column<int>(nullable: false),
                    OPRO_CODE = table.Column<string>(unicode: false, maxLength: 7, nullable: false),
                    OPRO_DESIGN = table.Column<string>(nullable: true),
                    OPRO_TABLE = table.Column<string>(unicode: false, maxLength: 10, nullable: false),
                    OPRO_PRE_CODE_EVE = table.Column<string>(unicode: false, maxLength: 1, nullable: false),
                    OPRO_PRE_MAIN_RAPIDE = table.Column<bool>(nullable: true),
                    OPRO_PRE_MESSAGE = table.Column<string>(unicode: false, maxLength: 2147483647, nullable: false),
                    OPRO_EXIST_CHAMP = table.Column<string>(unicode: false, maxLength: 100, nullable: false),
                    OPRO_EXIST_INI = table.Column<string>(unicode: false, maxLength: 64, nullable: false),
                    OPRO_EXIST_MESSAGE = table.Column<string>(unicode: false, maxLength: 2147483647, nullable: false),
                    OPRO_RECHSEQ_TABLE = table.Column<string>(unicode: false, maxLength: 10, nullable: false),
                    OPRO_RECHSEQ_PREFIXE = table.Column<string>(unicode: false, maxLength: 3, nullable: false),
                    OPRO_RECHSEQ_INI = table.Column<string>(unicode: false, maxLength: 64, nullable: false),
                    OPRO_RECHSEQ_WHERE = table.Column<string>(unicode: false, maxLength: 2147483647, nullable: false),
                    OPRO_RECHSEQ_ORDER = table.Column<string>(unicode: false, maxLength: 2147483647, nullable: false),
                    OPRO_RECHSEQ_CHAMP = table.Column<string>(unicode: false, maxLength: 100, nullable: false),
                    OPRO_LISTER_MASQUE = table.Column<string>(unicode: false, maxLength: 2147483647, nullable: false),
                    OPRO_EX_ENVOI_MESSAGE = table.Column<bool>(nullable: true)
                },
                constraints: table =>
                {
                    // Key constraint on OPRO_KEY_1; the CRO_ and TCO_ tables hold ints under
                    // similar names, but nothing here links them.
                    table.PrimaryKey("PK_TBO_CTRLOPERATION", x => x.OPRO_KEY_1);
                });

            // Route table built on the TBK_ pattern. TBX_ROLE_PARCOURS.ROP_PAR_KEY_1 references
            // PAR_KEY_50, so this table is created before TBX_ROLE_PARCOURS.
            migrationBuilder.CreateTable(
                name: "TBO_PARCOURS",
                columns: table => new
                {
                    PAR_KEY_50 = table.Column<int>(nullable: false),
                    PAR_STR_50 = table.Column<string>(maxLength: 50, nullable: false),
                    PAR_DESIGNATION = table.Column<string>(maxLength: 100, nullable: true),
                    PAR_ORDRE = table.Column<int>(nullable: false),
                    PAR_DATE_MAJ = table.Column<DateTime>(type: "date", nullable: false)
                },
                constraints: table =>
                {
                    // PAR_KEY_50 is the principal column of FK_TBX_ROLE_PARCOURS_TBO_PARCOURS, so
                    // a route cannot be deleted while a role row still names it.
                    table.PrimaryKey("PK_TBO_PARCOURS", x => x.PAR_KEY_50);
                });

            // Request table. DEM_DATE_DEMANDE keeps only the day, while DEM_DATE_CREATION,
            // DEM_DATE_MODIF and DEM_DATE_SOUHAITEE use datetime. Int reference columns such as
            // DEM_TYPE, DEM_EQT_KEY_1 and DEM_TACHE_PARENT carry no foreign key, so the schema
            // accepts any int in them. The two required 8-character codes DEM_GTR_CODE_ID_1 and
            // DEM_GTR_CODE_ID_2 must be supplied on every insert.
            migrationBuilder.CreateTable(
                name: "TBT_DEMANDE",
                columns: table => new
                {
                    DEM_KEY_1 = table.Column<int>(nullable: false),
                    DEM_GTR_CODE_ID_2 = table.Column<string>(maxLength: 8, nullable: false),
                    DEM_DATE_DEMANDE = table.Column<DateTime>(type: "date", nullable: false),
                    DEM_DEMANDE_LIBRE = table.Column<string>(maxLength: 100, nullable: false),
                    DEM_DEMANDE_TEXTE = table.Column<string>(nullable: true),
                    DEM_ORIGINE = table.Column<int>(nullable: false),
                    DEM_ORIGINE_TYPE = table.Column<int>(nullable: false),
                    DEM_TYPE = table.Column<int>(nullable: false),
                    DEM_TYPE_ACTION = table.Column<int>(nullable: false),
                    DEM_NIVEAU_URGENCE = table.Column<int>(nullable: false),
                    DEM_NUMERO_DE_BON = table.Column<int>(nullable: true),
                    DEM_TACHE_PARENT = table.Column<int>(nullable: true),
                    DEM_EQT_KEY_1 = table.Column<int>(nullable: true),
                    DEM_ADRESSE_INTERVENTION = table.Column<string>(nullable: true),
                    DEM_DATE_CREATION = table.Column<DateTime>(type: "datetime", nullable: false),
                    DEM_GTR_CODE_ID_1 = table.Column<string>(maxLength: 8, nullable: false),
                    DEM_UTILIS = table.Column<string>(unicode: false, maxLength: 20, nullable: true),
                    DEM_DATE_MODIF = table.Column<DateTime>(type: "datetime", nullable: true),
                    DEM_USER_MODIF = table.Column<string>(unicode: false, maxLength: 20, nullable: true),
                    DEM_NUMERO_DE_DA = table.Column<int>(nullable: true),
                    DEM_DATE_SOUHAITEE = table.Column<DateTime>(type: "datetime", nullable: true)
                },
                constraints: table =>
                {
                    // Only DEM_KEY_1 is indexed; Up adds no index on the date, type or code
                    // columns of this table, so queries filtering on them scan the table.
                    table.PrimaryKey("PK_TBT_DEMANDE", x => x.DEM_KEY_1);
                });

            // Same role as TBO_CTRLCONTRAINTE with other widths: TCO_TABLE1 and TCO_TABLE2 hold
            // two characters and TCO_CHAMP1 and TCO_CHAMP2 thirty. TCO_CEV_CODE_25B is a nullable
            // byte, 0 to 255. TCO_OPRO_KEY_1 is required but, like CRO_OPRO_KEY_1, has no foreign
            // key.
            migrationBuilder.CreateTable(
                name: "TBT_TYPECONTRAINTE",
                columns: table => new
                {
                    TCO_KEY_1 = table.Column<int>(nullable: false),
                    TCO_OPRO_KEY_1 = table.Column<int>(nullable: false),
                    TCO_TYPE = table.Column<string>(unicode: false, maxLength: 10, nullable: true),
                    TCO_OPERATION = table.Column<string>(unicode: false, maxLength: 2, nullable: true),
                    TCO_TABLE1 = table.Column<string>(unicode: false, maxLength: 2, nullable: true),
                    TCO_CHAMP1 = table.Column<string>(unicode: false, maxLength: 30, nullable: true),
                    TCO_VAR = table.Column<string>(unicode: false, maxLength: 16, nullable: true),
                    TCO_TABLE2 = table.Column<string>(unicode: false, maxLength: 2, nullable: true),
                    TCO_CHAMP2 = table.Column<string>(unicode: false, maxLength: 30, nullable: true),
                    TCO_INI = table.Column<string>(unicode: false, maxLength: 16, nullable: true),
                    TCO_MESSAGE = table.Column<string>(nullable: true),
                    TCO_ORDRE = table.Column<int>(nullable: true),
                    TCO_CEV_CODE_25B = table.Column<byte>(nullable: true)
                },
                constraints: table =>
                {
                    // Key constraint on TCO_KEY_1 alone; two rules may share the same
                    // TCO_OPRO_KEY_1 and TCO_ORDRE.
                    table.PrimaryKey("PK_TBT_TYPECONTRAINTE", x => x.TCO_KEY_1);
                });

            // Cost-centre table, created before TBK_INTERVENANT_H because
            // FK_TBK_INTERVENANT_H_TBK_CENTRE_COUT_H points at it. CEN_DESIGNATION has no length
            // limit and no unique rule; it is indexed later under IX_SIRE_DATECRE_BU.
            migrationBuilder.CreateTable(
                name: "TBX_CENTRE_COUT_H",
                columns: table => new
                {
                    CEN_KEY_1 = table.Column<int>(nullable: false),
                    CEN_DESIGNATION = table.Column<string>(nullable: true),
                    CEN_NATURE = table.Column<string>(unicode: false, maxLength: 7, nullable: true)
                },
                constraints: table =>
                {
                    // CEN_KEY_1 is the principal key of the cost-centre foreign key on
                    // TBK_INTERVENANT_H, so deleting a cost centre fails while any
                    // TBK_INTERVENANT_H row references it.
                    table.PrimaryKey("PK_TBX_CENTRE_COUT_H", x => x.CEN_KEY_1);
                });

            // Label table in which every column is required. The creation and modification stamps
            // are split across int pairs, CLB_DATECRE with CLB_HEURECRE and CLB_DATECRM with
            // CLB_HEURECRM, so the database applies no date type or range check to them. CLB_TEXTE
            // holds up to 254 non-Unicode characters.
            migrationBuilder.CreateTable(
                name: "TBX_CODIFLIB",
                columns: table => new
                {
                    CLB_KEY_1 = table.Column<int>(nullable: false),
                    CLB_CODE = table.Column<string>(unicode: false, maxLength: 50, nullable: false),
                    CLB_LAN = table.Column<string>(unicode: false, maxLength: 5, nullable: false),
                    CLB_TEXTE = table.Column<string>(unicode: false, maxLength: 254, nullable: false),
                    CLB_MC = table.Column<string>(unicode: false, maxLength: 5, nullable: false),
                    CLB_UTILD = table.Column<string>(unicode: false, maxLength: 30, nullable: false),
                    CLB_DATECRE = table.Column<int>(nullable: false),
                    CLB_HEURECRE = table.Column<int>(nullable: false),
                    CLB_UTILM = table.Column<string>(unicode: false, maxLength: 30, nullable: false),
                    CLB_DATECRM = table.Column<int>(nullable: false),
                    CLB_HEURECRM = table.Column<int>(nullable: false)
                },
                constraints: table =>
                {
                    // Key on CLB_KEY_1 only; CLB_CODE and CLB_LAN are indexed separately later but
                    // not as a unique pair, so one code may have two rows in the same language.
                    table.PrimaryKey("PK_TBX_CODIFLIB", x => x.CLB_KEY_1);
                });

            // Equipment table. Code columns such as EQT_COT_CODE_1, EQT_TSC_CODE_1 and
            // EQT_BAT_CODE_1 get plain indexes later but no foreign keys, so the database accepts
            // any string of the right length. EQT_STATUT_GARANTIE is a nullable sbyte, -128 to
            // 127, while EQT_WARRANTY_ID is a nullable byte, 0 to 255. The two verification slots
            // are parallel column sets, each with a state code, comment, datetime and user.
            migrationBuilder.CreateTable(
                name: "TBX_EQUIPEMENT_2",
                columns: table => new
                {
                    EQT_KEY_1 = table.Column<int>(nullable: false),
                    EQT_CLB_MC_3 = table.Column<string>(maxLength: 5, nullable: false),
                    EQT_NUMERO = table.Column<string>(maxLength: 100, nullable: false),
                    EQT_SITE_GEO_3_KEY_1 = table.Column<int>(nullable: false),
                    EQT_EAC_CODE_2 = table.Column<string>(maxLength: 8, nullable: false),
                    EQT_UTILC = table.Column<string>(maxLength: 30, nullable: false),
                    EQT_DATECRE = table.Column<int>(nullable: false),
                    EQT_HEURECRE = table.Column<int>(nullable: false),
                    EQT_UTILM = table.Column<string>(maxLength: 30, nullable: false),
                    EQT_DATECRM = table.Column<int>(nullable: false),
                    EQT_HEURECRM = table.Column<int>(nullable: false),
                    EQT_IMAGE = table.Column<string>(maxLength: 100, nullable: true),
                    EQT_COT_CODE_1 = table.Column<string>(maxLength: 8, nullable: false),
                    EQT_INDICE = table.Column<string>(maxLength: 4, nullable: true),
                    EQT_EQS_CODE_1 = table.Column<string>(nullable: true),
                    EQT_IMPORT_ID = table.Column<int>(nullable: true),
                    EQT_STATUT_GARANTIE = table.Column<sbyte>(nullable: true),
                    EQT_TSC_CODE_1 = table.Column<string>(maxLength: 8, nullable: false),
                    EQT_NUMERO_INTERNE = table.Column<int>(nullable: false),
                    EQT_BAT_CODE_1 = table.Column<string>(maxLength: 5, nullable: true),
                    EQT_DATE_GARANTIE = table.Column<DateTime>(type: "date", nullable: true),
                    EQT_WARRANTY_ID = table.Column<byte>(nullable: true),
                    EQT_ETAT_VERIF_1_EAC_CODE_2 = table.Column<string>(maxLength: 8, nullable: true),
                    EQT_ETAT_VERIF_2_EAC_CODE_2 = table.Column<string>(maxLength: 8, nullable: true),
                    EQT_ETAT_VERIF_1_COMMENTAIRE = table.Column<string>(nullable: true),
                    EQT_ETAT_VERIF_2_COMMENTAIRE = table.Column<string>(nullable: true),
                    EQT_DATE_VERIF_1 = table.Column<DateTime>(type: "datetime", nullable: true),
                    EQT_DATE_VERIF_2 = table.Column<DateTime>(type: "datetime", nullable: true),
                    EQT_USER_VERIF_1 = table.Column<string>(maxLength: 20, nullable: true),
                    EQT_USER_VERIF_2 = table.Column<string>(maxLength: 20, nullable: true),
                    EQT_GEN_CODE_ID = table.Column<string>(unicode: false, maxLength: 20, nullable: true)
                },
                constraints: table =>
                {
                    // The constraint is named PK_TBX_EQUIPEMENT, without the _2 of the table name;
                    // later changes have to use this name.
                    table.PrimaryKey("PK_TBX_EQUIPEMENT", x => x.EQT_KEY_1);
                });

            // FAM_NIVEAU is a required byte, so levels range from 0 to 255. FAM_FAM_CODE_7 and
            // FAM_PDT_CODE_1 hold at most one character each, and FAM_CODE is a required
            // 50-character non-Unicode string with no unique rule.
            migrationBuilder.CreateTable(
                name: "TBX_FAMILLE",
                columns: table => new
                {
                    FAM_KEY_1 = table.Column<int>(nullable: false),
                    FAM_NIVEAU = table.Column<byte>(nullable: false),
                    FAM_CODE = table.Column<string>(unicode: false, maxLength: 50, nullable: false),
                    FAM_DESIGNATION = table.Column<string>(maxLength: 200, nullable: true),
                    FAM_FAM_CODE_7 = table.Column<string>(maxLength: 1, nullable: true),
                    FAM_PDT_CODE_1 = table.Column<string>(maxLength: 1, nullable: true),
                    FAM_QUEL_ID = table.Column<string>(unicode: false, maxLength: 20, nullable: true)
                },
                constraints: table =>
                {
                    // Key on FAM_KEY_1; Up later adds a separate unique index on the same column
                    // under IX_SIFA_UTILC_BU.
                    table.PrimaryKey("PK_TBX_FAMILLE", x => x.FAM_KEY_1);
                });

            // All four plain strings are unbounded and nullable, while GTR_EVR_CODE_ID_1 is an
            // 8-character non-Unicode code. GTR_NUM is the only required column besides the key.
            migrationBuilder.CreateTable(
                name: "TBX_GTR_H",
                columns: table => new
                {
                    GTR_KEY_1 = table.Column<int>(nullable: false),
                    GTR_CODE = table.Column<string>(nullable: true),
                    GTR_DESIGNATION = table.Column<string>(nullable: true),
                    GTR_MC = table.Column<string>(nullable: true),
                    GTR_NUM = table.Column<int>(nullable: false),
                    GTR_EVR_CODE_ID_1 = table.Column<string>(unicode: false, maxLength: 8, nullable: true)
                },
                constraints: table =>
                {
                    // Key constraint on GTR_KEY_1; other tables hold 8-character GTR code columns,
                    // but none of them references this table by foreign key.
                    table.PrimaryKey("PK_TBX_GTR_H", x => x.GTR_KEY_1);
                });

            // Intervenant table referenced by TBX_GESTIONNAIRE.GES_ITV_KEY_1. Five nullable
            // quantity columns use decimal(18, 2): up to 16 digits before the point and 2 after,
            // so 1234.5 is held as 1234.50. The ITV_AP_ columns come in groups of four; the GMAO
            // ones are 10-character non-Unicode strings and the SIREP ones unbounded.
            migrationBuilder.CreateTable(
                name: "TBX_INTERVENANT",
                columns: table => new
                {
                    ITV_KEY_1 = table.Column<int>(nullable: false),
                    ITV_CLB_MC_5 = table.Column<string>(maxLength: 5, nullable: false),
                    ITV_CODE = table.Column<string>(maxLength: 15, nullable: false),
                    ITV_GTR_CODE_ID_2 = table.Column<string>(maxLength: 8, nullable: false),
                    ITV_UTILC = table.Column<string>(maxLength: 30, nullable: false),
                    ITV_DATECRE = table.Column<int>(nullable: false),
                    ITV_HEURECRE = table.Column<int>(nullable: false),
                    ITV_UTILM = table.Column<string>(maxLength: 30, nullable: false),
                    ITV_DATECRM = table.Column<int>(nullable: false),
                    ITV_HEURECRM = table.Column<int>(nullable: false),
                    ITV_IMAGE = table.Column<string>(maxLength: 100, nullable: true),
                    ITV_TIN_CODE_1 = table.Column<string>(maxLength: 8, nullable: false),
                    ITV_CEN_KEY_2 = table.Column<int>(nullable: true),
                    ITV_AP_BIP_1 = table.Column<string>(unicode: false, maxLength: 20, nullable: true),
                    ITV_AP_BIP_IND = table.Column<string>(unicode: false, maxLength: 1, nullable: true),
                    ITV_AP_SIREP_1 = table.Column<string>(nullable: true),
                    ITV_AP_SIREP_2 = table.Column<string>(nullable: true),
                    ITV_AP_SIREP_3 = table.Column<string>(nullable: true),
                    ITV_AP_SIREP_4 = table.Column<string>(nullable: true),
                    ITV_AP_GMAO_1 = table.Column<string>(unicode: false, maxLength: 10, nullable: true),
                    ITV_AP_GMAO_2 = table.Column<string>(unicode: false, maxLength: 10, nullable: true),
                    ITV_AP_GMAO_3 = table.Column<string>(unicode: false, maxLength: 10, nullable: true),
                    ITV_AP_GMAO_4 = table.Column<string>(unicode: false, maxLength: 10, nullable: true),
                    ITV_QTE_1 = table.Column<decimal>(type: "decimal(18, 2)", nullable: true),
                    ITV_QTE_2 = table.Column<decimal>(type: "decimal(18, 2)", nullable: true),
                    ITV_QTE_3 = table.Column<decimal>(type: "decimal(18, 2)", nullable: true),
                    ITV_QTE_4 = table.Column<decimal>(type: "decimal(18, 2)", nullable: true),
                    ITV_QTE_5 = table.Column<decimal>(type: "decimal(18, 2)", nullable: true),
                    ITV_MET_CODE_1 = table.Column<string>(maxLength: 8, nullable: true),
                    ITV_DATE_DEBUT = table.Column<DateTime>(type: "date", nullable: true),
                    ITV_DATE_FIN = table.Column<DateTime>(type: "date", nullable: true),
                    ITV_LIMITPOS_DEP_CODE_10 = table.Column<string>(maxLength: 30, nullable: true),
                    ITV_LIMITPOS_DEP_CODE_9 = table.Column<string>(maxLength: 30, nullable: true),
                    ITV_GEN_CODE_ID = table.Column<string>(unicode: false, maxLength: 20, nullable: true)
                },
                constraints: table =>
                {
                    // ITV_KEY_1 is the principal column of FK_TBX_GESTIONNAIRE_BU_TBX_INTERVENANT,
                    // so a row here cannot be deleted while a TBX_GESTIONNAIRE row points at it.
                    table.PrimaryKey("PK_TBX_INTERVENANT", x => x.ITV_KEY_1);
                });

            // Maintenance plan table. The two PLA_TYPE_EQUIMENT_OU_GROUPE_ columns are nullable
            // ints indexed together later. PLA_TEMPLATE is a required sbyte, -128 to 127, and
            // PLA_DATE_BASE a required byte, 0 to 255. Unlike most tables here, the stamp ints and
            // PLA_UTILM are nullable; among the audit columns only PLA_UTILC is required.
            migrationBuilder.CreateTable(
                name: "TBX_PLAN_MAINTENANCE_2",
                columns: table => new
                {
                    PLA_KEY_1 = table.Column<int>(nullable: false),
                    PLA_CODE = table.Column<string>(maxLength: 50, nullable: false),
                    PLA_CLB_MC_5 = table.Column<string>(maxLength: 5, nullable: false),
                    PLA_DESIGNATION = table.Column<string>(maxLength: 100, nullable: false),
                    PLA_OBSERVATION = table.Column<string>(nullable: true),
                    PLA_CEN_KEY_1 = table.Column<int>(nullable: true),
                    PLA_TYPE_EQUIMENT_OU_GROUPE_D_EQUIPEMENT = table.Column<int>(nullable: true),
                    PLA_TYPE_EQUIMENT_OU_GROUPE_D_EQT = table.Column<int>(nullable: true),
                    PLA_TSC_FME_CODE_3 = table.Column<string>(maxLength: 8, nullable: false),
                    PLA_GTR_CODE = table.Column<string>(maxLength: 8, nullable: true),
                    PLA_SERVICE = table.Column<string>(nullable: true),
                    PLA_PRIORITE_ID = table.Column<string>(maxLength: 8, nullable: true),
                    PLA_COT_CODE_3 = table.Column<string>(maxLength: 8, nullable: true),
                    PLA_CEQ_CODE_3 = table.Column<string>(maxLength: 8, nullable: true),
                    PLA_PLA_CODE = table.Column<string>(maxLength: 8, nullable: true),
                    PLA_TYPE_PLANIFICATION = table.Column<int>(nullable: true),
                    PLA_TYPE_OPERATION = table.Column<int>(nullable: true),
                    PLA_TEMPLATE = table.Column<sbyte>(nullable: false),
                    PLA_DATE_BASE = table.Column<byte>(nullable: false),
                    PLA_DATE_PREMIERE_PLANIFICATION = table.Column<DateTime>(type: "date", nullable: true),
                    PLA_UTILC = table.Column<string>(maxLength: 30, nullable: false),
                    PLA_DATECRE = table.Column<int>(nullable: true),
                    PLA_HEURECRE = table.Column<int>(nullable: true),
                    PLA_UTILM = table.Column<string>(maxLength: 30, nullable: true),
                    PLA_DATECRM = table.Column<int>(nullable: true),
                    PLA_HEURECRM = table.Column<int>(nullable: true)
                },
                constraints: table =>
                {
                    // Constraint named PK_TBX_PLAN_MAINTENANCE, without the _2 of the table name.
                    table.PrimaryKey("PK_TBX_PLAN_MAINTENANCE", x => x.PLA_KEY_1);
                });

            // Planning table. PLG_DATE_DEBUT and PLG_DATE_FIN are required datetimes, and no check
            // keeps the end after the start. PLG_DEM_KEY_2 and PLG_EQT_KEY_1 are required ints
            // with no foreign key; the two composite indexes added later cover them. The
            // generation, validation and execution steps each have a nullable datetime and user
            // pair, so a row can exist before any of those steps has taken place.
            migrationBuilder.CreateTable(
                name: "TBX_PLANNING",
                columns: table => new
                {
                    PLG_KEY_1 = table.Column<int>(nullable: false),
                    PLG_CLB_MC_10 = table.Column<string>(maxLength: 5, nullable: false),
                    PLG_CODE = table.Column<string>(maxLength: 100, nullable: false),
                    PLG_GTR_CODE_ID_3 = table.Column<string>(maxLength: 8, nullable: false),
                    PLG_DEM_KEY_2 = table.Column<int>(nullable: false),
                    PLG_DATE_DEBUT = table.Column<DateTime>(type: "datetime", nullable: false),
                    PLG_DATE_FIN = table.Column<DateTime>(type: "datetime", nullable: false),
                    PLG_EQT_KEY_1 = table.Column<int>(nullable: false),
                    PLG_FREQUENCE = table.Column<string>(unicode: false, maxLength: 8, nullable: true),
                    PLG_DATE_GENERATION = table.Column<DateTime>(type: "datetime", nullable: true),
                    PLG_USER_GENERATION = table.Column<string>(unicode: false, maxLength: 30, nullable: true),
                    PLG_DATE_VALIDATION = table.Column<DateTime>(type: "datetime", nullable: true),
                    PLG_USER_VALIDATION = table.Column<string>(unicode: false, maxLength: 30, nullable: true),
                    PLG_UTILC = table.Column<string>(unicode: false, maxLength: 30, nullable: false),
                    PLG_DATECRE = table.Column<int>(nullable: false),
                    PLG_HEURECRE = table.Column<int>(nullable: false),
                    PLG_UTILM = table.Column<string>(unicode: false, maxLength: 30, nullable: false),
                    PLG_DATECRM = table.Column<int>(nullable: false),
                    PLG_HEURECRM = table.Column<int>(nullable: false),
                    PLG_DATE_EXECUTION = table.Column<DateTime>(type: "datetime", nullable: true),
                    PLG_USER_EXECUTION = table.Column<string>(unicode: false, maxLength: 30, nullable: true)
                },
                constraints: table =>
                {
                    // Key on PLG_KEY_1 alone; neither composite index added later is unique, so
                    // the same code, request and equipment triple may be planned more than once.
                    table.PrimaryKey("PK_TBX_PLANNING", x => x.PLG_KEY_1);
                });

            // QUE_TYPE is a required two-character non-Unicode code. QUE_DATE_MODIF and
            // QUE_USER_MODIF are both required, so every insert supplies a modification time and
            // user, not only updates.
            migrationBuilder.CreateTable(
                name: "TBX_QUESTIONNAIRE_2",
                columns: table => new
                {
                    QUE_KEY_1 = table.Column<int>(nullable: false),
                    QUE_NUMERO = table.Column<string>(maxLength: 8, nullable: false),
                    QUE_DESIGNATION = table.Column<string>(maxLength: 75, nullable: false),
                    QUE_OBSERVATION = table.Column<string>(nullable: true),
                    QUE_TYPE = table.Column<string>(unicode: false, maxLength: 2, nullable: false),
                    QUE_DATE_MODIF = table.Column<DateTime>(type: "datetime", nullable: false),
                    QUE_USER_MODIF = table.Column<string>(unicode: false, maxLength: 30, nullable: false)
                },
                constraints: table =>
                {
                    // Constraint named PK_TBX_QUESTIONNAIRE, without the _2 of the table name.
                    table.PrimaryKey("PK_TBX_QUESTIONNAIRE", x => x.QUE_KEY_1);
                });

            // RAP_KEY_1 is the principal of FK_TBO_RAPPORT_TBT_VALIDATION, so this table comes
            // before TBT_VALIDATION. RAP_RAP_CODE_4 is required and indexed later;
            // RAP_VALEUR_EN_COURS is the only nullable column.
            migrationBuilder.CreateTable(
                name: "TBX_RAPPORT",
                columns: table => new
                {
                    RAP_KEY_1 = table.Column<int>(nullable: false),
                    RAP_RAP_CODE_4 = table.Column<string>(maxLength: 8, nullable: false),
                    RAP_TYPE_OPERATION = table.Column<int>(nullable: false),
                    RAP_VALEUR_EN_COURS = table.Column<int>(nullable: true),
                    RAP_UTILC = table.Column<string>(maxLength: 30, nullable: false),
                    RAP_DATECRE = table.Column<int>(nullable: false),
                    RAP_HEURECRE = table.Column<int>(nullable: false),
                    RAP_UTILM = table.Column<string>(maxLength: 30, nullable: false),
                    RAP_DATECRM = table.Column<int>(nullable: false),
                    RAP_HEURECRM = table.Column<int>(nullable: false)
                },
                constraints: table =>
                {
                    // Key constraint on RAP_KEY_1; deleting a report fails while TBT_VALIDATION
                    // rows still reference it.
                    table.PrimaryKey("PK_TBX_RAPPORT", x => x.RAP_KEY_1);
                });

            // Geographic site table. SIT_ST3_KEY_1 is a required int and SIT_CAT_KEY_1 an optional
            // one, neither with a foreign key, so the database accepts any int in them.
            // SIT_GPS_LATITUDE and SIT_GPS_LONGITUDE are decimal(18, 0): up to 18 digits and none
            // after the point.
            migrationBuilder.CreateTable(
                name: "TBX_SITES_GEOGRAPHIQUES_H3",
                columns: table => new
                {
                    SIT_KEY_1 = table.Column<int>(nullable: false),
                    SIT_CLB_MC_3 = table.Column<string>(maxLength: 5, nullable: false),
                    SIT_NUMERO = table.Column<string>(maxLength: 50, nullable: false),
                    SIT_DESIGNATION = table.Column<string>(maxLength: 200, nullable: false),
                    SIT_GPS_LATITUDE = table.Column<decimal>(type: "decimal(18, 0)", nullable: true),
                    SIT_GPS_LONGITUDE = table.Column<decimal>(type: "decimal(18, 0)", nullable: true),
                    SIT_CAT_KEY_1 = table.Column<int>(nullable: true),
                    SIT_ST3_KEY_1 = table.Column<int>(nullable: false),
                    SIT_UTILC = table.Column<string>(unicode: false, maxLength: 30, nullable: true),
                    SIT_DATECRE = table.Column<int>(nullable: false),
                    SIT_HEURECRE = table.Column<int>(nullable: false),
                    SIT_UTILM = table.Column<string>(unicode: false, maxLength: 30, nullable: false),
                    SIT_DATECRM = table.Column<int>(nullable: false),
                    SIT_HEURECRM = table.Column<int>(nullable: false),
                    SIT_GEN_CODE_ID_7 = table.Column<string>(unicode: false, maxLength: 20, nullable: true)
                },
                constraints: table =>
                {
                    // The constraint name ends in _H while the table name ends in _H3; later
                    // migrations must use the constraint name as written.
                    table.PrimaryKey("PK_TBX_SITES_GEOGRAPHIQUES_H", x => x.SIT_KEY_1);
                });

            // Street-address table. ST3_NIVEAU is required; the address parts are short, mostly
            // non-Unicode strings, all nullable. ST3_ST4 and ST3_STADE3ST3 are nullable ints
            // without foreign keys. ST3_UTILC is nullable but ST3_UTILM is required, so an insert
            // has to fill the modification user as well.
            migrationBuilder.CreateTable(
                name: "TBX_SITES_URBANISME_ST3_H",
                columns: table => new
                {
                    ST3_KEY_1 = table.Column<int>(nullable: false),
                    ST3_NIVEAU = table.Column<int>(nullable: false),
                    ST3_TYPEVOIE = table.Column<string>(unicode: false, maxLength: 4, nullable: true),
                    ST3_NUMEROVOIE = table.Column<string>(unicode: false, maxLength: 4, nullable: true),
                    ST3_BISTERVOIE = table.Column<string>(unicode: false, maxLength: 1, nullable: true),
                    ST3_NOMVOIE = table.Column<string>(maxLength: 33, nullable: true),
                    ST3_COMPLEMENTVOIE = table.Column<string>(unicode: false, maxLength: 10, nullable: true),
                    ST3_CODEPOSTAL = table.Column<string>(unicode: false, maxLength: 5, nullable: true),
                    ST3_COMMUNE = table.Column<string>(maxLength: 33, nullable: true),
                    ST3_STADE3ST3 = table.Column<int>(nullable: true),
                    ST3_PLAN = table.Column<string>(unicode: false, maxLength: 15, nullable: true),
                    ST3_ST4 = table.Column<int>(nullable: true),
                    ST3_CODERUE = table.Column<string>(unicode: false, maxLength: 4, nullable: true),
                    ST3_CODEVOIE = table.Column<string>(unicode: false, maxLength: 4, nullable: true),
                    ST3_CODECOMMUNE = table.Column<string>(unicode: false, maxLength: 3, nullable: true),
                    ST3_UTILC = table.Column<string>(unicode: false, maxLength: 30, nullable: true),
                    ST3_DATECRE = table.Column<int>(nullable: false),
                    ST3_HEURECRE = table.Column<int>(nullable: false),
                    ST3_UTILM = table.Column<string>(unicode: false, maxLength: 30, nullable: false),
                    ST3_DATECRM = table.Column<int>(nullable: false),
                    ST3_HEURECRM = table.Column<int>(nullable: false),
                    ST3_GEN_CODE_ID_1 = table.Column<string>(unicode: false, maxLength: 20, nullable: true)
                },
                constraints: table =>
                {
                    // Key on ST3_KEY_1; Up later adds a unique index on the same column under
                    // IX_SIADRS_UTILC_BU.
                    table.PrimaryKey("PK_TBX_SITES_URBANISME_ST3_H", x => x.ST3_KEY_1);
                });

            // Shares the audit shape of TBX_SITES_URBANISME_ST3_H: nullable ST4_UTILC, required
            // ST4_UTILM and four required stamp ints. ST4_ST3 is a nullable int without a foreign
            // key. The two GEN code columns are 20-character non-Unicode strings, each indexed
            // later.
            migrationBuilder.CreateTable(
                name: "TBX_SITES_URBANISME_ST4_H",
                columns: table => new
                {
                    ST4_KEY_1 = table.Column<int>(nullable: false),
                    ST4_NIVEAU = table.Column<int>(nullable: false),
                    ST4_NOMBATIMENT = table.Column<string>(unicode: false, maxLength: 4, nullable: true),
                    ST4_CODE_POSTAL = table.Column<string>(unicode: false, maxLength: 5, nullable: true),
                    ST4_COMMUNE = table.Column<string>(unicode: false, maxLength: 33, nullable: true),
                    ST4_ST3 = table.Column<int>(nullable: true),
                    ST4_UTILC = table.Column<string>(unicode: false, maxLength: 30, nullable: true),
                    ST4_DATECRE = table.Column<int>(nullable: false),
                    ST4_HEURECRE = table.Column<int>(nullable: false),
                    ST4_UTILM = table.Column<string>(unicode: false, maxLength: 30, nullable: false),
                    ST4_DATECRM = table.Column<int>(nullable: false),
                    ST4_HEURECRM = table.Column<int>(nullable: false),
                    ST4_GEN_CD_PST_EXP_ID_5 = table.Column<string>(unicode: false, maxLength: 20, nullable: true),
                    ST4_GEN_CD_PST_CMM_ID_1 = table.Column<string>(unicode: false, maxLength: 20, nullable: true)
                },
                constraints: table =>
                {
                    // Key constraint on ST4_KEY_1.
                    table.PrimaryKey("PK_TBX_SITES_URBANISME_ST4_H", x => x.ST4_KEY_1);
                });

            // DST_CLB_MC_7 is required and holds up to 5 characters, with no default given in this
            // call, so inserts have to provide it. DST_DEM_TYPE_ID_1 and DST_FAMILLE are nullable
            // and each gets its own index later.
            migrationBuilder.CreateTable(
                name: "TBX_STATUT_DEMANDE",
                columns: table => new
                {
                    DST_KEY_1 = table.Column<int>(nullable: false),
                    DST_CLB_MC_7 = table.Column<string>(maxLength: 5, nullable: false),
                    DST_CODE = table.Column<string>(maxLength: 50, nullable: false),
                    DST_DESIGNATION = table.Column<string>(maxLength: 100, nullable: true),
                    DST_ORDRE = table.Column<int>(nullable: false),
                    DST_DEM_TYPE_ID_1 = table.Column<int>(nullable: true),
                    DST_FAMILLE = table.Column<bool>(nullable: true)
                },
                constraints: table =>
                {
                    // Key on DST_KEY_1; DST_CODE is not unique, so two statuses may share a code.
                    table.PrimaryKey("PK_TBX_STATUT_DEMANDE", x => x.DST_KEY_1);
                });

            // Same shape as TBX_STATUT_DEMANDE without the CLB_MC column: code, designation,
            // order, an optional type id and an optional flag.
            migrationBuilder.CreateTable(
                name: "TBX_TYPE_ACTION",
                columns: table => new
                {
                    TYA_KEY_1 = table.Column<int>(nullable: false),
                    TYA_CODE = table.Column<string>(maxLength: 50, nullable: false),
                    TYA_DESIGNATION = table.Column<string>(maxLength: 100, nullable: true),
                    TYA_ORDRE = table.Column<int>(nullable: false),
                    TYA_DEM_TYPE_ID_1 = table.Column<int>(nullable: true),
                    TYA_FAMILLE = table.Column<bool>(nullable: true)
                },
                constraints: table =>
                {
                    // Key on TYA_KEY_1; the index set added later repeats the one of
                    // TBX_STATUT_DEMANDE.
                    table.PrimaryKey("PK_TBX_TYPE_ACTION", x => x.TYA_KEY_1);
                });

            // Second intervenant table, with the same columns as TBX_INTERVENANT except for some
            // numbered suffixes and ITV_IMAGE, which is an int here instead of a string. It is
            // created after TBX_CENTRE_COUT_H and TBK_METIERS because both foreign keys below
            // point at them.
            migrationBuilder.CreateTable(
                name: "TBK_INTERVENANT_H",
                columns: table => new
                {
                    ITV_KEY_1 = table.Column<int>(nullable: false),
                    ITV_CLB_MC_10 = table.Column<string>(maxLength: 5, nullable: false),
                    ITV_CODE = table.Column<string>(maxLength: 15, nullable: false),
                    ITV_GTR_CODE_ID_7 = table.Column<string>(maxLength: 8, nullable: false),
                    ITV_UTILC = table.Column<string>(maxLength: 30, nullable: false),
                    ITV_DATECRE = table.Column<int>(nullable: false),
                    ITV_HEURECRE = table.Column<int>(nullable: false),
                    ITV_UTILM = table.Column<string>(maxLength: 30, nullable: false),
                    ITV_DATECRM = table.Column<int>(nullable: false),
                    ITV_HEURECRM = table.Column<int>(nullable: false),
                    ITV_IMAGE = table.Column<int>(nullable: true),
                    ITV_TIN_CODE_1 = table.Column<string>(maxLength: 8, nullable: false),
                    ITV_CEN_KEY_3 = table.Column<int>(nullable: true),
                    ITV_AP_BIP_1 = table.Column<string>(unicode: false, maxLength: 20, nullable: true),
                    ITV_AP_BIP_IND = table.Column<string>(unicode: false, maxLength: 1, nullable: true),
                    ITV_AP_SIREP_1 = table.Column<string>(nullable: true),
                    ITV_AP_SIREP_2 = table.Column<string>(nullable: true),
                    ITV_AP_SIREP_3 = table.Column<string>(nullable: true),
                    ITV_AP_SIREP_4 = table.Column<string>(nullable: true),
                    ITV_AP_GMAO_1 = table.Column<string>(unicode: false, maxLength: 10, nullable: true),
                    ITV_AP_GMAO_2 = table.Column<string>(unicode: false, maxLength: 10, nullable: true),
                    ITV_AP_GMAO_3 = table.Column<string>(unicode: false, maxLength: 10, nullable: true),
                    ITV_AP_GMAO_4 = table.Column<string>(unicode: false, maxLength: 10, nullable: true),
                    ITV_QTE_1 = table.Column<decimal>(type: "decimal(18, 2)", nullable: true),
                    ITV_QTE_2 = table.Column<decimal>(type: "decimal(18, 2)", nullable: true),
                    ITV_QTE_3 = table.Column<decimal>(type: "decimal(18, 2)", nullable: true),
                    ITV_QTE_4 = table.Column<decimal>(type: "decimal(18, 2)", nullable: true),
                    ITV_QTE_5 = table.Column<decimal>(type: "decimal(18, 2)", nullable: true),
                    ITV_MET_CODE_1 = table.Column<string>(maxLength: 8, nullable: true),
                    ITV_DATE_DEBUT = table.Column<DateTime>(type: "date", nullable: true),
                    ITV_DATE_FIN = table.Column<DateTime>(type: "date", nullable: true),
                    ITV_LIMITPOS_DEP_CODE_8 = table.Column<string>(maxLength: 30, nullable: true),
                    ITV_LIMITPOS_DEP_CODE_7 = table.Column<string>(maxLength: 30, nullable: true),
                    ITV_GEN_CODE_ID_1 = table.Column<string>(unicode: false, maxLength: 20, nullable: true)
                },
                constraints: table =>
                {
                    // ITV_KEY_1 is the principal column for three foreign keys created later in
                    // Up: from TBK_GESTIONNAIRE, TBT_TRAVAIL and TBX_ROLE_PARCOURS.
                    table.PrimaryKey("PK_TBK_INTERVENANT_H", x => x.ITV_KEY_1);
                    // ITV_CEN_KEY_3 is nullable, so a row with null skips the check, and a
                    // non-null value must match a CEN_KEY_1. Restrict makes deleting a cost-centre
                    // row fail while any intervenant still points at it, rather than nulling or
                    // deleting the dependents.
                    table.ForeignKey(
                        name: "FK_TBK_INTERVENANT_H_TBK_CENTRE_COUT_H",
                        column: x => x.ITV_CEN_KEY_3,
                        principalTable: "TBX_CENTRE_COUT_H",
                        principalColumn: "CEN_KEY_1",
                        onDelete: ReferentialAction.Restrict);
                    // A non-null ITV_MET_CODE_1 must equal a MET_STR_50 in TBK_METIERS. The column
                    // here holds at most 8 characters against 50 there, so only TBK_METIERS rows
                    // whose MET_STR_50 is 8 characters or shorter can be referenced. Restrict
                    // blocks deleting a referenced metier row.
                    table.ForeignKey(
                        name: "FK_TBX_INTERVENANT_2_TBK_METIERS",
                        column: x => x.ITV_MET_CODE_1,
                        principalTable: "TBK_METIERS",
                        principalColumn: "MET_STR_50",
                        onDelete: ReferentialAction.Restrict);
                });

            // Manager table tied to TBX_INTERVENANT through GES_ITV_KEY_1, which is required, so
            // every row needs an existing intervenant at insert. GES_DEM_ADRESSE_COURRIEL is a
            // required byte, while the banner ints and mail flags are optional. GET_CODE_ID breaks
            // the GES_ prefix but is an ordinary column of this table.
            migrationBuilder.CreateTable(
                name: "TBX_GESTIONNAIRE",
                columns: table => new
                {
                    GES_KEY_1 = table.Column<int>(nullable: false),
                    GES_CLB_MC_7 = table.Column<string>(maxLength: 5, nullable: false),
                    GES_CODE = table.Column<string>(maxLength: 15, nullable: false),
                    GES_GTR_CODE_ID_3 = table.Column<string>(maxLength: 8, nullable: false),
                    GES_UTILC = table.Column<string>(maxLength: 30, nullable: false),
                    GES_DATECRE = table.Column<int>(nullable: false),
                    GES_HEURECRE = table.Column<int>(nullable: false),
                    GES_UTILM = table.Column<string>(maxLength: 30, nullable: false),
                    GES_DATECRM = table.Column<int>(nullable: false),
                    GES_HEURECRM = table.Column<int>(nullable: false),
                    GES_IMAGE = table.Column<int>(nullable: true),
                    GES_ITV_KEY_1 = table.Column<int>(nullable: false),
                    GES_MEL_CODE_17 = table.Column<string>(maxLength: 75, nullable: true),
                    GES_BGE_CODE_2 = table.Column<string>(maxLength: 8, nullable: true),
                    GES_DEM_ADRESSE_COURRIEL = table.Column<byte>(nullable: false),
                    GES_BANNIERE_SUPERIEURE = table.Column<int>(nullable: true),
                    GES_BANNIERE_INFERIEURE = table.Column<int>(nullable: true),
                    GES_ENVOI_COURRIEL_DEM_PRIORITAIRE = table.Column<bool>(nullable: true),
                    GES_ENVOI_COURRIEL_DEM_TOUTES = table.Column<bool>(nullable: true),
                    GES_ESP_CODE_1 = table.Column<string>(maxLength: 8, nullable: true),
                    GES_MCF_CODE_1 = table.Column<string>(maxLength: 10, nullable: true),
                    GES_MSG_BIENVENUE_KEY_1 = table.Column<int>(nullable: true),
                    GES_CEQ_CODE_ID = table.Column<string>(maxLength: 8, nullable: true),
                    GES_DOSSIER = table.Column<string>(nullable: true),
                    GES_FICHIER = table.Column<string>(nullable: true),
                    GES_CBA_CODE_ID_1 = table.Column<string>(maxLength: 4, nullable: true),
                    GES_BAN_KEY_1 = table.Column<int>(nullable: true),
                    GET_CODE_ID = table.Column<string>(unicode: false, maxLength: 10, nullable: true),
                    GES_GEN_CODE_ID_3 = table.Column<string>(unicode: false, maxLength: 20, nullable: true)
                },
                constraints: table =>
                {
                    // Key constraint named PK_TBX_GESTIONNAIRE_BU; later changes to the key have
                    // to use this name.
                    table.PrimaryKey("PK_TBX_GESTIONNAIRE_BU", x => x.GES_KEY_1);
                    // Restrict on a required column means a TBX_INTERVENANT row cannot be deleted
                    // while a manager references it, and a manager cannot be inserted with a
                    // GES_ITV_KEY_1 that has no intervenant.
                    table.ForeignKey(
                        name: "FK_TBX_GESTIONNAIRE_BU_TBX_INTERVENANT",
                        column: x => x.GES_ITV_KEY_1,
                        principalTable: "TBX_INTERVENANT",
                        principalColumn: "ITV_KEY_1",
                        onDelete: ReferentialAction.Restrict);
                });

            // Operation table. OPR_OPERATION_TYPE_ID_1 is a required int without a foreign key;
            // OPR_OOR_KEY_1 is the optional parent link declared in the constraints below.
            migrationBuilder.CreateTable(
                name: "TBX_OPERATION",
                columns: table => new
                {
                    OPR_KEY_1 = table.Column<int>(nullable: false),
                    OPR_CLB_MC_3 = table.Column<string>(maxLength: 5, nullable: false),
                    OPR_CODE = table.Column<string>(maxLength: 8, nullable: false),
                    OPR_DESIGNATION = table.Column<string>(maxLength: 60, nullable: false),
                    OPR_OOR_KEY_1 = table.Column<int>(nullable: true),
                    OPR_OPERATION_TYPE_ID_1 = table.Column<int>(nullable: false),
                    OPR_UTILC = table.Column<string>(maxLength: 30, nullable: false),
                    OPR_DATECRE = table.Column<int>(nullable: false),
                    OPR_HEURECRE = table.Column<int>(nullable: false),
                    OPR_UTILM = table.Column<string>(maxLength: 30, nullable: false),
                    OPR_DATECRM = table.Column<int>(nullable: false),
                    OPR_HEURECRM = table.Column<int>(nullable: false),
                    OPR_GEN_CODE_ID = table.Column<string>(unicode: false, maxLength: 20, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TBX_OPERATION", x => x.OPR_KEY_1);
                    // OPR_OOR_KEY_1 is nullable, so operations without a parent pass the check; a
                    // non-null value must match OOR_KEY_1 in TBO_OPERATION, and Restrict blocks
                    // deleting that row while operations point at it. The principal table
                    // TBO_OPERATION has to exist in the database when this table is created.
                    table.ForeignKey(
                        name: "FK_TBX_OPERATION_TBO_OPERATIONON",
                        column: x => x.OPR_OOR_KEY_1,
                        principalTable: "TBO_OPERATION",
                        principalColumn: "OOR_KEY_1",
                        onDelete: ReferentialAction.Restrict);
                });

            // Copy of the TBX_GESTIONNAIRE layout for TBK_INTERVENANT_H: the same types and
            // nullability, with different numeric suffixes on some code columns. It has to follow
            // TBK_INTERVENANT_H and precede TBK_EXPERTISE, whose EXP_PERSONNE points at GES_KEY_1.
            migrationBuilder.CreateTable(
                name: "TBK_GESTIONNAIRE",
                columns: table => new
                {
                    GES_KEY_1 = table.Column<int>(nullable: false),
                    GES_CLB_MC_9 = table.Column<string>(maxLength: 5, nullable: false),
                    GES_CODE = table.Column<string>(maxLength: 15, nullable: false),
                    GES_GTR_CODE_ID_5 = table.Column<string>(maxLength: 8, nullable: false),
                    GES_UTILC = table.Column<string>(maxLength: 30, nullable: false),
                    GES_DATECRE = table.Column<int>(nullable: false),
                    GES_HEURECRE = table.Column<int>(nullable: false),
                    GES_UTILM = table.Column<string>(maxLength: 30, nullable: false),
                    GES_DATECRM = table.Column<int>(nullable: false),
                    GES_HEURECRM = table.Column<int>(nullable: false),
                    GES_IMAGE = table.Column<int>(nullable: true),
                    GES_ITV_KEY_1 = table.Column<int>(nullable: false),
                    GES_MEL_CODE_18 = table.Column<string>(maxLength: 75, nullable: true),
                    GES_BGE_CODE_1 = table.Column<string>(maxLength: 8, nullable: true),
                    GES_DEM_ADRESSE_COURRIEL = table.Column<byte>(nullable: false),
                    GES_BANNIERE_SUPERIEURE = table.Column<int>(nullable: true),
                    GES_BANNIERE_INFERIEURE = table.Column<int>(nullable: true),
                    GES_ENVOI_COURRIEL_DEM_PRIORITAIRE = table.Column<bool>(nullable: true),
                    GES_ENVOI_COURRIEL_DEM_TOUTES = table.Column<bool>(nullable: true),
                    GES_ESP_CODE_2 = table.Column<string>(maxLength: 8, nullable: true),
                    GES_MCF_CODE_2 = table.Column<string>(maxLength: 10, nullable: true),
                    GES_MSG_BIENVENUE_KEY_1 = table.Column<int>(nullable: true),
                    GES_CEQ_CODE_ID = table.Column<string>(maxLength: 8, nullable: true),
                    GES_DOSSIER = table.Column<string>(nullable: true),
                    GES_FICHIER = table.Column<string>(nullable: true),
                    GES_CBA_CODE_ID_2 = table.Column<string>(maxLength: 4, nullable: true),
                    GES_BAN_KEY_1 = table.Column<int>(nullable: true),
                    GET_CODE_ID = table.Column<string>(unicode: false, maxLength: 10, nullable: true),
                    GES_GEN_CODE_ID_3 = table.Column<string>(unicode: false, maxLength: 20, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TBK_GESTIONNAIRE", x => x.GES_KEY_1);
                    // Required link: GES_ITV_KEY_1 must name an existing TBK_INTERVENANT_H row,
                    // and Restrict blocks deleting that intervenant while managers reference it.
                    table.ForeignKey(
                        name: "FK_TBK_GESTIONNAIRE_TBK_INTERVENANT_H",
                        column: x => x.GES_ITV_KEY_1,
                        principalTable: "TBK_INTERVENANT_H",
                        principalColumn: "ITV_KEY_1",
                        onDelete: ReferentialAction.Restrict);
                });

            // Work record table. TRA_ITV_KEY_1 is its only foreign key; TRA_ROP_KEY_2 and
            // TRA_CEN_KEY_3 are plain ints. TRA_AVANCEMENT, TRA_NATURE_USER and TRA_VALIDATION are
            // required bytes, 0 to 255. TRA_GTR_CODE_ID_2, TRA_ITV_KEY_1 and TRA_TACHE are columns
            // that TBT_VALIDATION's composite foreign key compares against, so rows here are
            // referenced by those values, not only by TRA_KEY_1.
            migrationBuilder.CreateTable(
                name: "TBT_TRAVAIL",
                columns: table => new
                {
                    TRA_KEY_1 = table.Column<int>(nullable: false),
                    TRA_ROP_KEY_2 = table.Column<int>(nullable: false),
                    TRA_GTR_CODE_ID_2 = table.Column<string>(maxLength: 8, nullable: false),
                    TRA_TACHE = table.Column<int>(nullable: false),
                    TRA_TYPE_PARCOURS_1 = table.Column<int>(nullable: true),
                    TRA_TYPE_PARCOURS_2 = table.Column<int>(nullable: true),
                    TRA_TYPE_PARCOURS_3 = table.Column<int>(nullable: true),
                    TRA_AVANCEMENT = table.Column<byte>(nullable: false),
                    TRA_NATURE_USER = table.Column<byte>(nullable: false),
                    TRA_USER = table.Column<string>(unicode: false, maxLength: 20, nullable: false),
                    TRA_DATEMODIF = table.Column<DateTime>(type: "datetime", nullable: false),
                    TRA_CEN_KEY_3 = table.Column<int>(nullable: true),
                    TRA_EAO_CODE_1 = table.Column<string>(unicode: false, maxLength: 8, nullable: false),
                    TRA_ITV_KEY_1 = table.Column<int>(nullable: false),
                    TRA_QTE_1 = table.Column<decimal>(type: "decimal(18, 2)", nullable: true),
                    TRA_QTE_2 = table.Column<decimal>(type: "decimal(18, 2)", nullable: true),
                    TRA_QTE_3 = table.Column<decimal>(type: "decimal(18, 2)", nullable: true),
                    TRA_QTE_4 = table.Column<decimal>(type: "decimal(18, 2)", nullable: true),
                    TRA_QTE_5 = table.Column<decimal>(type: "decimal(18, 2)", nullable: true),
                    TRA_TPS_REEL = table.Column<decimal>(type: "decimal(18, 2)", nullable: true),
                    TRA_PRIX_REEL = table.Column<decimal>(type: "decimal(18, 2)", nullable: true),
                    TRA_VALIDATION = table.Column<byte>(nullable: false),
                    TRA_COMMENTAIRE = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TBT_TRAVAIL", x => x.TRA_KEY_1);
                    // Required link to TBK_INTERVENANT_H with Restrict: an intervenant that has
                    // work rows cannot be deleted until those rows are removed or pointed at
                    // another intervenant.
                    table.ForeignKey(
                        name: "FK_TBT_TRAVAIL_TBK_INTERVENANT_H",
                        column: x => x.TRA_ITV_KEY_1,
                        principalTable: "TBK_INTERVENANT_H",
                        principalColumn: "ITV_KEY_1",
                        onDelete: ReferentialAction.Restrict);
                });

            // Role table linking a TBK_INTERVENANT_H row, through ROP_TYPE_ORGANISATION, to a
            // TBO_PARCOURS row, through ROP_PAR_KEY_1. Both links are required ints, so each
            // insert needs both parents to exist already. ROP_ORDRE is required and indexed later.
            migrationBuilder.CreateTable(
                name: "TBX_ROLE_PARCOURS",
                columns: table => new
                {
                    ROP_KEY_1 = table.Column<int>(nullable: false),
                    ROP_CLB_MC = table.Column<string>(maxLength: 5, nullable: false),
                    ROP_CODE = table.Column<string>(maxLength: 8, nullable: false),
                    ROP_DESIGNATION = table.Column<string>(maxLength: 200, nullable: false),
                    ROP_TYPE_ORGANISATION = table.Column<int>(nullable: false),
                    ROP_PAR_KEY_1 = table.Column<int>(nullable: false),
                    ROP_ORDRE = table.Column<int>(nullable: false),
                    ROP_UTILC = table.Column<string>(maxLength: 30, nullable: false),
                    ROP_DATECRE = table.Column<int>(nullable: false),
                    ROP_HEURECRE = table.Column<int>(nullable: false),
                    ROP_UTILM = table.Column<string>(maxLength: 30, nullable: false),
                    ROP_DATECRM = table.Column<int>(nullable: false),
                    ROP_HEURECRM = table.Column<int>(nullable: false),
                    ROP_GEN_CODE_ID = table.Column<string>(unicode: false, maxLength: 20, nullable: true)
                },
                constraints: table =>
                {
                    // Key on ROP_KEY_1; ROP_CODE is not unique, so two roles may share a code.
                    table.PrimaryKey("PK_TBX_ROLE_PARCOURS", x => x.ROP_KEY_1);
                    // ROP_TYPE_ORGANISATION must match ITV_KEY_1 in TBK_INTERVENANT_H. The
                    // constraint is named FK_TBX_ROLE_PARCOURS_TBK_PRIMITIVE, and later migrations
                    // that drop or change it have to use that name.
                    table.ForeignKey(
                        name: "FK_TBX_ROLE_PARCOURS_TBK_PRIMITIVE",
                        column: x => x.ROP_TYPE_ORGANISATION,
                        principalTable: "TBK_INTERVENANT_H",
                        principalColumn: "ITV_KEY_1",
                        onDelete: ReferentialAction.Restrict);
                    // ROP_PAR_KEY_1 must match a PAR_KEY_50; with Restrict a route cannot be
                    // deleted while any role still uses it.
                    table.ForeignKey(
                        name: "FK_TBX_ROLE_PARCOURS_TBO_PARCOURS",
                        column: x => x.ROP_PAR_KEY_1,
                        principalTable: "TBO_PARCOURS",
                        principalColumn: "PAR_KEY_50",
                        onDelete: ReferentialAction.Restrict);
                });

            // Expertise table. EXP_VALEUR_JOURNALIERE is a required decimal(18, 2), so a value
            // such as 350 is held as 350.00. EXP_PERSONNE is nullable and is the only foreign key;
            // EXP_SERVICE and EXP_COMPETENCE are nullable ints without one.
            migrationBuilder.CreateTable(
                name: "TBK_EXPERTISE",
                columns: table => new
                {
                    EXP_KEY_1 = table.Column<int>(nullable: false),
                    EXP_CLB_MC = table.Column<string>(maxLength: 5, nullable: false),
                    EXP_CODE = table.Column<string>(maxLength: 10, nullable: false),
                    EXP_DESIGNATION = table.Column<string>(maxLength: 50, nullable: false),
                    EXP_PERSONNE = table.Column<int>(nullable: true),
                    EXP_SERVICE = table.Column<int>(nullable: true),
                    EXP_COMPETENCE = table.Column<int>(nullable: true),
                    EXP_VALEUR_JOURNALIERE = table.Column<decimal>(type: "decimal(18, 2)", nullable: false),
                    EXP_UTILC = table.Column<string>(maxLength: 30, nullable: false),
                    EXP_DATECRE = table.Column<int>(nullable: false),
                    EXP_HEURECRE = table.Column<int>(nullable: false),
                    EXP_UTILM = table.Column<string>(maxLength: 30, nullable: false),
                    EXP_DATECRM = table.Column<int>(nullable: false),
                    EXP_HEURECRM = table.Column<int>(nullable: false),
                    EXP_GTR_CODE_ID = table.Column<string>(unicode: false, maxLength: 8, nullable: true),
                    EXP_TIN_CODE_ID = table.Column<string>(unicode: false, maxLength: 8, nullable: true),
                    EXP_GEN_CODE_ID_4 = table.Column<string>(unicode: false, maxLength: 20, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TBK_EXPERTISE", x => x.EXP_KEY_1);
                    // EXP_PERSONNE points at TBK_GESTIONNAIRE.GES_KEY_1. A null leaves an
                    // expertise without a manager, and Restrict blocks deleting a manager that
                    // still has expertise rows.
                    table.ForeignKey(
                        name: "FK_TBK_EXPERTISE_TBK_GESTIONNAIRE",
                        column: x => x.EXP_PERSONNE,
                        principalTable: "TBK_GESTIONNAIRE",
                        principalColumn: "GES_KEY_1",
                        onDelete: ReferentialAction.Restrict);
                });

            // Validation rows, each tied to one report and, through four columns, to one work row.
            // Besides the typed value pairs of ARR strings, NUM decimals, DAT datetimes and SEN
            // ints, VAL_VALEUR_DE and VAL_VALEUR_A are nullable ints. VAL_OPR_KEY_1 is required
            // and indexed later but has no foreign key. VAL_VALNUMLIB and VAL_VALNUMELI give no
            // column type, so the provider's default decimal type applies.
            migrationBuilder.CreateTable(
                name: "TBT_VALIDATION",
                columns: table => new
                {
                    VAL_KEY_1 = table.Column<int>(nullable: false),
                    VAL_OPR_KEY_1 = table.Column<int>(nullable: false),
                    VAL_TYPE = table.Column<int>(nullable: false),
                    VAL_DATEMODIF = table.Column<DateTime>(type: "datetime", nullable: true),
                    VAL_USER = table.Column<string>(unicode: false, maxLength: 20, nullable: true),
                    VAL_TRA_GTR_CODE_ID = table.Column<string>(maxLength: 8, nullable: false),
                    VAL_TRA_ITV_KEY_1 = table.Column<int>(nullable: false),
                    VAL_TRA_GTR_CODE_ID_3 = table.Column<string>(maxLength: 8, nullable: false),
                    VAL_TRA_TACHE = table.Column<int>(nullable: false),
                    VAL_COMMENTAIRE = table.Column<string>(nullable: true),
                    VAL_RAP_KEY_1 = table.Column<int>(nullable: false),
                    VAL_ITEM = table.Column<int>(nullable: false),
                    VAL_TYPE_CONTROLE = table.Column<int>(nullable: false),
                    VAL_VALEUR_DE = table.Column<int>(nullable: true),
                    VAL_VALEUR_A = table.Column<int>(nullable: true),
                    VAL_VALARRLIB = table.Column<string>(nullable: true),
                    VAL_VALARRELI = table.Column<string>(nullable: true),
                    VAL_VALNUMLIB = table.Column<decimal>(nullable: true),
                    VAL_VALNUMELI = table.Column<decimal>(nullable: true),
                    VAL_VALDATLIB = table.Column<DateTime>(type: "datetime", nullable: true),
                    VAL_VALDATELI = table.Column<DateTime>(type: "datetime", nullable: true),
                    VAL_VALSENLIB = table.Column<int>(nullable: true),
                    VAL_VALSENELI = table.Column<int>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TBT_VALIDATION", x => x.VAL_KEY_1);
                    // VAL_RAP_KEY_1 is required, so each validation must name an existing
                    // TBX_RAPPORT row at insert, and Restrict stops that report from being deleted
                    // while validations remain.
                    table.ForeignKey(
                        name: "FK_TBO_RAPPORT_TBT_VALIDATION",
                        column: x => x.VAL_RAP_KEY_1,
                        principalTable: "TBX_RAPPORT",
                        principalColumn: "RAP_KEY_1",
                        onDelete: ReferentialAction.Restrict);
                    // Composite link: the four VAL_TRA_ columns are matched pairwise, in the order
                    // listed, against the four principal columns of TBT_TRAVAIL. All four
                    // dependent columns are non-null, so every validation must match a work row,
                    // and Restrict blocks deleting a work row that validations still match.
                    table.ForeignKey(
                        name: "FK_TBT_TRAVAIL_TBT_VALIDATION",
                        columns: x => new { x.VAL_TRA_GTR_CODE_ID, x.VAL_TRA_ITV_KEY_1, x.VAL_TRA_GTR_CODE_ID_3, x.VAL_TRA_TACHE },
                        principalTable: "TBT_TRAVAIL",
                        principalColumns: new[] { "TRA_GTR_CODE_ID_2", "TRA_ITV_KEY_1", "TRA_GTR_CODE_ID_2", "TRA_TACHE" },
                        onDelete: ReferentialAction.Restrict);
                });

            // First of the secondary indexes; they all come after the last CreateTable because an
            // index can only be built on a table that already exists. This one lets the database
            // find the work rows of one intervenant, which it has to do before deleting a
            // TBK_INTERVENANT_H row under Restrict.
            migrationBuilder.CreateIndex(
                name: "IX_TBT_TRAVAIL_TRA_ITV_KEY_1",
                table: "TBT_TRAVAIL",
                column: "TRA_ITV_KEY_1");

            // Composite index ordered PLG_GTR_CODE_ID_3, then PLG_DEM_KEY_2, then PLG_EQT_KEY_1. A
            // lookup can seek on it only when it filters on a leading prefix, such as the code
            // alone or the code plus the request, not on PLG_EQT_KEY_1 alone.
            migrationBuilder.CreateIndex(
                name: "IX_TBX_PLANNING_PLG_GTR_CODE_ID_3_PLG_DEM_KEY_2_PLG_EQT_KEY_1",
                table: "TBX_PLANNING",
                columns: new[] { "PLG_GTR_CODE_ID_3", "PLG_DEM_KEY_2", "PLG_EQT_KEY_1" });

            // Five-column index led by the start and end datetimes. A range filter on
            // PLG_DATE_DEBUT can use it; the later columns narrow the seek only when the columns
            // before them are matched by equality.
            migrationBuilder.CreateIndex(
                name: "IX_TBX_PLANNING_PLG_DATE_DEBUT_PLG_DATE_FIN_PLG_FREQUENCE_PLG_EQT_KEY_1_PLG_GTR_CODE_ID_3",
                table: "TBX_PLANNING",
                columns: new[] { "PLG_DATE_DEBUT", "PLG_DATE_FIN", "PLG_FREQUENCE", "PLG_EQT_KEY_1", "PLG_GTR_CODE_ID_3" });

            // Index on the foreign-key column GES_ITV_KEY_1 of TBK_GESTIONNAIRE, searched when a
            // TBK_INTERVENANT_H row is deleted under Restrict.
            migrationBuilder.CreateIndex(
                name: "IX_TBK_GESTIONNAIRE_GES_ITV_KEY_1",
                table: "TBK_GESTIONNAIRE",
                column: "GES_ITV_KEY_1");

            // Index on the nullable ITV_CEN_KEY_3 of TBK_INTERVENANT_H, the column of the
            // cost-centre foreign key.
            migrationBuilder.CreateIndex(
                name: "IX_TBK_INTERVENANT_H_ITV_CEN_KEY_3",
                table: "TBK_INTERVENANT_H",
                column: "ITV_CEN_KEY_3");

            migrationBuilder.CreateIndex(
                name: "IX_TBK_INTERVENANT_H_ITV_MET_CODE_1",
                table: "TBK_INTERVENANT_H",
                column: "ITV_MET_CODE_1");

            // Index names in this block do not follow the columns they cover; IX_SIRE_DATECRE_BU
            // is on CEN_DESIGNATION. Any later migration that drops or renames one of these
            // indexes must use the name as written, not one derived from the column.
            migrationBuilder.CreateIndex(
                name: "IX_SIRE_DATECRE_BU",
                table: "TBX_CENTRE_COUT_H",
                column: "CEN_DESIGNATION");

            migrationBuilder.CreateIndex(
                name: "IX_SIRE_DATECRM_BU",
                table: "TBX_CENTRE_COUT_H",
                column: "CEN_NATURE");

            // Unique index on CEN_KEY_1, the same column as the primary key. Since the key already
            // forbids duplicates, this index rejects no row the key would accept; it gives the
            // column a second, named index that the model marks non-clustered.
            migrationBuilder.CreateIndex(
                name: "IX_SIRE_UTILC_BU",
                table: "TBX_CENTRE_COUT_H",
                column: "CEN_KEY_1",
                unique: true);

            // IX_CLIE_ and IX_CODI_ indexes all sit on TBX_CODIFLIB: two on the int date columns,
            // one unique on the key, and two on CLB_CODE and CLB_LAN.
            migrationBuilder.CreateIndex(
                name: "IX_CLIE_DATECRE_BU",
                table: "TBX_CODIFLIB",
                column: "CLB_DATECRE");

            migrationBuilder.CreateIndex(
                name: "IX_CLIE_DATECRM_BU",
                table: "TBX_CODIFLIB",
                column: "CLB_DATECRM");

            migrationBuilder.CreateIndex(
                name: "IX_CLIE_UTILC_BU",
                table: "TBX_CODIFLIB",
                column: "CLB_KEY_1",
                unique: true);

            // Separate single-column indexes on CLB_CODE and CLB_LAN. A query filtering on both
            // can seek on only one of them at a time, since no composite index covers the pair.
            migrationBuilder.CreateIndex(
                name: "IX_CODI_DATECRE_BU",
                table: "TBX_CODIFLIB",
                column: "CLB_CODE");

            migrationBuilder.CreateIndex(
                name: "IX_CODI_DATECRM_BU",
                table: "TBX_CODIFLIB",
                column: "CLB_LAN");

            // Seven single-column indexes on TBX_EQUIPEMENT_2, one per code or reference column.
            // Their names start with IX_FK, but Up declares no foreign key on this table, so they
            // serve lookups only.
            migrationBuilder.CreateIndex(
                name: "IX_FK_TBX_EQUIPEMENT_BAT_TBK_CATEGORIE_BATIMENT",
                table: "TBX_EQUIPEMENT_2",
                column: "EQT_BAT_CODE_1");

            migrationBuilder.CreateIndex(
                name: "IX_FK_TBX_EQUIPEMENT_EAC_TBK_TYPE_ETAT_VERIFICATION",
                table: "TBX_EQUIPEMENT_2",
                column: "EQT_ETAT_VERIF_1_EAC_CODE_2");

            migrationBuilder.CreateIndex(
                name: "IX_FK_TBX_EQUIPEMENT_EAC_TBK_TYPE_ETAT_VERIFICATION1",
                table: "TBX_EQUIPEMENT_2",
                column: "EQT_ETAT_VERIF_2_EAC_CODE_2");

            migrationBuilder.CreateIndex(
                name: "IX_FK_TBX_EQUIPEMENT_EQS_TBK_ETAT_DU_SERVICE",
                table: "TBX_EQUIPEMENT_2",
                column: "EQT_EQS_CODE_1");

            migrationBuilder.CreateIndex(
                name: "IX_FK_TBX_EQUIPEMENT_TSC_TBK_TYPE_STATUT_CONFORMITE",
                table: "TBX_EQUIPEMENT_2",
                column: "EQT_TSC_CODE_1");

            migrationBuilder.CreateIndex(
                name: "IX_TBX_EQUIPEMENT_FK_TBX_EQUIPEMENT_COT_TBK_TYPE_EQUIPEMENT",
                table: "TBX_EQUIPEMENT_2",
                column: "EQT_COT_CODE_1");

            // Index on the required site reference EQT_SITE_GEO_3_KEY_1, which lets a query fetch
            // all equipment of one site without scanning the table.
            migrationBuilder.CreateIndex(
                name: "IX_TBX_EQUIPEMENT_FK_TBX_EQUIPEMENT_SITES_TBX_SITES_GEOGRAPHIQUES",
                table: "TBX_EQUIPEMENT_2",
                column: "EQT_SITE_GEO_3_KEY_1");

            // Indexes on FAM_DESIGNATION, FAM_NIVEAU and FAM_PDT_CODE_1. FAM_NIVEAU is a byte with
            // at most 256 distinct values, so that index groups many rows under each value.
            migrationBuilder.CreateIndex(
                name: "IX_SIFA_DATECRE_BU",
                table: "TBX_FAMILLE",
                column: "FAM_DESIGNATION");

            migrationBuilder.CreateIndex(
                name: "IX_SIFA_DATECRM_BU",
                table: "TBX_FAMILLE",
                column: "FAM_NIVEAU");

            migrationBuilder.CreateIndex(
                name: "IX_SIFA_DATEMODIF_BU",
                table: "TBX_FAMILLE",
                column: "FAM_PDT_CODE_1");

            // Unique on FAM_KEY_1, matching the primary key of TBX_FAMILLE.
            migrationBuilder.CreateIndex(
                name: "IX_SIFA_UTILC_BU",
                table: "TBX_FAMILLE",
                column: "FAM_KEY_1",
                unique: true);

            // GTR_CODE and GTR_DESIGNATION are indexed separately and neither index is unique, so
            // two GTR rows may share a code.
            migrationBuilder.CreateIndex(
                name: "IX_SIGT_DATECRE_BU",
                table: "TBX_GTR_H",
                column: "GTR_CODE");

            migrationBuilder.CreateIndex(
                name: "IX_SIGT_DATECRM_BU",
                table: "TBX_GTR_H",
                column: "GTR_DESIGNATION");

            migrationBuilder.CreateIndex(
                name: "IX_SIGT_UTILC_BU",
                table: "TBX_GTR_H",
                column: "GTR_KEY_1",
                unique: true);

            // Supports the Restrict check of FK_TBX_GESTIONNAIRE_BU_TBX_INTERVENANT: deleting an
            // intervenant has to search GES_ITV_KEY_1 for referencing rows.
            migrationBuilder.CreateIndex(
                name: "IX_FK_TBX_GESTIONNAIRE_BU_TBX_INTERVENANT",
                table: "TBX_GESTIONNAIRE",
                column: "GES_ITV_KEY_1");

            // IX_SIIN_DATECRE_BU covers ITV_AP_GMAO_1 and IX_SIIN_DATECRM_BU covers
            // ITV_TIN_CODE_1, both columns of TBX_INTERVENANT.
            migrationBuilder.CreateIndex(
                name: "IX_SIIN_DATECRE_BU",
                table: "TBX_INTERVENANT",
                column: "ITV_AP_GMAO_1");

            migrationBuilder.CreateIndex(
                name: "IX_SIIN_DATECRM_BU",
                table: "TBX_INTERVENANT",
                column: "ITV_TIN_CODE_1");

            migrationBuilder.CreateIndex(
                name: "IX_SIIN_UTILC_BU",
                table: "TBX_INTERVENANT",
                column: "ITV_KEY_1",
                unique: true);

            // Index on the nullable parent link OPR_OOR_KEY_1 of TBX_OPERATION, searched when a
            // parent row is deleted under Restrict.
            migrationBuilder.CreateIndex(
                name: "IX_FK_TBX_OPERATION_TBO_OPERATIONON",
                table: "TBX_OPERATION",
                column: "OPR_OOR_KEY_1");

            // Composite index over the two type columns in this order; a filter only on
            // PLA_TYPE_EQUIMENT_OU_GROUPE_D_EQT cannot seek on it.
            migrationBuilder.CreateIndex(
                name: "IX_SIPV_TYPE_EQT_OU_TYPE_GROUPE",
                table: "TBX_PLAN_MAINTENANCE_2",
                columns: new[] { "PLA_TYPE_EQUIMENT_OU_GROUPE_D_EQUIPEMENT", "PLA_TYPE_EQUIMENT_OU_GROUPE_D_EQT" });

            // PLA_COT_CODE_3 first, then PLA_CEQ_CODE_3; a filter on the first alone can use the
            // index, a filter on the second alone cannot.
            migrationBuilder.CreateIndex(
                name: "IX_SIPV_COT_CODE_3_BU",
                table: "TBX_PLAN_MAINTENANCE_2",
                columns: new[] { "PLA_COT_CODE_3", "PLA_CEQ_CODE_3" });

            // IX_SIPV_DATECRE_BU is on PLA_TYPE_PLANIFICATION, IX_SIPV_DATECRM_BU on PLA_GTR_CODE
            // and IX_SIPV_DATEMODIF_BU on the unbounded PLA_SERVICE.
            migrationBuilder.CreateIndex(
                name: "IX_SIPV_DATECRE_BU",
                table: "TBX_PLAN_MAINTENANCE_2",
                column: "PLA_TYPE_PLANIFICATION");

            migrationBuilder.CreateIndex(
                name: "IX_SIPV_DATECRM_BU",
                table: "TBX_PLAN_MAINTENANCE_2",
                column: "PLA_GTR_CODE");

            migrationBuilder.CreateIndex(
                name: "IX_SIPV_DATEMODIF_BU",
                table: "TBX_PLAN_MAINTENANCE_2",
                column: "PLA_SERVICE");

            // Unique on PLA_KEY_1, the primary key column of the plan table.
            migrationBuilder.CreateIndex(
                name: "IX_SIPV_UTILC_BU",
                table: "TBX_PLAN_MAINTENANCE_2",
                column: "PLA_KEY_1",
                unique: true);

            // IX_KSI_QUEL_PLA_BU indexes QUE_TYPE and IX_KSI_QUEL_TYPE_BU indexes QUE_DESIGNATION.
            migrationBuilder.CreateIndex(
                name: "IX_KSI_QUEL_PLA_BU",
                table: "TBX_QUESTIONNAIRE_2",
                column: "QUE_TYPE");

            migrationBuilder.CreateIndex(
                name: "IX_KSI_QUEL_TYPE_BU",
                table: "TBX_QUESTIONNAIRE_2",
                column: "QUE_DESIGNATION");

            migrationBuilder.CreateIndex(
                name: "IX_KSI_QUEL_UTILC_BU",
                table: "TBX_QUESTIONNAIRE_2",
                column: "QUE_KEY_1",
                unique: true);

            // The only secondary index on TBX_RAPPORT, over RAP_RAP_CODE_4; it is not unique, so
            // codes may repeat across reports.
            migrationBuilder.CreateIndex(
                name: "IX_PLMD_EQ_ID_BU",
                table: "TBX_RAPPORT",
                column: "RAP_RAP_CODE_4");

            // Four indexes on TBX_SITES_GEOGRAPHIQUES_H3: SIT_NUMERO, SIT_DESIGNATION,
            // SIT_ST3_KEY_1 and a unique one on SIT_KEY_1. SIT_NUMERO is not unique, so two sites
            // may share a number.
            migrationBuilder.CreateIndex(
                name: "IX_PLMD_DATECRE_BU",
                table: "TBX_SITES_GEOGRAPHIQUES_H3",
                column: "SIT_NUMERO");

            migrationBuilder.CreateIndex(
                name: "IX_PLMD_DATECRM_BU",
                table: "TBX_SITES_GEOGRAPHIQUES_H3",
                column: "SIT_DESIGNATION");

            // Index on SIT_ST3_KEY_1, the required int, so all sites sharing one value can be
            // fetched by a seek.
            migrationBuilder.CreateIndex(
                name: "IX_PLMD_DATEMODIF_BU",
                table: "TBX_SITES_GEOGRAPHIQUES_H3",
                column: "SIT_ST3_KEY_1");

            migrationBuilder.CreateIndex(
                name: "IX_PLMD_UTILC_BU",
                table: "TBX_SITES_GEOGRAPHIQUES_H3",
                column: "SIT_KEY_1",
                unique: true);

            // ST3 indexes cover the GEN code, street name, postal code and commune, each alone. A
            // search by postal code and commune together seeks on one of them and filters on the
            // other.
            migrationBuilder.CreateIndex(
                name: "IX_SIADRS_GEN_ID_BU",
                table: "TBX_SITES_URBANISME_ST3_H",
                column: "ST3_GEN_CODE_ID_1");

            migrationBuilder.CreateIndex(
                name: "IX_SIADRS_DATECRE_BU",
                table: "TBX_SITES_URBANISME_ST3_H",
                column: "ST3_NOMVOIE");

            migrationBuilder.CreateIndex(
                name: "IX_SIADRS_DATECRM_BU",
                table: "TBX_SITES_URBANISME_ST3_H",
                column: "ST3_CODEPOSTAL");

            migrationBuilder.CreateIndex(
                name: "IX_SIADRS_DATEMODIF_BU",
                table: "TBX_SITES_URBANISME_ST3_H",
                column: "ST3_COMMUNE");

            migrationBuilder.CreateIndex(
                name: "IX_SIADRS_UTILC_BU",
                table: "TBX_SITES_URBANISME_ST3_H",
                column: "ST3_KEY_1",
                unique: true);

            // The two GEN code columns of TBX_SITES_URBANISME_ST4_H are indexed separately under
            // IX_SIADR_GEN_ID_BU and IX_SIADR_GEN_CODE_ID_BU.
            migrationBuilder.CreateIndex(
                name: "IX_SIADR_GEN_ID_BU",
                table: "TBX_SITES_URBANISME_ST4_H",
                column: "ST4_GEN_CD_PST_EXP_ID_5");

            migrationBuilder.CreateIndex(
                name: "IX_SIADR_GEN_CODE_ID_BU",
                table: "TBX_SITES_URBANISME_ST4_H",
                column: "ST4_GEN_CD_PST_CMM_ID_1");

            migrationBuilder.CreateIndex(
                name: "IX_SIADR_DATECRE_BU",
                table: "TBX_SITES_URBANISME_ST4_H",
                column: "ST4_NOMBATIMENT");

            migrationBuilder.CreateIndex(
                name: "IX_SIADR_DATECRM_BU",
                table: "TBX_SITES_URBANISME_ST4_H",
                column: "ST4_CODE_POSTAL");

            migrationBuilder.CreateIndex(
                name: "IX_SIADR_DATEMODIF_BU",
                table: "TBX_SITES_URBANISME_ST4_H",
                column: "ST4_COMMUNE");

            migrationBuilder.CreateIndex(
                name: "IX_SIADR_UTILC_BU",
                table: "TBX_SITES_URBANISME_ST4_H",
                column: "ST4_KEY_1",
                unique: true);

            // Index on DST_DEM_TYPE_ID_1, which has no foreign key; statuses with the same type id
            // can be fetched by a seek.
            migrationBuilder.CreateIndex(
                name: "IX_SIEV_DEM_TYPE_ID_BU",
                table: "TBX_STATUT_DEMANDE",
                column: "DST_DEM_TYPE_ID_1");

            migrationBuilder.CreateIndex(
                name: "IX_SIEV_DATECRE_BU",
                table: "TBX_STATUT_DEMANDE",
                column: "DST_CODE");

            migrationBuilder.CreateIndex(
                name: "IX_SIEV_DATECRM_BU",
                table: "TBX_STATUT_DEMANDE",
                column: "DST_DESIGNATION");

            // DST_FAMILLE is a nullable bool, so this index has at most three distinct keys: null,
            // false and true.
            migrationBuilder.CreateIndex(
                name: "IX_SIEV_DATEMODIF_BU",
                table: "TBX_STATUT_DEMANDE",
                column: "DST_FAMILLE");

            migrationBuilder.CreateIndex(
                name: "IX_SIEV_UTILC_BU",
                table: "TBX_STATUT_DEMANDE",
                column: "DST_KEY_1",
                unique: true);

            // TBX_TYPE_ACTION repeats the index set of TBX_STATUT_DEMANDE: type id, code,
            // designation, flag and a unique key index.
            migrationBuilder.CreateIndex(
                name: "IX_SIAC_DEM_TYPE_ID_IX",
                table: "TBX_TYPE_ACTION",
                column: "TYA_DEM_TYPE_ID_1");

            migrationBuilder.CreateIndex(
                name: "IX_SIAC_DATECRE_BU",
                table: "TBX_TYPE_ACTION",
                column: "TYA_CODE");

            migrationBuilder.CreateIndex(
                name: "IX_SIAC_DATECRM_BU",
                table: "TBX_TYPE_ACTION",
                column: "TYA_DESIGNATION");

            // TYA_FAMILLE, like DST_FAMILLE, holds null, false or true, so the index has at most
            // three distinct keys.
            migrationBuilder.CreateIndex(
                name: "IX_SIAC_DATEMODIF_BU",
                table: "TBX_TYPE_ACTION",
                column: "TYA_FAMILLE");

            migrationBuilder.CreateIndex(
                name: "IX_SIAC_UTILC_BU",
                table: "TBX_TYPE_ACTION",
                column: "TYA_KEY_1",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_FK_TBD_INTERVENANT_H_TBD_CENTRE_COUT_H",
                table: "TBK_INTERVENANT_H",
                column: "ITV_CEN_KEY_3");

            migrationBuilder.CreateIndex(
                name: "IX_SIIN_OPER_TYPE_ID_BU",
                table: "TBK_INTERVENANT_H",
                column: "ITV_MET_CODE_1");

            // TBK_EXPERTISE indexes: code, designation, the three code-id columns and a unique key
            // index.
            migrationBuilder.CreateIndex(
                name: "IX_EXPT_DATECRE_BU",
                table: "TBK_EXPERTISE",
                column: "EXP_CODE");

            migrationBuilder.CreateIndex(
                name: "IX_EXPT_DATECRM_BU",
                table: "TBK_EXPERTISE",
                column: "EXP_DESIGNATION");

            migrationBuilder.CreateIndex(
                name: "IX_EXPT_GEN_CODE_ID_BU",
                table: "TBK_EXPERTISE",
                column: "EXP_GEN_CODE_ID_4");

            migrationBuilder.CreateIndex(
                name: "IX_EXPT_GTR_CODE_ID_BU",
                table: "TBK_EXPERTISE",
                column: "EXP_GTR_CODE_ID");

            migrationBuilder.CreateIndex(
                name: "IX_EXPT_TIN_CODE_ID_BU",
                table: "TBK_EXPERTISE",
                column: "EXP_TIN_CODE_ID");

            migrationBuilder.CreateIndex(
                name: "IX_EXPT_UTILC_BU",
                table: "TBK_EXPERTISE",
                column: "EXP_KEY_1",
                unique: true);

            // Index on GES_ITV_KEY_1 of TBK_GESTIONNAIRE, under a name of its own.
            migrationBuilder.CreateIndex(
                name: "IX_FK_TBK_GESTIONNAIRE_BU_TBK_INTERVENANT",
                table: "TBK_GESTIONNAIRE",
                column: "GES_ITV_KEY_1");

            // Index on GET_CODE_ID, a 10-character non-Unicode column of TBK_GESTIONNAIRE.
            migrationBuilder.CreateIndex(
                name: "IX_TBT_INTERVENANT_2_TBT_USER_BU",
                table: "TBK_GESTIONNAIRE",
                column: "GET_CODE_ID");

            // Unique on GES_KEY_1, the primary key column, which is also the principal column of
            // TBK_EXPERTISE's EXP_PERSONNE link.
            migrationBuilder.CreateIndex(
                name: "IX_GEIN_GES_KEY_BU",
                table: "TBK_GESTIONNAIRE",
                column: "GES_KEY_1",
                unique: true);

            // IX_QUES_ indexes cover the three banner ints GES_BAN_KEY_1, GES_BANNIERE_SUPERIEURE
            // and GES_BANNIERE_INFERIEURE, all nullable and without foreign keys.
            migrationBuilder.CreateIndex(
                name: "IX_QUES_DATECRE_BU",
                table: "TBK_GESTIONNAIRE",
                column: "GES_BAN_KEY_1");

            migrationBuilder.CreateIndex(
                name: "IX_QUES_DATEMODIF_BU",
                table: "TBK_GESTIONNAIRE",
                column: "GES_BANNIERE_SUPERIEURE");

            migrationBuilder.CreateIndex(
                name: "IX_QUES_UTILC_BU",
                table: "TBK_GESTIONNAIRE",
                column: "GES_BANNIERE_INFERIEURE");

            migrationBuilder.CreateIndex(
                name: "IX_FK_TBT_TRAVAIL_TBT_INTERVENANT",
                table: "TBT_TRAVAIL",
                column: "TRA_ITV_KEY_1");

            // Unique composite index led by TRA_KEY_1. Because TRA_KEY_1 is already the primary
            // key, no two rows can share this column list either way, so the unique rule rejects
            // nothing the key would accept.
            migrationBuilder.CreateIndex(
                name: "FK_TBT_TRAVAIL_TBT_VALIDATION",
                table: "TBT_TRAVAIL",
                columns: new[] { "TRA_KEY_1", "TRA_GTR_CODE_ID_2", "TRA_ITV_KEY_1", "TRA_GTR_CODE_ID_2", "TRA_TACHE" },
                unique: true);

            // TBX_ROLE_PARCOURS indexes: code, designation, both link columns, the ROP_DATECRE and
            // ROP_DATECRM ints, a unique key index and the order column. The two link columns are
            // the foreign keys of this table, so deleting an intervenant or a route can find
            // referencing roles through them.
            migrationBuilder.CreateIndex(
                name: "IX_PACAIMB_CODE_BU",
                table: "TBX_ROLE_PARCOURS",
                column: "ROP_CODE");

            migrationBuilder.CreateIndex(
                name: "IX_PACAIMB_DESIGNATION_BU",
                table: "TBX_ROLE_PARCOURS",
                column: "ROP_DESIGNATION");

            migrationBuilder.CreateIndex(
                name: "IX_PACAIMB_INTERVENANT_CODE_BU",
                table: "TBX_ROLE_PARCOURS",
                column: "ROP_TYPE_ORGANISATION");

            migrationBuilder.CreateIndex(
                name: "IX_PACAIMB_INTERVENANT_DATECRE_BU",
                table: "TBX_ROLE_PARCOURS",
                column: "ROP_PAR_KEY_1");

            migrationBuilder.CreateIndex(
                name: "IX_PACAIMB_INTERVENANT_DATECRM_BU",
                table: "TBX_ROLE_PARCOURS",
                column: "ROP_DATECRE");

            migrationBuilder.CreateIndex(
                name: "IX_PACAIMB_INTERVENANT_DATEMODIF_BU",
                table: "TBX_ROLE_PARCOURS",
                column: "ROP_DATECRM");

            migrationBuilder.CreateIndex(
                name: "IX_PACAIMB_INTERVENANT_UTILC_BU",
                table: "TBX_ROLE_PARCOURS",
                column: "ROP_KEY_1",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_PACAIMB_ORDRE_BU",
                table: "TBX_ROLE_PARCOURS",
                column: "ROP_ORDRE");

            // Index on VAL_OPR_KEY_1, the required operation id that has no foreign key.
            migrationBuilder.CreateIndex(
                name: "IX_VARR_CLB_BU",
                table: "TBT_VALIDATION",
                column: "VAL_OPR_KEY_1");

            // Index on VAL_RAP_KEY_1, searched when a report is deleted under Restrict.
            migrationBuilder.CreateIndex(
                name: "IX_BANA_DATECRE_BU",
                table: "TBT_VALIDATION",
                column: "VAL_RAP_KEY_1");

            // Single-column index on VAL_TRA_GTR_CODE_ID; the four-column indexes below also start
            // with that column.
            migrationBuilder.CreateIndex(
                name: "IX_BANA_DATECRM_BU",
                table: "TBT_VALIDATION",
                column: "VAL_TRA_GTR_CODE_ID");

            // Four columns in the same order as the composite foreign key to TBT_TRAVAIL, so the
            // check made when a work row is deleted can seek on all four.
            migrationBuilder.CreateIndex(
                name: "IX_BANA_DATEMODIF_BU",
                table: "TBT_VALIDATION",
                columns: new[] { "VAL_TRA_GTR_CODE_ID", "VAL_TRA_ITV_KEY_1", "VAL_TRA_GTR_CODE_ID_3", "VAL_TRA_TACHE" });

            migrationBuilder.CreateIndex(
                name: "IX_TBT_VALIDATION_FK_TBT_VALIDATION_TRA",
                table: "TBT_VALIDATION",
                columns: new[] { "VAL_TRA_GTR_CODE_ID", "VAL_TRA_ITV_KEY_1", "VAL_TRA_GTR_CODE_ID_3", "VAL_TRA_TACHE" });

            // Last step of Up: unique index on VAL_KEY_1, the primary key column of
            // TBT_VALIDATION.
            migrationBuilder.CreateIndex(
                name: "IX_BANA_UTILC_BU",
                table: "TBT_VALIDATION",
                column: "VAL_KEY_1",
                unique: true);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            
        }

        /// <summary>
        /// Describes the EF Core model this migration targets; it changes no schema, since only Up
        /// issues operations. Entities are named by string, and every property, key, index and
        /// table name is spelled out, so the model can be built from these calls alone.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // Stores a ProductVersion annotation on the model; it is metadata only and adds no
            // table, column or index.
            modelBuilder
                .HasAnnotation("ProductVersion", "Developer Edition.202401");

            // Configures the cost-centre entity. The pattern repeats for each entity below:
            // Property gives the CLR type and column type, HasKey sets the key, HasIndex names
            // each index to match one that Up creates, and ToTable fixes the table name.
            modelBuilder.Entity("MyEntityFW.Entities.TBX_CENTRE_COUT_F", b =>
                {
                    b.Property<int>("CEN_KEY_1")
                        .HasColumnType("int");

                    b.Property<string>("CEN_DESIGNATION")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("CEN_NATURE")
                        .HasMaxLength(7)
                        .IsUnicode(false)
                        .HasColumnType("nvarchar(7)");

                    b.HasKey("CEN_KEY_1");

                    b.HasIndex(new[] { "CEN_DESIGNATION" }, "IX_SIRE_DATECRE_BU");

                    b.HasIndex(new[] { "CEN_NATURE" }, "IX_SIRE_DATECRM_BU");

                    // IsUnique makes the model treat the index as unique. SqlServer:Clustered
                    // false is a SQL Server provider annotation that marks the index
                    // non-clustered; other providers ignore it.
                    b.HasIndex(new[] { "CEN_KEY_1" }, "IX_SIRE_UTILC_BU")
                        .IsUnique()
                        .HasAnnotation("SqlServer:Clustered", false);

                    // The entity name ends in _F while the table ends in _H; queries run against
                    // the table named here, whatever the entity is called.
                    b.ToTable("TBX_CENTRE_COUT_H");
                });

            modelBuilder.Entity("MyEntityFW.Entities.TBX_CODIFLIB_F", b =>
                {
                    // Properties are listed alphabetically after the key; the column order of the
                    // table comes from the CreateTable call in Up, not from this list.
                    b.Property<int>("CLB_KEY_1")
                        .HasColumnType("int");

                    // IsRequired makes the string non-nullable in the model; the int stamp
                    // properties below are value types and are non-nullable without it.
                    b.Property<string>("CLB_CODE")
                        .IsRequired()
                        .HasMaxLength(50)
                        .IsUnicode(false)
                        .HasColumnType("nvarchar(50)");

                    b.Property<int>("CLB_DATECRE")
                        .HasColumnType("int");

                    b.Property<int>("CLB_DATECRM")
                        .HasColumnType("int");

                    b.Property<int>("CLB_HEURECRE")
                        .HasColumnType("int");

                    b.Property<int>("CLB_HEURECRM")
                        .HasColumnType("int");

                    b.Property<string>("CLB_LAN")
                        .IsRequired()
                        .HasMaxLength(5)
                        .IsUnicode(false)
                        .HasColumnType("nvarchar(5)");

                    b.Property<string>("CLB_MC")
                        .IsRequired()
                        .HasMaxLength(5)
                        .IsUnicode(false)
                        .HasColumnType("nvarchar(5)");

                    b.Property<string>("CLB_TEXTE")
                        .IsRequired()
                        .HasMaxLength(254)
                        .IsUnicode(false)
                        .HasColumnType("nvarchar(254)");

                    b.Property<string>("CLB_UTILD")
                        .IsRequired()
                        .HasMaxLength(30)
                        .IsUnicode(false)
                        .HasColumnType("nvarchar(30)");

                    b.Property<string>("CLB_UTILM")
                        .IsRequired()
                        .HasMaxLength(30)
                        .IsUnicode(false)
                        .HasColumnType("nvarchar(30)");

                    b.HasKey("CLB_KEY_1");

                    b.HasIndex(new[] { "CLB_DATECRE" }, "IX_CLIE_DATECRE_BU");

                    b.HasIndex(new[] { "CLB_DATECRM" }, "IX_CLIE_DATECRM_BU");

                    b.HasIndex(new[] { "CLB_KEY_1" }, "IX_CLIE_UTILC_BU")
                        .IsUnique()
                        .HasAnnotation("SqlServer:Clustered", false);

                    b.HasIndex(new[] { "CLB_CODE" }, "IX_CODI_DATECRE_BU");

                    b.HasIndex(new[] { "CLB_LAN" }, "IX_CODI_DATECRM_BU");

                    b.ToTable("TBX_CODIFLIB");
                });

            modelBuilder.Entity("MyEntityFW.Entities.TBX_EQUIPEMENT_2_F", b =>
                {
                    // ValueGeneratedOnAdd on the key: when a new entity still holds 0 in
                    // EQT_KEY_1, EF leaves the column out of the INSERT and reads the stored value
                    // back, so two new entities are not both sent with key 0.
                    b.Property<int>("EQT_KEY_1")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    b.Property<string>("EQT_BAT_CODE_1")
                        .HasMaxLength(5)
                        .HasColumnType("nvarchar(5)");

                    // Required string with ValueGeneratedOnAdd and a model default. A new entity
                    // whose EQT_CLB_MC_3 is still null is inserted without the column and EF reads
                    // back what the row holds; a non-null value is sent as given.
                    b.Property<string>("EQT_CLB_MC_3")
                        .IsRequired()
                        .ValueGeneratedOnAdd()
                        .HasMaxLength(5)
                        .HasColumnType("nvarchar(5)")
                        .HasDefaultValue("EQTM");

                    b.Property<string>("EQT_COT_CODE_1")
                        .IsRequired()
                        .HasMaxLength(8)
                        .HasColumnType("nvarchar(8)");

                    // The int date part of creation, as in Up.
                    b.Property<int>("EQT_DATECRE")
                        .HasColumnType("int");

                    // The default is the file-time epoch, so a row that was never modified can look
                    // as if it was modified at the epoch.
                    b.Property<DateTime?>("EQT_DATECRM")
                        .IsRequired()
                        .ValueGeneratedOnAdd()
                        .HasColumnType("datetime(7)")
                        .HasDefaultValue(DateTime.FromFileTime(0L));

                    b.Property<DateTime?>("EQT_DATE_GARANTIE")
                        .HasColumnType("date");

                    b.Property<DateTime?>("EQT_DATE_VERIF_1")
                        .HasColumnType("datetime");

                    b.Property<DateTime?>("EQT_DATE_VERIF_2")
                        .HasColumnType("datetime");

                    b.Property<string>("EQT_ETAT_VERIF_1_COMMENTAIRE")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("EQT_ETAT_VERIF_1_EAC_CODE_2")
                        .HasMaxLength(8)
                        .HasColumnType("nvarchar(8)");

                    b.Property<string>("EQT_ETAT_VERIF_2_COMMENTAIRE")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("EQT_ETAT_VERIF_2_EAC_CODE_2")
                        .HasMaxLength(8)
                        .HasColumnType("nvarchar(8)");

                    b.Property<string>("EQT_EQS_CODE_1")
                        .HasMaxLength(1)
                        .HasColumnType("nvarchar(1)");

                    // Model facets for EQT_GEN_CODE_ID: non-Unicode, up to 20 characters, stored
                    // as varchar(20), matching the unicode: false and maxLength 20 given in Up.
                    b.Property<string>("EQT_GEN_CODE_ID")
                        .IsUnicode(false)
                        .HasMaxLength(20)
                        .HasColumnType("varchar(20)");

                    b.Property<string>("EQT_HEURECRE")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("EQT_HEURECRM")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("EQT_IMAGE")
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    b.Property<string>("EQT_INDICE")
                        .HasMaxLength(4)
                        .HasColumnType("nvarchar(4)");

                    b.Property<int?>("EQT_IMPORT_ID")
                        .HasColumnType("int");

                    b.Property<string>("EQT_NUMERO")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    // EQT_NUMERO_INTERNE is also ValueGeneratedOnAdd, so an entity left at 0 has
                    // the column omitted on insert and its value read back afterwards.
                    b.Property<int>("EQT_NUMERO_INTERNE")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    b.Property<byte?>("EQT_STATUT_GARANTIE")
                        .HasColumnType("tinyint");

                    b.Property<int>("EQT_SITE_GEO_3_KEY_1")
                        .HasColumnType("int");

                    b.Property<string>("EQT_TSC_CODE_1")
                        .IsRequired()
                        .HasMaxLength(8)
                        .HasColumnType("nvarchar(8)");

                    b.Property<string>("EQT_USER_VERIF_1")
                        .HasMaxLength(20)
                        .HasColumnType("nvarchar(20)");

                    b.Property<string>("EQT_USER_VERIF_2")
                        .HasMaxLength(20)
                        .HasColumnType("nvarchar(20)");

                    b.Property<byte?>("EQT_WARRANTY_ID")
                        .HasColumnType("tinyint");

                    b.HasKey("EQT_KEY_1");

                    // These index names match the ones Up creates on TBX_EQUIPEMENT_2, one
                    // HasIndex per CreateIndex, with the same single column each.
                    b.HasIndex(new[] { "EQT_BAT_CODE_1" }, "IX_FK_TBX_EQUIPEMENT_BAT_TBK_CATEGORIE_BATIMENT");

                    b.HasIndex(new[] { "EQT_ETAT_VERIF_1_EAC_CODE_2" }, "IX_FK_TBX_EQUIPEMENT_EAC_TBK_TYPE_ETAT_VERIFICATION");

                    b.HasIndex(new[] { "EQT_ETAT_VERIF_2_EAC_CODE_2" }, "IX_FK_TBX_EQUIPEMENT_EAC_TBK_TYPE_ETAT_VERIFICATION1");

                    b.HasIndex(new[] { "EQT_EQS_CODE_1" }, "IX_FK_TBX_EQUIPEMENT_EQS_TBK_ETAT_DU_SERVICE");

                    b.HasIndex(new[] { "EQT_TSC_CODE_1" }, "IX_FK_TBX_EQUIPEMENT_TSC_TBK_TYPE_STATUT_CONFORMITE");

                    b.HasIndex(new[] { "EQT_COT_CODE_1" }, "IX_TBX_EQUIPEMENT_FK_TBX_EQUIPEMENT_COT_TBK_TYPE_EQUIPEMENT");

                    b.HasIndex(new[] { "EQT_SITE_GEO_3_KEY_1" }, "IX_TBX_EQUIPEMENT_FK_TBX_EQUIPEMENT_SITES_TBX_SITES_GEOGRAPHIQUES");

                    b.ToTable("TBX_EQUIPEMENT_2");
                });

            modelBuilder.Entity("MyEntityFW.Entities.TBX_FAMILLE_F", b =>
                {
                    b.Property<int>("FAM_KEY_1")
                        .HasColumnType("int");

                    b.Property<string>("FAM_CODE")
                        .IsRequired()
                        .HasMaxLength(50)
                        .IsUnicode(false)
                        .HasColumnType("nvarchar(50)");

                    b.Property<string>("FAM_DESIGNATION")
                        .HasMaxLength(200)
                        .HasColumnType("nvarchar(200)");

                    b.Property<string>("FAM_FAM_CODE_7")
                        .HasMaxLength(1)
                        .HasColumnType("nvarchar(1)");

                    // byte maps to tinyint, so FAM_NIVEAU ranges from 0 to 255 both in the model
                    // and in the column.
                    b.Property<byte>("FAM_NIVEAU")
                        .HasColumnType("tinyint");

                    b.Property<string>("FAM_PDT_CODE_1")
                        .HasMaxLength(1)
                        .HasColumnType("nvarchar(1)");

                    b.Property<string>("FAM_QUEL_ID")
                        .IsUnicode(false)
                        .HasMaxLength(20)
                        .HasColumnType("varchar(20)");

                    b.HasKey("FAM_KEY_1");

                    b.HasIndex(new[] { "FAM_DESIGNATION" }, "IX_SIFA_DATECRE_BU");

                    b.HasIndex(new[] { "FAM_NIVEAU" }, "IX_SIFA_DATECRM_BU");

                    b.HasIndex(new[] { "FAM_PDT_CODE_1" }, "IX_SIFA_DATEMODIF_BU");

                    b.HasIndex(new[] { "FAM_KEY_1" }, "IX_SIFA_UTILC_BU")
                        .IsUnique()
                        .HasAnnotation("SqlServer:Clustered", false);

                    b.ToTable("TBX_FAMILLE");
                });

            modelBuilder.Entity("MyEntityFW.Entities.TBX_GTR_H_F", b =>
                {
                    // GTR entity: three unbounded strings, GTR_EVR_CODE_ID_1 as varchar(8) and a
                    // required int GTR_NUM.
                    b.Property<int>("GTR_KEY_1")
                        .HasColumnType("int");

                    b.Property<string>("GTR_CODE")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("GTR_DESIGNATION")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("GTR_EVR_CODE_ID_1")
                        .IsUnicode(false)
                        .HasMaxLength(8)
                        .HasColumnType("varchar(8)");

                    b.Property<string>("GTR_MC")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("GTR_NUM")
                        .HasColumnType("int");

                    b.HasKey("GTR_KEY_1");

                    b.HasIndex(new[] { "GTR_CODE" }, "IX_SIGT_DATECRE_BU");

                    b.HasIndex(new[] { "GTR_DESIGNATION" }, "IX_SIGT_DATECRM_BU");

                    b.HasIndex(new[] { "GTR_KEY_1" }, "IX_SIGT_UTILC_BU")
                        .IsUnique()
                        .HasAnnotation("SqlServer:Clustered", false);

                    b.ToTable("TBX_GTR_H");
                });

            // Entity mapped to TBX_INTERVENANT. The Restrict rules below tie TBX_GESTIONNAIRE
            // rows to it.
            modelBuilder.Entity("MyEntityFW.Entities.TBX_INTERVENANT_2_F", b =>
                {
                    // ValueGeneratedOnAdd key: an intervenant created with ITV_KEY_1 left at 0
                    // gets its key assigned on insert and read back into the entity.
                    b.Property<int>("ITV_KEY_1")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    b.Property<string>("ITV_AP_BIP_1")
                        .IsUnicode(false)
                        .HasMaxLength(20)
                        .HasColumnType("nvarchar(20)");

                    b.Property<string>("ITV_AP_BIP_IND")
                        .IsUnicode(false)
                        .HasMaxLength(1)
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ITV_AP_GMAO_1")
                        .IsUnicode(false)
                        .HasMaxLength(10)
                        .HasColumnType("nvarchar(10)");

                    b.Property<string>("ITV_AP_GMAO_2")
                        .IsUnicode(false)
                        .HasMaxLength(10)
                        .HasColumnType("nvarchar(10)");

                    b.Property<string>("ITV_AP_GMAO_3")
                        .IsUnicode(false)
                        .HasMaxLength(10)
                        .HasColumnType("nvarchar(10)");

                    b.Property<string>("ITV_AP_GMAO_4")
                        .IsUnicode(false)
                        .HasMaxLength(10)
                        .HasColumnType("nvarchar(10)");

                    b.Property<string>("ITV_AP_SIREP_1")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ITV_AP_SIREP_2")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ITV_AP_SIREP_3")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ITV_AP_SIREP_4")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int?>("ITV_CEN_KEY_2")
                        .HasColumnType("int");

                    b.Property<int?>("ITV_CEN_KEY_3")
                        .HasColumnType("int");

                    // Required code with a model default: if it is still null on a new entity, the
                    // column is omitted from the INSERT and the stored value is read back.
                    b.Property<string>("ITV_CLB_MC_5")
                        .IsRequired()
                        .ValueGeneratedOnAdd()
                        .HasMaxLength(5)
                        .HasColumnType("nvarchar(5)")
                        .HasDefaultValue("SIIN");

                    b.Property<string>("ITV_CODE")
                        .IsRequired()
                        .HasMaxLength(15)
                        .HasColumnType("nvarchar(15)");

                    // DateTime.FromFileTime returns local time, so the default held in the model
                    // depends on the time zone of the machine that builds it; two machines in
                    // different zones get defaults hours apart. Since the property is non-nullable
                    // and ValueGeneratedOnAdd, an entity still holding default(DateTime) is
                    // inserted without this column.
                    b.Property<DateTime>("ITV_DATECRE")
                        .IsRequired()
                        .ValueGeneratedOnAdd()
                        .HasColumnType("datetime(7)")
                        .HasDefaultValue(DateTime.FromFileTime(0L));

                    b.Property<DateTime>("ITV_DATECRM")
                        .IsRequired()
                        .ValueGeneratedOnAdd()
                        .HasColumnType("datetime(7)")
                        .HasDefaultValue(DateTime.FromFileTime(0L));

                    b.Property<DateTime?>("ITV_DATE_DEBUT")
                        .HasColumnType("date");

                    b.Property<DateTime?>("ITV_DATE_FIN")
                        .HasColumnType("date");

                    b.Property<string>("ITV_GEN_CODE_ID")
                        .IsUnicode(false)
                        .HasMaxLength(20)
                        .HasColumnType("varchar(20)");

                    b.Property<string>("ITV_GTR_CODE_ID_2")
                        .IsRequired()
                        .HasMaxLength(8)
                        .HasColumnType("nvarchar(8)");

                    b.Property<string>("ITV_HEURECRE")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ITV_HEURECRM")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ITV_IMAGE")
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    b.Property<string>("ITV_LIMITPOS_DEP_CODE_10")
                        .HasMaxLength(10)
                        .HasColumnType("nvarchar(10)");

                    b.Property<string>("ITV_LIMITPOS_DEP_CODE_9")
                        .HasMaxLength(9)
                        .HasColumnType("nvarchar(9)");

                    b.Property<string>("ITV_MET_CODE_1")
                        .HasMaxLength(8)
                        .HasColumnType("nvarchar(8)");

                    // decimal(18, 2) keeps two digits after the point, so a quantity set to 2.5 is
                    // read back as 2.50.
                    b.Property<decimal?>("ITV_QTE_1")
                        .HasColumnType("decimal(18, 2)");

                    b.Property<decimal?>("ITV_QTE_2")
                        .HasColumnType("decimal(18, 2)");

                    b.Property<decimal?>("ITV_QTE_3")
                        .HasColumnType("decimal(18, 2)");

                    b.Property<decimal?>("ITV_QTE_4")
                        .HasColumnType("decimal(18, 2)");

                    b.Property<decimal?>("ITV_QTE_5")
                        .HasColumnType("decimal(18, 2)");

                    b.Property<string>("ITV_TIN_CODE_1")
                        .IsRequired()
                        .HasMaxLength(8)
                        .HasColumnType("nvarchar(8)");

                    b.HasKey("ITV_KEY_1");

                    b.HasIndex(new[] { "ITV_MET_CODE_1" }, "IX_FK_TBK_INTERVENANT_H_TBK_METIERS");

                    b.HasIndex(new[] { "ITV_AP_GMAO_1" }, "IX_SIIN_DATECRE_BU");

                    b.HasIndex(new[] { "ITV_TIN_CODE_1" }, "IX_SIIN_DATECRM_BU");

                    b.HasIndex(new[] { "ITV_KEY_1" }, "IX_SIIN_UTILC_BU")
                        .IsUnique()
                        .HasAnnotation("SqlServer:Clustered", false);

                    // Maps the entity to TBX_INTERVENANT, the table Up creates.
                    b.ToTable("TBX_INTERVENANT");
                });

            // Operation entity. OPR_KEY_1 and OPR_CLB_MC_3 are generated on add; the other
            // required strings are non-nullable columns, so the caller sets them before saving or
            // the insert fails.
            modelBuilder.Entity("MyEntityFW.Entities.TBX_OPERATION_6_F", b =>
                {
                    b.Property<int>("OPR_KEY_1")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    b.Property<string>("OPR_CLB_MC_3")
                        .IsRequired()
                        .ValueGeneratedOnAdd()
                        .HasMaxLength(5)
                        .HasColumnType("nvarchar(5)")
                        .HasDefaultValue("OPER");

                    b.Property<string>("OPR_CODE")
                        .IsRequired()
                        .HasMaxLength(8)
                        .HasColumnType("nvarchar(8)");

                    b.Property<string>("OPR_DESIGNATION")
                        .IsRequired()
                        .HasMaxLength(60)
                        .HasColumnType("nvarchar(60)");

                    b.Property<string>("OPR_GEN_CODE_ID")
                        .IsUnicode(false)
                        .HasMaxLength(20)
                        .HasColumnType("varchar(20)");

                    b.Property<string>("OPR_HEURECRE")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("OPR_HEURECRM")
                        .HasColumnType("nvarchar(max)");

                    // Optional int link used by the relationship to TBO_OPERATIONON_F configured
                    // at the end of this method; null means no parent.
                    b.Property<int?>("OPR_OOR_KEY_1")
                        .HasColumnType("int");

                    b.Property<int>("OPR_OPERATION_TYPE_ID_1")
                        .HasColumnType("int");

                    // Required user name, capped at 30 characters.
                    b.Property<string>("OPR_UTILC")
                        .IsRequired()
                        .HasMaxLength(30)
                        .HasColumnType("nvarchar(30)");

                    b.Property<string>("OPR_UTILM")
                        .IsRequired()
                        .HasMaxLength(30)
                        .HasColumnType("nvarchar(30)");

                    b.HasKey("OPR_KEY_1");

                    b.HasIndex(new[] { "OPR_OOR_KEY_1" }, "IX_FK_TBX_OPERATION_TBO_OPERATIONON");

                    b.ToTable("TBX_OPERATION");
                });

            modelBuilder.Entity("MyEntityFW.Entities.TBX_PLAN_MAINTENANCE_2_F", b =>
                {
                    // Plan entity; PLA_KEY_1 is generated on add and PLA_CLB_MC_5 has a model
                    // default, so both can be left unset on a new entity.
                    b.Property<int>("PLA_KEY_1")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    b.Property<int?>("PLA_CEN_KEY_1")
                        .HasColumnType("int");

                    b.Property<string>("PLA_CEQ_CODE_3")
                        .HasMaxLength(8)
                        .HasColumnType("nvarchar(8)");

                    b.Property<string>("PLA_CLB_MC_5")
                        .IsRequired()
                        .ValueGeneratedOnAdd()
                        .HasMaxLength(5)
                        .HasColumnType("nvarchar(5)")
                        .HasDefaultValue("SIPV");

                    b.Property<string>("PLA_CODE")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("nvarchar(50)");

                    b.Property<string>("PLA_COT_CODE_3")
                        .HasMaxLength(8)
                        .HasColumnType("nvarchar(8)");

                    b.Property<int?>("PLA_DATECRE")
                        .HasColumnType("int");

                    b.Property<int?>("PLA_DATECRM")
                        .HasColumnType("int");

                    b.Property<DateTime?>("PLA_DATE_PREMIERE_PLANIFICATION")
                        .HasColumnType("date");

                    // byte over tinyint: PLA_DATE_BASE ranges from 0 to 255.
                    b.Property<byte>("PLA_DATE_BASE")
                        .HasColumnType("tinyint");

                    b.Property<string>("PLA_DESIGNATION")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    b.Property<int?>("PLA_HEURECRE")
                        .HasColumnType("int");

                    b.Property<int?>("PLA_HEURECRM")
                        .HasColumnType("int");

                    b.Property<string>("PLA_OBSERVATION")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("PLA_PLA_CODE")
                        .HasMaxLength(8)
                        .HasColumnType("nvarchar(8)");

                    b.Property<string>("PLA_PRIORITE_ID")
                        .HasMaxLength(8)
                        .HasColumnType("nvarchar(8)");

                    b.Property<string>("PLA_GTR_CODE")
                        .HasMaxLength(8)
                        .HasColumnType("nvarchar(8)");

                    b.Property<string>("PLA_SERVICE")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("PLA_TSC_FME_CODE_3")
                        .IsRequired()
                        .HasMaxLength(8)
                        .HasColumnType("nvarchar(8)");

                    b.Property<sbyte>("PLA_TEMPLATE")
                        .HasColumnType("tinyint");

                    b.Property<int>("PLA_TYPE_EQUIMENT_OU_GROUPE_D_EQUIPEMENT")
                        .HasColumnType("int");

                    b.Property<int>("PLA_TYPE_PLANIFICATION")
                        .HasColumnType("int");

                    b.Property<int>("PLA_TYPE_EQUIMENT_OU_GROUPE_D_EQT")
                        .HasColumnType("int");

                    b.Property<int>("PLA_TYPE_OPERATION")
                        .HasColumnType("int");

                    b.Property<string>("PLA_UTILC")
                        .IsRequired()
                        .HasMaxLength(30)
                        .HasColumnType("nvarchar(30)");

                    b.Property<string>("PLA_UTILM")
                        .HasMaxLength(30)
                        .HasColumnType("nvarchar(30)");

                    b.HasKey("PLA_KEY_1");

                    b.HasIndex(new[] { "PLA_GTR_CODE" }, "IX_SIPV_DATECRM_BU");

                    b.HasIndex(new[] { "PLA_SERVICE" }, "IX_SIPV_DATEMODIF_BU");

                    b.HasIndex(new[] { "PLA_TYPE_PLANIFICATION" }, "IX_SIPV_DATECRE_BU");

                    // Composite index with the same column order as
                    // IX_SIPV_TYPE_EQT_OU_TYPE_GROUPE in Up; the order is part of the index
                    // definition.
                    b.HasIndex(new[] { "PLA_TYPE_EQUIMENT_OU_GROUPE_D_EQUIPEMENT", "PLA_TYPE_EQUIMENT_OU_GROUPE_D_EQT" }, "IX_SIPV_TYPE_EQT_OU_TYPE_GROUPE");

                    b.HasIndex(new[] { "PLA_COT_CODE_3", "PLA_CEQ_CODE_3" }, "IX_SIPV_COT_CODE_3_BU");

                    b.HasIndex(new[] { "PLA_KEY_1" }, "IX_SIPV_UTILC_BU")
                        .IsUnique()
                        .HasAnnotation("SqlServer:Clustered", false);

                    b.ToTable("TBX_PLAN_MAINTENANCE_2");
                });

            modelBuilder.Entity("MyEntityFW.Entities.TBX_PLANNING_F", b =>
                {
                    // Planning entity; PLG_KEY_1 and PLG_CLB_MC_10 are generated on add, so an
                    // entity left at 0 and null has both read back after insert.
                    b.Property<int>("PLG_KEY_1")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    b.Property<string>("PLG_CLB_MC_10")
                        .IsRequired()
                        .ValueGeneratedOnAdd()
                        .HasMaxLength(5)
                        .HasColumnType("nvarchar(5)")
                        .HasDefaultValue("PLAN");

                    b.Property<string>("PLG_CODE")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    b.Property<DateTime>("PLG_DATE_DEBUT")
                        .HasColumnType("datetime(7)");

                    b.Property<DateTime>("PLG_DATE_FIN")
                        .HasColumnType("datetime(7)");

                    b.Property<DateTime?>("PLG_DATE_EXECUTION")
                        .HasColumnType("datetime(7)");

                    b.Property<DateTime?>("PLG_DATE_GENERATION")
                        .HasColumnType("datetime(7)");

                    b.Property<DateTime?>("PLG_DATE_VALIDATION")
                        .HasColumnType("datetime(7)");

                    b.Property<int>("PLG_DATECRE")
                        .HasColumnType("int");

                    b.Property<int>("PLG_DATECRM")
                        .HasColumnType("int");

                    b.Property<int>("PLG_DEM_KEY_2")
                        .HasColumnType("int");

                    b.Property<int>("PLG_EQT_KEY_1")
                        .HasColumnType("int");

                    b.Property<string>("PLG_FREQUENCE")
                        .IsUnicode(false)
                        .HasMaxLength(8)
                        .HasColumnType("varchar(8)");

                    b.Property<string>("PLG_GTR_CODE_ID_3")
                        .IsRequired()
                        .HasMaxLength(8)
                        .HasColumnType("nvarchar(8)");

                    b.Property<int>("PLG_HEURECRE")
                        .HasColumnType("int");

                    b.Property<int>("PLG_HEURECRM")
                        .HasColumnType("int");

                    b.Property<string>("PLG_USER_EXECUTION")
                        .IsUnicode(false)
                        .HasMaxLength(30)
                        .HasColumnType("varchar(30)");

                    b.Property<string>("PLG_USER_GENERATION")
                        .IsUnicode(false)
                        .HasMaxLength(30)
                        .HasColumnType("varchar(30)");

                    b.Property<string>("PLG_USER_VALIDATION")
                        .IsUnicode(false)
                        .HasMaxLength(30)
                        .HasColumnType("varchar(30)");

                    b.Property<string>("PLG_UTILC")
                        .IsRequired()
                        .IsUnicode(false)
                        .HasMaxLength(30)
                        .HasColumnType("varchar(30)");

                    b.Property<string>("PLG_UTILM")
                        .IsRequired()
                        .IsUnicode(false)
                        .HasMaxLength(30)
                        .HasColumnType("varchar(30)");

                    b.HasKey("PLG_KEY_1");

                    // Both composite indexes list their columns in the same order as the
                    // CreateIndex calls in Up. Changing the order here would describe a different
                    // index, so a later model diff would drop and recreate it.
                    b.HasIndex(new[] { "PLG_DATE_DEBUT", "PLG_DATE_FIN", "PLG_FREQUENCE", "PLG_EQT_KEY_1", "PLG_GTR_CODE_ID_3" }, "IX_TBX_PLANNING_PLG_DATE_DEBUT_PLG_DATE_FIN_PLG_FREQUENCE_PLG_EQT_KEY_1_PLG_GTR_CODE_ID_3");

                    b.HasIndex(new[] { "PLG_GTR_CODE_ID_3", "PLG_DEM_KEY_2", "PLG_EQT_KEY_1" }, "IX_TBX_PLANNING_PLG_GTR_CODE_ID_3_PLG_DEM_KEY_2_PLG_EQT_KEY_1");

                    b.ToTable("TBX_PLANNING");
                });

            modelBuilder.Entity("MyEntityFW.Entities.TBX_QUESTIONNAIRE_2_F", b =>
                {
                    b.Property<int>("QUE_KEY_1")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    // QUE_DATE_MODIF is a non-nullable DateTime with no generation setting, so a
                    // new entity left at default(DateTime) is sent with that value rather than
                    // omitted.
                    b.Property<DateTime>("QUE_DATE_MODIF")
                        .HasColumnType("datetime(7)");

                    b.Property<string>("QUE_DESIGNATION")
                        .IsRequired()
                        .HasMaxLength(75)
                        .HasColumnType("nvarchar(75)");

                    b.Property<string>("QUE_NUMERO")
                        .IsRequired()
                        .HasMaxLength(8)
                        .HasColumnType("nvarchar(8)");

                    b.Property<string>("QUE_OBSERVATION")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("QUE_TYPE")
                        .IsUnicode(false)
                        .HasMaxLength(2)
                        .HasColumnType("varchar(2)");

                    b.Property<string>("QUE_USER_MODIF")
                        .IsRequired()
                        .IsUnicode(false)
                        .HasMaxLength(30)
                        .HasColumnType("varchar(30)");

                    b.HasKey("QUE_KEY_1");

                    b.HasIndex(new[] { "QUE_DESIGNATION" }, "IX_KSI_QUEL_TYPE_BU");

                    b.HasIndex(new[] { "QUE_TYPE" }, "IX_KSI_QUEL_PLA_BU");

                    b.HasIndex(new[] { "QUE_KEY_1" }, "IX_KSI_QUEL_UTILC_BU")
                        .IsUnique()
                        .HasAnnotation("SqlServer:Clustered", false);

                    b.ToTable("TBX_QUESTIONNAIRE_2");
                });

            modelBuilder.Entity("MyEntityFW.Entities.TBX_RAPPORT_F", b =>
                {
                    // Unlike keys marked ValueGeneratedOnAdd, RAP_KEY_1 is not marked as
                    // generated, so EF sends whatever key the entity holds, including 0.
                    b.Property<int>("RAP_KEY_1")
                        .HasColumnType("int");

                    b.Property<int>("RAP_DATECRE")
                        .HasColumnType("int");

                    b.Property<int>("RAP_DATECRM")
                        .HasColumnType("int");

                    b.Property<int>("RAP_HEURECRE")
                        .HasColumnType("int");

                    b.Property<int>("RAP_HEURECRM")
                        .HasColumnType("int");

                    b.Property<string>("RAP_RAP_CODE_4")
                        .IsRequired()
                        .HasMaxLength(8)
                        .HasColumnType("nvarchar(8)");

                    b.Property<int>("RAP_TYPE_OPERATION")
                        .HasColumnType("int");

                    b.Property<int?>("RAP_VALEUR_EN_COURS")
                        .HasColumnType("int");

                    b.Property<string>("RAP_UTILC")
                        .IsRequired()
                        .HasMaxLength(30)
                        .HasColumnType("nvarchar(30)");

                    b.Property<string>("RAP_UTILM")
                        .IsRequired()
                        .HasMaxLength(30)
                        .HasColumnType("nvarchar(30)");

                    b.HasKey("RAP_KEY_1");

                    b.HasIndex(new[] { "RAP_RAP_CODE_4" }, "IX_PLMD_EQ_ID_BU");

                    b.ToTable("TBX_RAPPORT");
                });

            // Role entity. ROP_TYPE_ORGANISATION and ROP_PAR_KEY_1 are required ints; their
            // relationships to TKB_INTERVENANT_H_F and TBO_PARCOURS_F are added further down.
            modelBuilder.Entity("MyEntityFW.Entities.TBX_ROLE_PARCOURS_F", b =>
                {
                    b.Property<int>("ROP_KEY_1")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    b.Property<string>("ROP_CLB_MC")
                        .IsRequired()
                        .ValueGeneratedOnAdd()
                        .HasMaxLength(5)
                        .HasColumnType("nvarchar(5)")
                        .HasDefaultValue("SIAD");

                    b.Property<string>("ROP_CODE")
                        .IsRequired()
                        .HasMaxLength(8)
                        .HasColumnType("nvarchar(8)");

                    b.Property<string>("ROP_DESIGNATION")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("nvarchar(200)");

                    b.Property<string>("ROP_GEN_CODE_ID")
                        .IsUnicode(false)
                        .HasMaxLength(20)
                        .HasColumnType("varchar(20)");

                    b.Property<int>("ROP_PAR_KEY_1")
                        .HasColumnType("int");

                    b.Property<int>("ROP_TYPE_ORGANISATION")
                        .HasColumnType("int");

                    b.Property<int>("ROP_ORDRE")
                        .HasColumnType("int");

                    b.Property<int>("ROP_DATECRE")
                        .HasColumnType("int");

                    b.Property<int>("ROP_HEURECRE")
                        .HasColumnType("int");

                    b.Property<int>("ROP_DATECRM")
                        .HasColumnType("int");

                    b.Property<int>("ROP_HEURECRM")
                        .HasColumnType("int");

                    b.Property<string>("ROP_UTILC")
                        .IsRequired()
                        .HasMaxLength(30)
                        .HasColumnType("nvarchar(30)");

                    b.Property<string>("ROP_UTILM")
                        .IsRequired()
                        .HasMaxLength(30)
                        .HasColumnType("nvarchar(30)");

                    b.HasKey("ROP_KEY_1");

                    b.HasIndex(new[] { "ROP_CODE" }, "IX_PACAIMB_CODE_BU");

                    b.HasIndex(new[] { "ROP_DESIGNATION" }, "IX_PACAIMB_DESIGNATION_BU");

                    b.HasIndex(new[] { "ROP_TYPE_ORGANISATION" }, "IX_PACAIMB_INTERVENANT_CODE_BU");

                    b.HasIndex(new[] { "ROP_PAR_KEY_1" }, "IX_PACAIMB_INTERVENANT_DATECRE_BU");

                    b.HasIndex(new[] { "ROP_DATECRE" }, "IX_PACAIMB_INTERVENANT_DATECRM_BU");

                    b.HasIndex(new[] { "ROP_DATECRM" }, "IX_PACAIMB_INTERVENANT_DATEMODIF_BU");

                    b.HasIndex(new[] { "ROP_KEY_1" }, "IX_PACAIMB_INTERVENANT_UTILC_BU")
                        .IsUnique()
                        .HasAnnotation("SqlServer:Clustered", false);

                    b.HasIndex(new[] { "ROP_ORDRE" }, "IX_PACAIMB_ORDRE_BU");

                    b.ToTable("TBX_ROLE_PARCOURS");
                });

            modelBuilder.Entity("MyEntityFW.Entities.TBX_SITES_GEOGRAPHIQUES_H3_F", b =>
                {
                    // Site entity; SIT_KEY_1 and SIT_CLB_MC_3 are generated on add, the latter
                    // with a model default.
                    b.Property<int>("SIT_KEY_1")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    b.Property<string>("SIT_CLB_MC_3")
                        .IsRequired()
                        .ValueGeneratedOnAdd()
                        .HasMaxLength(5)
                        .HasColumnType("nvarchar(5)")
                        .HasDefaultValue("PLMD");

                    b.Property<int?>("SIT_CAT_KEY_1")
                        .HasColumnType("int");

                    b.Property<string>("SIT_DESIGNATION")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("nvarchar(200)");

                    b.Property<string>("SIT_GEN_CODE_ID_7")
                        .IsUnicode(false)
                        .HasMaxLength(20)
                        .HasColumnType("varchar(20)");

                    b.Property<int>("SIT_DATECRE")
                        .HasColumnType("int");

                    b.Property<int>("SIT_DATECRM")
                        .HasColumnType("int");

                    b.Property<int>("SIT_HEURECRE")
                        .HasColumnType("int");

                    b.Property<int>("SIT_HEURECRM")
                        .HasColumnType("int");

                    // decimal(18, 0) keeps whole values only, up to 18 digits, with nothing after
                    // the point.
                    b.Property<decimal?>("SIT_GPS_LATITUDE")
                        .HasColumnType("decimal(18, 0)");

                    b.Property<decimal?>("SIT_GPS_LONGITUDE")
                        .HasColumnType("decimal(18, 0)");

                    b.Property<string>("SIT_NUMERO")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("nvarchar(50)");

                    b.Property<int>("SIT_ST3_KEY_1")
                        .HasColumnType("int");

                    b.Property<string>("SIT_UTILC")
                        .IsUnicode(false)
                        .HasMaxLength(30)
                        .HasColumnType("varchar(30)");

                    b.Property<string>("SIT_UTILM")
                        .IsRequired()
                        .IsUnicode(false)
                        .HasMaxLength(30)
                        .HasColumnType("varchar(30)");

                    b.HasKey("SIT_KEY_1");

                    b.HasIndex(new[] { "SIT_NUMERO" }, "IX_PLMD_DATECRE_BU");

                    b.HasIndex(new[] { "SIT_DESIGNATION" }, "IX_PLMD_DATECRM_BU");

                    b.HasIndex(new[] { "SIT_ST3_KEY_1" }, "IX_PLMD_DATEMODIF_BU");

                    b.HasIndex(new[] { "SIT_KEY_1" }, "IX_PLMD_UTILC_BU")
                        .IsUnique()
                        .HasAnnotation("SqlServer:Clustered", false);

                    b.ToTable("TBX_SITES_GEOGRAPHIQUES_H3");
                });

            modelBuilder.Entity("MyEntityFW.Entities.TBX_SITES_URBANISME_ST3_H_F", b =>
                {
                    // The ST3 key has no generation setting, so callers assign ST3_KEY_1 before
                    // the entity is saved.
                    b.Property<int>("ST3_KEY_1")
                        .HasColumnType("int");

                    b.Property<string>("ST3_BISTERVOIE")
                        .IsUnicode(false)
                        .HasMaxLength(1)
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ST3_CODECOMMUNE")
                        .IsUnicode(false)
                        .HasMaxLength(3)
                        .HasColumnType("nvarchar(3)");

                    b.Property<string>("ST3_CODEPOSTAL")
                        .IsUnicode(false)
                        .HasMaxLength(5)
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ST3_CODERUE")
                        .IsUnicode(false)
                        .HasMaxLength(4)
                        .HasColumnType("nvarchar(4)");

                    b.Property<string>("ST3_CODEVOIE")
                        .IsUnicode(false)
                        .HasMaxLength(4)
                        .HasColumnType("nvarchar(4)");

                    b.Property<string>("ST3_COMMUNE")
                        .HasMaxLength(33)
                        .HasColumnType("nvarchar(33)");

                    b.Property<string>("ST3_COMPLEMENTVOIE")
                        .IsUnicode(false)
                        .HasMaxLength(10)
                        .HasColumnType("nvarchar(10)");

                    b.Property<int>("ST3_DATECRE")
                        .HasColumnType("int");

                    b.Property<int>("ST3_DATECRM")
                        .HasColumnType("int");

                    b.Property<string>("ST3_GEN_CODE_ID_1")
                        .IsUnicode(false)
                        .HasMaxLength(20)
                        .HasColumnType("varchar(20)");

                    b.Property<int>("ST3_HEURECRE")
                        .HasColumnType("int");

                    b.Property<int>("ST3_HEURECRM")
                        .HasColumnType("int");

                    b.Property<int>("ST3_NIVEAU")
                        .HasColumnType("int");

                    b.Property<string>("ST3_NOMVOIE")
                        .HasMaxLength(33)
                        .HasColumnType("nvarchar(33)");

                    b.Property<string>("ST3_NUMEROVOIE")
                        .IsUnicode(false)
                        .HasMaxLength(4)
                        .HasColumnType("nvarchar(4)");

                    b.Property<string>("ST3_PLAN")
                        .IsUnicode(false)
                        .HasMaxLength(15)
                        .HasColumnType("nvarchar(15)");

                    b.Property<int?>("ST3_ST4")
                        .HasColumnType("int");

                    b.Property<int?>("ST3_STADE3ST3")
                        .HasColumnType("int");

                    b.Property<string>("ST3_TYPEVOIE")
                        .IsUnicode(false)
                        .HasMaxLength(4)
                        .HasColumnType("nvarchar(4)");

                    b.Property<string>("ST3_UTILC")
                        .IsUnicode(false)
                        .HasMaxLength(30)
                        .HasColumnType("varchar(30)");

                    b.Property<string>("ST3_UTILM")
                        .IsRequired()
                        .IsUnicode(false)
                        .HasMaxLength(30)
                        .HasColumnType("varchar(30)");

                    b.HasKey("ST3_KEY_1");

                    b.HasIndex(new[] { "ST3_NOMVOIE" }, "IX_SIADRS_DATECRE_BU");

                    b.HasIndex(new[] { "ST3_CODEPOSTAL" }, "IX_SIADRS_DATECRM_BU");

                    b.HasIndex(new[] { "ST3_COMMUNE" }, "IX_SIADRS_DATEMODIF_BU");

                    b.HasIndex(new[] { "ST3_GEN_CODE_ID_1" }, "IX_SIADRS_GEN_ID_BU");

                    b.HasIndex(new[] { "ST3_KEY_1" }, "IX_SIADRS_UTILC_BU")
                        .IsUnique()
                        .HasAnnotation("SqlServer:Clustered", false);

                    b.ToTable("TBX_SITES_URBANISME_ST3_H");
                });

            modelBuilder.Entity("MyEntityFW.Entities.TBX_SITES_URBANISME_ST4_H_F", b =>
                {
                    // The ST4 key has no generation setting either; ST4_ST3 is an optional int
                    // with no relationship configured.
                    b.Property<int>("ST4_KEY_1")
                        .HasColumnType("int");

                    b.Property<string>("ST4_CODE_POSTAL")
                        .IsUnicode(false)
                        .HasMaxLength(5)
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ST4_COMMUNE")
                        .IsUnicode(false)
                        .HasMaxLength(33)
                        .HasColumnType("nvarchar(33)");

                    b.Property<int>("ST4_DATECRE")
                        .HasColumnType("int");

                    b.Property<int>("ST4_DATECRM")
                        .HasColumnType("int");

                    b.Property<string>("ST4_GEN_CD_PST_CMM_ID_1")
                        .IsUnicode(false)
                        .HasMaxLength(20)
                        .HasColumnType("varchar(20)");

                    b.Property<string>("ST4_GEN_CD_PST_EXP_ID_5")
                        .IsUnicode(false)
                        .HasMaxLength(20)
                        .HasColumnType("varchar(20)");

                    b.Property<int>("ST4_HEURECRE")
                        .HasColumnType("int");

                    b.Property<int>("ST4_HEURECRM")
                        .HasColumnType("int");

                    b.Property<int>("ST4_NIVEAU")
                        .HasColumnType("int");

                    b.Property<string>("ST4_NOMBATIMENT")
                        .IsUnicode(false)
                        .HasMaxLength(4)
                        .HasColumnType("nvarchar(4)");

                    b.Property<int?>("ST4_ST3")
                        .HasColumnType("int");

                    b.Property<string>("ST4_UTILC")
                        .IsUnicode(false)
                        .HasMaxLength(30)
                        .HasColumnType("varchar(30)");

                    b.Property<string>("ST4_UTILM")
                        .IsRequired()
                        .IsUnicode(false)
                        .HasMaxLength(30)
                        .HasColumnType("varchar(30)");

                    b.HasKey("ST4_KEY_1");

                    b.HasIndex(new[] { "ST4_NOMBATIMENT" }, "IX_SIADR_DATECRE_BU");

                    b.HasIndex(new[] { "ST4_CODE_POSTAL" }, "IX_SIADR_DATECRM_BU");

                    b.HasIndex(new[] { "ST4_COMMUNE" }, "IX_SIADR_DATEMODIF_BU");

                    b.HasIndex(new[] { "ST4_GEN_CD_PST_EXP_ID_5" }, "IX_SIADR_GEN_ID_BU");

                    b.HasIndex(new[] { "ST4_GEN_CD_PST_CMM_ID_1" }, "IX_SIADR_GEN_CODE_ID_BU");

                    b.HasIndex(new[] { "ST4_KEY_1" }, "IX_SIADR_UTILC_BU")
                        .IsUnique()
                        .HasAnnotation("SqlServer:Clustered", false);

                    b.ToTable("TBX_SITES_URBANISME_ST4_H");
                });

            modelBuilder.Entity("MyEntityFW.Entities.TBX_STATUT_DEMANDE_F", b =>
                {
                    b.Property<int>("DST_KEY_1")
                        .HasColumnType("int");

                    // DST_CLB_MC_7 has a model default and is generated on add; DST_FAMILLE as
                    // bool? over bit holds null, false or true.
                    b.Property<string>("DST_CLB_MC_7")
                        .IsRequired()
                        .ValueGeneratedOnAdd()
                        .HasMaxLength(5)
                        .HasColumnType("nvarchar(5)")
                        .HasDefaultValue("SIEV");

                    b.Property<string>("DST_CODE")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("nvarchar(50)");

                    b.Property<int?>("DST_DEM_TYPE_ID_1")
                        .HasColumnType("int");

                    b.Property<string>("DST_DESIGNATION")
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    b.Property<bool?>("DST_FAMILLE")
                        .HasColumnType("bit");

                    b.Property<int>("DST_ORDRE")
                        .HasColumnType("int");

                    b.HasKey("DST_KEY_1");

                    b.HasIndex(new[] { "DST_DEM_TYPE_ID_1" }, "IX_SIEV_DEM_TYPE_ID_BU");

                    b.HasIndex(new[] { "DST_CODE" }, "IX_SIEV_DATECRE_BU");

                    b.HasIndex(new[] { "DST_DESIGNATION" }, "IX_SIEV_DATECRM_BU");

                    b.HasIndex(new[] { "DST_FAMILLE" }, "IX_SIEV_DATEMODIF_BU");

                    b.HasIndex(new[] { "DST_KEY_1" }, "IX_SIEV_UTILC_BU")
                        .IsUnique()
                        .HasAnnotation("SqlServer:Clustered", false);

                    b.ToTable("TBX_STATUT_DEMANDE");
                });

            modelBuilder.Entity("MyEntityFW.Entities.TBX_TYPE_ACTION_F", b =>
                {
                    // TYA entity: key without generation, required code, optional type id and a
                    // nullable flag, indexed as in Up.
                    b.Property<int>("TYA_KEY_1")
                        .HasColumnType("int");

                    b.Property<string>("TYA_CODE")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("nvarchar(50)");

                    b.Property<int?>("TYA_DEM_TYPE_ID_1")
                        .HasColumnType("int");

                    b.Property<string>("TYA_DESIGNATION")
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    b.Property<bool?>("TYA_FAMILLE")
                        .HasColumnType("bit");

                    b.Property<int>("TYA_ORDRE")
                        .HasColumnType("int");

                    b.HasKey("TYA_KEY_1");

                    b.HasIndex(new[] { "TYA_DEM_TYPE_ID_1" }, "IX_SIAC_DEM_TYPE_ID_IX");

                    b.HasIndex(new[] { "TYA_CODE" }, "IX_SIAC_DATECRE_BU");

                    b.HasIndex(new[] { "TYA_DESIGNATION" }, "IX_SIAC_DATECRM_BU");

                    b.HasIndex(new[] { "TYA_FAMILLE" }, "IX_SIAC_DATEMODIF_BU");

                    b.HasIndex(new[] { "TYA_KEY_1" }, "IX_SIAC_UTILC_BU")
                        .IsUnique()
                        .HasAnnotation("SqlServer:Clustered", false);

                    b.ToTable("TBX_TYPE_ACTION");
                });

            // Entity named TKB_INTERVENANT_H_F, mapped to table TBK_INTERVENANT_H by ToTable
            // below. Relationships that point at it are declared later by this exact name string,
            // so renaming it here requires renaming each HasOne that uses it.
            modelBuilder.Entity("MyEntityFW.Entities.TKB_INTERVENANT_H_F", b =>
                {
                    b.Property<int>("ITV_KEY_1")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    b.Property<string>("ITV_AP_BIP_1")
                        .IsUnicode(false)
                        .HasMaxLength(20)
                        .HasColumnType("nvarchar(20)");

                    b.Property<string>("ITV_AP_BIP_IND")
                        .IsUnicode(false)
                        .HasMaxLength(1)
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ITV_AP_GMAO_1")
                        .IsUnicode(false)
                        .HasMaxLength(10)
                        .HasColumnType("nvarchar(10)");

                    b.Property<string>("ITV_AP_GMAO_2")
                        .IsUnicode(false)
                        .HasMaxLength(10)
                        .HasColumnType("nvarchar(10)");

                    b.Property<string>("ITV_AP_GMAO_3")
                        .IsUnicode(false)
                        .HasMaxLength(10)
                        .HasColumnType("nvarchar(10)");

                    b.Property<string>("ITV_AP_GMAO_4")
                        .IsUnicode(false)
                        .HasMaxLength(10)
                        .HasColumnType("nvarchar(10)");

                    b.Property<string>("ITV_AP_SIREP_1")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ITV_AP_SIREP_2")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ITV_AP_SIREP_3")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ITV_AP_SIREP_4")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int?>("ITV_CEN_KEY_3")
                        .HasColumnType("int");

                    b.Property<string>("ITV_CLB_MC_10")
                        .IsRequired()
                        .ValueGeneratedOnAdd()
                        .HasMaxLength(5)
                        .HasColumnType("nvarchar(5)")
                        .HasDefaultValue("SIIN");

                    b.Property<string>("ITV_CODE")
                        .IsRequired()
                        .HasMaxLength(15)
                        .HasColumnType("nvarchar(15)");

                    b.Property<int>("ITV_DATECRE")
                        .HasColumnType("int");

                    b.Property<int>("ITV_DATECRM")
                        .HasColumnType("int");

                    b.Property<DateTime?>("ITV_DATE_DEBUT")
                        .HasColumnType("date");

                    b.Property<DateTime?>("ITV_DATE_FIN")
                        .HasColumnType("date");

                    b.Property<string>("ITV_GEN_CODE_ID_1")
                        .IsUnicode(false)
                        .HasMaxLength(20)
                        .HasColumnType("varchar(20)");

                    b.Property<string>("ITV_GTR_CODE_ID_7")
                        .IsRequired()
                        .HasMaxLength(8)
                        .HasColumnType("nvarchar(8)");

                    b.Property<int>("ITV_HEURECRE")
                        .HasColumnType("int");

                    b.Property<int>("ITV_HEURECRM")
                        .HasColumnType("int");

                    b.Property<int?>("ITV_IMAGE")
                        .HasColumnType("int");

                    b.Property<string>("ITV_LIMITPOS_DEP_CODE_7")
                        .HasMaxLength(7)
                        .HasColumnType("nvarchar(7)");

                    b.Property<string>("ITV_LIMITPOS_DEP_CODE_8")
                        .HasMaxLength(8)
                        .HasColumnType("nvarchar(8)");

                    b.Property<string>("ITV_MET_CODE_1")
                        .HasMaxLength(8)
                        .HasColumnType("nvarchar(8)");

                    b.Property<decimal?>("ITV_QTE_1")
                        .HasColumnType("decimal(18, 2)");

                    b.Property<decimal?>("ITV_QTE_2")
                        .HasColumnType("decimal(18, 2)");

                    b.Property<decimal?>("ITV_QTE_3")
                        .HasColumnType("decimal(18, 2)");

                    b.Property<decimal?>("ITV_QTE_4")
                        .HasColumnType("decimal(18, 2)");

                    b.Property<decimal?>("ITV_QTE_5")
                        .HasColumnType("decimal(18, 2)");

                    b.Property<string>("ITV_TIN_CODE_1")
                        .IsRequired()
                        .HasMaxLength(8)
                        .HasColumnType("nvarchar(8)");

                    b.HasKey("ITV_KEY_1");

                    // Index on ITV_CEN_KEY_3, the column the optional relationship to
                    // TBX_CENTRE_COUT_F uses.
                    b.HasIndex(new[] { "ITV_CEN_KEY_3" }, "IX_FK_TBD_INTERVENANT_H_TBD_CENTRE_COUT_H");

                    b.HasIndex(new[] { "ITV_MET_CODE_1" }, "IX_SIIN_OPER_TYPE_ID_BU");

                    b.ToTable("TBK_INTERVENANT_H");
                });

            modelBuilder.Entity("MyEntityFW.Entities.TBK_EXPERTISE_F", b =>
                {
                    // Expertise entity with a generated key and an EXP_CLB_MC default of its own.
                    b.Property<int>("EXP_KEY_1")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    b.Property<string>("EXP_CLB_MC")
                        .IsRequired()
                        .ValueGeneratedOnAdd()
                        .HasMaxLength(5)
                        .HasColumnType("nvarchar(5)")
                        .HasDefaultValue("EXPT");

                    b.Property<string>("EXP_CODE")
                        .IsRequired()
                        .HasMaxLength(10)
                        .HasColumnType("nvarchar(10)");

                    b.Property<int>("EXP_COMPETENCE")
                        .HasColumnType("int");

                    b.Property<int>("EXP_DATECRE")
                        .HasColumnType("int");

                    b.Property<int>("EXP_DATECRM")
                        .HasColumnType("int");

                    b.Property<string>("EXP_DESIGNATION")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("nvarchar(50)");

                    b.Property<string>("EXP_GEN_CODE_ID_4")
                        .IsUnicode(false)
                        .HasMaxLength(20)
                        .HasColumnType("varchar(20)");

                    b.Property<string>("EXP_GTR_CODE_ID")
                        .IsUnicode(false)
                        .HasMaxLength(8)
                        .HasColumnType("varchar(8)");

                    b.Property<int>("EXP_HEURECRE")
                        .HasColumnType("int");

                    b.Property<int>("EXP_HEURECRM")
                        .HasColumnType("int");

                    b.Property<int>("EXP_PERSONNE")
                        .HasColumnType("int");

                    b.Property<int>("EXP_SERVICE")
                        .HasColumnType("int");

                    b.Property<string>("EXP_TIN_CODE_ID")
                        .IsUnicode(false)
                        .HasMaxLength(8)
                        .HasColumnType("varchar(8)");

                    // Required decimal(18, 2) value: two digits after the point, up to 16 before.
                    b.Property<decimal>("EXP_VALEUR_JOURNALIERE")
                        .HasColumnType("decimal(18, 2)");

                    b.Property<string>("EXP_UTILC")
                        .IsRequired()
                        .HasMaxLength(30)
                        .HasColumnType("nvarchar(30)");

                    b.Property<string>("EXP_UTILM")
                        .IsRequired()
                        .HasMaxLength(30)
                        .HasColumnType("nvarchar(30)");

                    b.HasKey("EXP_KEY_1");

                    b.HasIndex(new[] { "EXP_CODE" }, "IX_EXPT_DATECRE_BU");

                    b.HasIndex(new[] { "EXP_DESIGNATION" }, "IX_EXPT_DATECRM_BU");

                    b.HasIndex(new[] { "EXP_GEN_CODE_ID_4" }, "IX_EXPT_GEN_CODE_ID_BU");

                    b.HasIndex(new[] { "EXP_GTR_CODE_ID" }, "IX_EXPT_GTR_CODE_ID_BU");

                    b.HasIndex(new[] { "EXP_TIN_CODE_ID" }, "IX_EXPT_TIN_CODE_ID_BU");

                    b.HasIndex(new[] { "EXP_KEY_1" }, "IX_EXPT_UTILC_BU")
                        .IsUnique()
                        .HasAnnotation("SqlServer:Clustered", false);

                    b.ToTable("TBK_EXPERTISE");
                });

            modelBuilder.Entity("MyEntityFW.Entities.TBK_GESTIONNAIRE_F", b =>
                {
                    // Manager entity for TBK_GESTIONNAIRE; GES_ITV_KEY_1 is the required link
                    // whose relationship is set in the next Entity call for this name.
                    b.Property<int>("GES_KEY_1")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    b.Property<int?>("GES_BAN_KEY_1")
                        .HasColumnType("int");

                    b.Property<string>("GES_BGE_CODE_1")
                        .HasMaxLength(8)
                        .HasColumnType("nvarchar(8)");

                    b.Property<string>("GES_CBA_CODE_ID_2")
                        .HasMaxLength(4)
                        .HasColumnType("nvarchar(4)");

                    b.Property<string>("GES_CLB_MC_9")
                        .IsRequired()
                        .ValueGeneratedOnAdd()
                        .HasMaxLength(5)
                        .HasColumnType("nvarchar(5)")
                        .HasDefaultValue("GEIN");

                    b.Property<string>("GES_CODE")
                        .IsRequired()
                        .HasMaxLength(15)
                        .HasColumnType("nvarchar(15)");

                    b.Property<string>("GES_CEQ_CODE_ID")
                        .HasMaxLength(8)
                        .HasColumnType("nvarchar(8)");

                    b.Property<int>("GES_DATECRE")
                        .HasColumnType("int");

                    b.Property<byte>("GES_DEM_ADRESSE_COURRIEL")
                        .HasColumnType("tinyint");

                    b.Property<int>("GES_DATECRM")
                        .HasColumnType("int");

                    b.Property<string>("GES_DOSSIER")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("GES_ESP_CODE_1")
                        .HasMaxLength(8)
                        .HasColumnType("nvarchar(8)");

                    b.Property<int?>("GES_BANNIERE_INFERIEURE")
                        .HasColumnType("int");

                    b.Property<int?>("GES_BANNIERE_SUPERIEURE")
                        .HasColumnType("int");

                    b.Property<bool?>("GES_ENVOI_COURRIEL_DEM_PRIORITAIRE")
                        .HasColumnType("bit");

                    b.Property<bool?>("GES_ENVOI_COURRIEL_DEM_TOUTES")
                        .HasColumnType("bit");

                    b.Property<string>("GES_FICHIER")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("GES_GEN_CODE_ID_3")
                        .IsUnicode(false)
                        .HasMaxLength(20)
                        .HasColumnType("varchar(20)");

                    b.Property<string>("GES_GTR_CODE_ID_5")
                        .IsRequired()
                        .HasMaxLength(8)
                        .HasColumnType("nvarchar(8)");

                    b.Property<string>("GES_HEURECRE")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("GES_HEURECRM")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int?>("GES_IMAGE")
                        .HasColumnType("int");

                    b.Property<int>("GES_ITV_KEY_1")
                        .HasColumnType("int");

                    b.Property<string>("GES_MCF_CODE_2")
                        .HasMaxLength(10)
                        .HasColumnType("nvarchar(10)");

                    b.Property<int?>("GES_MSG_BIENVENUE_KEY_1")
                        .HasColumnType("int");

                    b.Property<string>("GES_MEL_CODE_18")
                        .HasMaxLength(75)
                        .HasColumnType("nvarchar(75)");

                    b.Property<string>("GES_UTILC")
                        .IsRequired()
                        .HasMaxLength(30)
                        .HasColumnType("nvarchar(30)");

                    b.Property<string>("GES_UTILM")
                        .IsRequired()
                        .HasMaxLength(30)
                        .HasColumnType("nvarchar(30)");

                    b.Property<string>("GET_CODE_ID")
                        .IsUnicode(false)
                        .HasMaxLength(10)
                        .HasColumnType("varchar(10)");

                    b.HasKey("GES_KEY_1");

                    b.HasIndex(new[] { "GES_ITV_KEY_1" }, "IX_FK_TBK_GESTIONNAIRE_BU_TBK_INTERVENANT");

                    b.HasIndex(new[] { "GET_CODE_ID" }, "IX_TBT_INTERVENANT_2_TBT_USER_BU");

                    b.HasIndex(new[] { "GES_BAN_KEY_1" }, "IX_QUES_DATECRE_BU");

                    b.HasIndex(new[] { "GES_BANNIERE_SUPERIEURE" }, "IX_QUES_DATEMODIF_BU");

                    b.HasIndex(new[] { "GES_BANNIERE_INFERIEURE" }, "IX_QUES_UTILC_BU");

                    b.HasIndex(new[] { "GES_KEY_1" }, "IX_GEIN_GES_KEY_BU")
                        .IsUnique()
                        .HasAnnotation("SqlServer:Clustered", false);

                    b.ToTable("TBK_GESTIONNAIRE");
                });

            // Second call for the same entity name: EF returns the existing TBK_GESTIONNAIRE_F
            // builder instead of making a new type, so this block only adds the relationship. It
            // comes after TKB_INTERVENANT_H_F is defined, which HasOne refers to by name.
            modelBuilder.Entity("MyEntityFW.Entities.TBK_GESTIONNAIRE_F", b =>
                {
                    // HasOne with a null navigation and WithMany with none gives a relationship
                    // without navigation properties, known only through GES_ITV_KEY_1. IsRequired
                    // makes each manager need an intervenant. Restrict means EF neither deletes
                    // nor nulls managers when their intervenant is deleted; the delete is refused
                    // while they still reference it.
                    b.HasOne("MyEntityFW.Entities.TKB_INTERVENANT_H_F", null)
                        .WithMany()
                        .HasForeignKey("GES_ITV_KEY_1")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();
                });

            // Optional relationship: there is no IsRequired and ITV_CEN_KEY_3 is int?, so an
            // intervenant may have no cost centre.
            modelBuilder.Entity("MyEntityFW.Entities.TKB_INTERVENANT_H_F", b =>
                {
                    b.HasOne("MyEntityFW.Entities.TBX_CENTRE_COUT_F", null)
                        .WithMany()
                        .HasForeignKey("ITV_CEN_KEY_3")
                        .OnDelete(DeleteBehavior.Restrict);
                });

            modelBuilder.Entity("MyEntityFW.Entities.TBT_TRAVAIL_F", b =>
                {
                    // Work entity key generated on add; an entity left at 0 gets its key read back
                    // after insert.
                    b.Property<int>("TRA_KEY_1")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    b.Property<byte>("TRA_AVANCEMENT")
                        .HasColumnType("tinyint");

                    b.Property<string>("TRA_COMMENTAIRE")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int?>("TRA_CEN_KEY_3")
                        .HasColumnType("int");

                    b.Property<string>("TRA_EAO_CODE_1")
                        .IsRequired()
                        .IsUnicode(false)
                        .HasMaxLength(8)
                        .HasColumnType("varchar(8)");

                    b.Property<string>("TRA_GTR_CODE_ID_2")
                        .IsRequired()
                        .HasMaxLength(8)
                        .HasColumnType("nvarchar(8)");

                    b.Property<byte>("TRA_NATURE_USER")
                        .HasColumnType("tinyint");

                    b.Property<decimal?>("TRA_PRIX_REEL")
                        .HasColumnType("decimal(18, 2)");

                    b.Property<decimal?>("TRA_QTE_1")
                        .HasColumnType("decimal(18, 2)");

                    b.Property<decimal?>("TRA_QTE_2")
                        .HasColumnType("decimal(18, 2)");

                    b.Property<decimal?>("TRA_QTE_3")
                        .HasColumnType("decimal(18, 2)");

                    b.Property<decimal?>("TRA_QTE_4")
                        .HasColumnType("decimal(18, 2)");

                    b.Property<decimal?>("TRA_QTE_5")
                        .HasColumnType("decimal(18, 2)");

                    b.Property<int>("TRA_ROP_KEY_2")
                        .HasColumnType("int");

                    b.Property<int>("TRA_TACHE")
                        .HasColumnType("int");

                    b.Property<int>("TRA_TYPE_PARCOURS_1")
                        .HasColumnType("int");

                    b.Property<int>("TRA_TYPE_PARCOURS_2")
                        .HasColumnType("int");

                    b.Property<int>("TRA_TYPE_PARCOURS_3")
                        .HasColumnType("int");

                    b.Property<decimal?>("TRA_TPS_REEL")
                        .HasColumnType("decimal(18, 2)");

                    b.Property<byte>("TRA_VALIDATION")
                        .HasColumnType("tinyint");

                    // TRA_DATEMODIF is a required DateTime with no generation, so the value on the
                    // entity is what gets sent.
                    b.Property<DateTime>("TRA_DATEMODIF")
                        .HasColumnType("datetime(7)");

                    b.Property<int>("TRA_ITV_KEY_1")
                        .HasColumnType("int");

                    b.Property<string>("TRA_USER")
                        .IsRequired()
                        .IsUnicode(false)
                        .HasMaxLength(20)
                        .HasColumnType("varchar(20)");

                    // Primary key on TRA_KEY_1; the alternate key and the unique index below both
                    // start with it.
                    b.HasKey("TRA_KEY_1");

                    // HasAlternateKey adds a second key over these columns. A property that is
                    // part of a key cannot be changed on a tracked entity once it is saved, so
                    // TRA_GTR_CODE_ID_2, TRA_ITV_KEY_1 and TRA_TACHE become read-only after
                    // insert.
                    b.HasAlternateKey("TRA_KEY_1", "TRA_GTR_CODE_ID_2", "TRA_ITV_KEY_1", "TRA_GTR_CODE_ID_2", "TRA_TACHE");

                    b.HasIndex(new[] { "TRA_ITV_KEY_1" }, "IX_FK_TBT_TRAVAIL_TBT_INTERVENANT");

                    b.HasIndex(new[] { "TRA_KEY_1", "TRA_GTR_CODE_ID_2", "TRA_ITV_KEY_1", "TRA_GTR_CODE_ID_2", "TRA_TACHE" }, "FK_TBT_TRAVAIL_TBT_VALIDATION")
                        .IsUnique();

                    b.ToTable("TBT_TRAVAIL");
                });

            modelBuilder.Entity("MyEntityFW.Entities.TBT_VALIDATION_F", b =>
                {
                    // VAL_KEY_1 has no generation setting, so each validation needs its key
                    // assigned by the caller.
                    b.Property<int>("VAL_KEY_1")
                        .HasColumnType("int");

                    b.Property<string>("VAL_COMMENTAIRE")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("VAL_DATEMODIF")
                        .HasColumnType("datetime(7)");

                    b.Property<int>("VAL_ITEM")
                        .HasColumnType("int");

                    b.Property<int>("VAL_OPR_KEY_1")
                        .HasColumnType("int");

                    b.Property<int>("VAL_RAP_KEY_1")
                        .HasColumnType("int");

                    b.Property<int>("VAL_TRA_ITV_KEY_1")
                        .HasColumnType("int");

                    b.Property<int>("VAL_TRA_TACHE")
                        .HasColumnType("int");

                    b.Property<int>("VAL_TYPE")
                        .HasColumnType("int");

                    b.Property<int>("VAL_TYPE_CONTROLE")
                        .HasColumnType("int");

                    b.Property<string>("VAL_VALARRELI")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("VAL_VALARRLIB")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime?>("VAL_VALDATELI")
                        .HasColumnType("datetime");

                    b.Property<DateTime?>("VAL_VALDATLIB")
                        .HasColumnType("datetime");

                    b.Property<decimal?>("VAL_VALNUMELI")
                        .HasColumnType("decimal(18, 0)");

                    b.Property<decimal?>("VAL_VALNUMLIB")
                        .HasColumnType("decimal(18, 0)");

                    b.Property<int?>("VAL_VALSENELI")
                        .HasColumnType("int");

                    b.Property<int?>("VAL_VALSENLIB")
                        .HasColumnType("int");

                    b.Property<int>("VAL_VALEUR_A")
                        .HasColumnType("int");

                    b.Property<int>("VAL_VALEUR_DE")
                        .HasColumnType("int");

                    // Required 8-character code; it is the first column of the composite
                    // relationship to TBT_TRAVAIL_F.
                    b.Property<string>("VAL_TRA_GTR_CODE_ID")
                        .IsRequired()
                        .HasMaxLength(8)
                        .HasColumnType("nvarchar(8)");

                    b.Property<string>("VAL_TRA_GTR_CODE_ID_3")
                        .IsRequired()
                        .HasMaxLength(8)
                        .HasColumnType("nvarchar(8)");

                    b.Property<string>("VAL_USER")
                        .IsUnicode(false)
                        .HasMaxLength(20)
                        .HasColumnType("varchar(20)");

                    b.HasKey("VAL_KEY_1");

                    b.HasIndex(new[] { "VAL_OPR_KEY_1" }, "IX_VARR_CLB_BU");

                    b.HasIndex(new[] { "VAL_RAP_KEY_1" }, "IX_BANA_DATECRE_BU");

                    b.HasIndex(new[] { "VAL_TRA_GTR_CODE_ID" }, "IX_BANA_DATECRM_BU");

                    b.HasIndex(new[] { "VAL_TRA_GTR_CODE_ID", "VAL_TRA_ITV_KEY_1", "VAL_TRA_GTR_CODE_ID_3", "VAL_TRA_TACHE" }, "IX_BANA_DATEMODIF_BU");

                    b.HasIndex(new[] { "VAL_TRA_GTR_CODE_ID", "VAL_TRA_ITV_KEY_1", "VAL_TRA_GTR_CODE_ID_3", "VAL_TRA_TACHE" }, "IX_TBT_VALIDATION_FK_TBT_VALIDATION_TRA");

                    b.HasIndex(new[] { "VAL_KEY_1" }, "IX_BANA_UTILC_BU")
                        .IsUnique()
                        .HasAnnotation("SqlServer:Clustered", false);

                    b.ToTable("TBT_VALIDATION");
                });

            // Reopens TBT_TRAVAIL_F to add its required link to TKB_INTERVENANT_H_F through
            // TRA_ITV_KEY_1, the column indexed by IX_FK_TBT_TRAVAIL_TBT_INTERVENANT.
            modelBuilder.Entity("MyEntityFW.Entities.TBT_TRAVAIL_F", b =>
                {
                    b.HasOne("MyEntityFW.Entities.TKB_INTERVENANT_H_F", null)
                        .WithMany()
                        .HasForeignKey("TRA_ITV_KEY_1")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();
                });

            // Reopens TBT_VALIDATION_F for its two required relationships, one to the report
            // entity and one to the work entity.
            modelBuilder.Entity("MyEntityFW.Entities.TBT_VALIDATION_F", b =>
                {
                    b.HasOne("MyEntityFW.Entities.TBX_RAPPORT_F", null)
                        .WithMany()
                        .HasForeignKey("VAL_RAP_KEY_1")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    // Composite relationship: HasForeignKey and HasPrincipalKey list columns
                    // pairwise in the same order, so VAL_TRA_ITV_KEY_1 pairs with TRA_ITV_KEY_1
                    // and VAL_TRA_TACHE with TRA_TACHE. Restrict keeps EF from deleting or nulling
                    // validations when the work entity is deleted.
                    b.HasOne("MyEntityFW.Entities.TBT_TRAVAIL_F", null)
                        .WithMany()
                        .HasForeignKey("VAL_TRA_GTR_CODE_ID", "VAL_TRA_ITV_KEY_1", "VAL_TRA_GTR_CODE_ID_3", "VAL_TRA_TACHE")
                        .HasPrincipalKey("TRA_GTR_CODE_ID_2", "TRA_ITV_KEY_1", "TRA_GTR_CODE_ID_2", "TRA_TACHE")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();
                });

            // Route entity mapped to TBO_PARCOURS. The application supplies the key.
            modelBuilder.Entity("MyEntityFW.Entities.TBO_PARCOURS_F", b =>
                {
                    // PAR_KEY_50 is the value that TBX_ROLE_PARCOURS_F's ROP_PAR_KEY_1 refers to.
                    b.Property<int>("PAR_KEY_50")
                        .HasColumnType("int");

                    // Date column type, so only the day of PAR_DATE_MAJ is kept.
                    b.Property<DateTime>("PAR_DATE_MAJ")
                        .HasColumnType("date");

                    b.Property<string>("PAR_DESIGNATION")
                        .HasMaxLength(100)
                        .HasColumnType("nvarchar(100)");

                    b.Property<int>("PAR_ORDRE")
                        .HasColumnType("int");

                    b.Property<string>("PAR_STR_50")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("nvarchar(50)");

                    b.HasKey("PAR_KEY_50");

                    b.ToTable("TBO_PARCOURS");
                });

            // Adds the relationships of the role entity now that both TKB_INTERVENANT_H_F and
            // TBO_PARCOURS_F are configured in the model.
            modelBuilder.Entity("MyEntityFW.Entities.TBX_ROLE_PARCOURS_F", b =>
                {
                    // Required link: ROP_TYPE_ORGANISATION must match an intervenant key, and EF
                    // does not cascade deletes to roles.
                    b.HasOne("MyEntityFW.Entities.TKB_INTERVENANT_H_F", null)
                        .WithMany()
                        .HasForeignKey("ROP_TYPE_ORGANISATION")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.HasOne("MyEntityFW.Entities.TBO_PARCOURS_F", null)
                        .WithMany()
                        .HasForeignKey("ROP_PAR_KEY_1")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();
                });

            // Relationship from the expertise entity to the manager entity through EXP_PERSONNE,
            // with Restrict.
            modelBuilder.Entity("MyEntityFW.Entities.TBK_EXPERTISE_F", b =>
                {
                    b.HasOne("MyEntityFW.Entities.TBK_GESTIONNAIRE_F", null)
                        .WithMany()
                        .HasForeignKey("EXP_PERSONNE")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();
                });

            // Required relationship from GES_ITV_KEY_1 to TBX_INTERVENANT_2_F, corresponding to
            // FK_TBX_GESTIONNAIRE_BU_TBX_INTERVENANT in Up.
            modelBuilder.Entity("MyEntityFW.Entities.TBX_GESTIONNAIRE_F", b =>
                {
                    b.HasOne("MyEntityFW.Entities.TBX_INTERVENANT_2_F", null)
                        .WithMany()
                        .HasForeignKey("GES_ITV_KEY_1")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();
                });

            // Optional link from ITV_CEN_KEY_2 to the cost-centre entity; null leaves an
            // intervenant without one.
            modelBuilder.Entity("MyEntityFW.Entities.TBX_INTERVENANT_2_F", b =>
                {
                    b.HasOne("MyEntityFW.Entities.TBX_CENTRE_COUT_F", null)
                        .WithMany()
                        .HasForeignKey("ITV_CEN_KEY_2")
                        .OnDelete(DeleteBehavior.Restrict);
                });

            // Last relationship: the optional parent link OPR_OOR_KEY_1 to TBO_OPERATIONON_F,
            // corresponding to FK_TBX_OPERATION_TBO_OPERATIONON in Up; Restrict keeps EF from
            // deleting or nulling operations when the parent is deleted.
            modelBuilder.Entity("MyEntityFW.Entities.TBX_OPERATION_6_F", b =>
                {
                    b.HasOne("MyEntityFW.Entities.TBO_OPERATIONON_F", null)
                        .WithMany()
                        .HasForeignKey("OPR_OOR_KEY_1")
                        .OnDelete(DeleteBehavior.Restrict);
                });
#pragma warning restore 612, 618
        }
    }
}
