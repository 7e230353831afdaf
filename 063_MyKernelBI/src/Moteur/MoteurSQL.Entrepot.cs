using System;
using System.Collections.Generic;
using System.Linq;
using MyCore.FW.Helper;
using MyDatabase.Interface.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Interface;
using MyKernel.BI.Moteur.MyEnum;

namespace MyKernel.BI.Moteur
{
    /// <summary>
    /// Écriture SQL de l'entrepôt d'un ETL (les écritures de MoteurSQL que 047's SortieETLDatawarehouseBase et
    /// SortieETLParLigne appellent) : la table de destination des
    /// champs (création, suppression, colonnes ajoutées, supprimées ou retypées, clé primaire, index), sa lecture, et
    /// l'insertion, la mise à jour et la suppression d'une ligne, dont les valeurs passent en paramètres (nommés par
    /// ConnexionBaseDeDonnee.GetFormatNomParametre, dans l'ordre des champs). Le noyau n'écrit ni valeur ni filtre dans le
    /// texte d'une requête : les suppressions par valeurs ou par filtre sont refusées.
    /// </summary>
    public sealed partial class MoteurSQL
    {
        private readonly IReadOnlyList<IChampSQL>? _champsEntrepot;
        private readonly ConnexionBaseDeDonnee? _connexionEntrepot;
        private string? _tableEntrepot;

        public MoteurSQL(List<ChampMoteurSQL> champs, ConnexionBaseDeDonnee connexion, IReadOnlyBaseDeDonnee baseDeDonnee, EnumTypeExecution execution)
        {
            _preparation = null!;
            _executionBDDInfoSource = connexion;
            _baseDeDonnee = baseDeDonnee;
            _execution = execution;
            _champsEntrepot = champs.Select(x => x.ChampSource).ToList();
            _connexionEntrepot = connexion;
        }

        private IReadOnlyList<IChampSQL> ChampsEntrepot => _champsEntrepot ?? throw new InvalidOperationException();

        private ConnexionBaseDeDonnee ConnexionEntrepot => _connexionEntrepot ?? throw new InvalidOperationException();

        /// <summary>
        /// Le nom de la table tel que la connexion l'écrit ; une table non nommée est la dernière nommée (un écrivain
        /// d'entrepôt travaille sur une table).
        /// </summary>
        private string Table(string? nomTable)
        {
            if (!string.IsNullOrEmpty(nomTable))
            {
                _tableEntrepot = nomTable;
            }

            return ConnexionEntrepot.FormaterNomTableAvecVariables(_tableEntrepot ?? throw new InvalidOperationException(), _baseDeDonnee, true);
        }

        private string Colonne(string nomSQL) => nomSQL.FormaterAvecDelimiteurs(_executionBDDInfoSource.ReadOnlySyntaxeSQL[EnumSyntaxeSQL.DelimChampG], _executionBDDInfoSource.ReadOnlySyntaxeSQL[EnumSyntaxeSQL.DelimChampD]);

        private string Parametre(int index) => (ConnexionEntrepot.IsOracle ? string.Empty : "@") + string.Format(ConnexionEntrepot.GetFormatNomParametre(), index);

        private string Syntaxe(EnumSyntaxeSQL syntaxe) => _executionBDDInfoSource.ReadOnlySyntaxeSQL.TryGetValue(syntaxe, out string? valeur) && !string.IsNullOrWhiteSpace(valeur) ? " " + valeur : string.Empty;

        private bool IsSQLite => ConnexionEntrepot.ConnexionType.IsSQLite();

        private string TypeSQL(IChampSQL champ) => GetTypeChampBDD(ConnexionEntrepot, champ);

        /// <summary>
        /// Le type de la colonne d'un champ : son type personnalisé, sinon celui de son type (agrégé) dans le dialecte de
        /// la connexion ; un texte sans taille a 255 caractères.
        /// </summary>
        public static string GetTypeChampBDD(ConnexionBaseDeDonnee connexion, IChampSQL champ)
        {
            if (champ.IsTypePersonnalised && !string.IsNullOrWhiteSpace(champ.TypePersonnalised))
            {
                return champ.TypePersonnalised;
            }

            switch (champ.TypeAvecAgregation)
            {
                case EnumChamp.Entier:
                    return connexion.IsOracle ? "NUMBER(10)" : "INTEGER";
                case EnumChamp.Decimal:
                    return connexion.IsOracle ? "NUMBER(28,10)" : "DECIMAL(28,10)";
                case EnumChamp.Date:
                    return "DATE";
                case EnumChamp.Heure:
                    return connexion.IsOracle ? "TIMESTAMP" : "TIME";
                case EnumChamp.DateHeure:
                    return connexion.IsSQLServer ? "DATETIME2" : connexion.IsMySQL || connexion.IsMariaDB ? "DATETIME" : "TIMESTAMP";
                case EnumChamp.Booleen:
                    // Firebird reçoit ses booléens en texte (SortieETLDatawarehouseBase.AjouterParametreCommande).
                    return connexion.IsSQLServer ? "BIT" : connexion.IsOracle ? "NUMBER(1)" : connexion.IsFirebird || connexion.IsInterbase ? "VARCHAR(5)" : "BOOLEAN";
                default:
                    int taille = champ.Taille > 0 ? champ.Taille : 255;
                    return (connexion.IsOracle ? "VARCHAR2(" : "VARCHAR(") + taille + ")";
            }
        }

        private string DefinitionColonne(IChampSQL champ) => Colonne(champ.NomSQL) + " " + TypeSQL(champ) + (champ.IsClePrimaire ? " NOT NULL" : string.Empty);

        private IEnumerable<IChampSQL> ClesPrimaires => ChampsEntrepot.Where(x => x.IsClePrimaire);

        /// <summary>
        /// Les colonnes des champs, dans leur ordre ; SQLite, qui n'ajoute pas de clé à une table faite, la reçoit ici.
        /// </summary>
        public string GenererCREATE(string nomTable)
        {
            string colonnes = string.Join(", ", ChampsEntrepot.Select(DefinitionColonne));
            if (IsSQLite && ClesPrimaires.Any())
            {
                colonnes += ", PRIMARY KEY (" + string.Join(", ", ClesPrimaires.Select(x => Colonne(x.NomSQL))) + ")";
            }

            return "CREATE TABLE " + Table(nomTable) + " (" + colonnes + ")" + Syntaxe(EnumSyntaxeSQL.ParametreCreateTable);
        }

        public string GenererDROP(string nomTable) => "DROP TABLE " + Table(nomTable) + Syntaxe(EnumSyntaxeSQL.ParametreDropTable);

        public string Generer_ALTER_TABLE_Ajout(string nomTable, IChampSQL champ) => "ALTER TABLE " + Table(nomTable) + " ADD " + DefinitionColonne(champ);

        public string Generer_ALTER_TABLE_Suppression(string nomTable, string nomColonne)
        {
            bool isFirebird = ConnexionEntrepot.IsFirebird || ConnexionEntrepot.IsInterbase;
            return "ALTER TABLE " + Table(nomTable) + (isFirebird ? " DROP " : " DROP COLUMN ") + Colonne(nomColonne);
        }

        /// <summary>
        /// Le retypage d'une colonne par la clause de la connexion (GetALTER_COLUMN), dont Oracle ouvre la parenthèse.
        /// </summary>
        public string Generer_ALTER_TABLE_Type(string nomTable, IChampSQL champ)
        {
            string clause = ConnexionEntrepot.GetALTER_COLUMN(Colonne(champ.NomSQL), TypeSQL(champ));
            return "ALTER TABLE " + Table(nomTable) + " " + clause + (ConnexionEntrepot.IsOracle ? ")" : string.Empty);
        }

        /// <summary>
        /// La clé des champs clés primaires ; null sans clé, ou pour SQLite, dont la table la reçoit à sa création.
        /// </summary>
        public string? Generer_PRIMARY_KEY_(string nomTable)
        {
            if (!ClesPrimaires.Any() || IsSQLite)
            {
                return null;
            }

            return "ALTER TABLE " + Table(nomTable) + " ADD PRIMARY KEY (" + string.Join(", ", ClesPrimaires.Select(x => Colonne(x.NomSQL))) + ")";
        }

        /// <summary>
        /// Un index par champ indexé hors clé primaire, nommé par son nom d'index ou, sans, par son nom SQL ; les index
        /// conservés (SupprimerIndexs) ne sont pas refaits.
        /// </summary>
        public IReadOnlyList<(string nomIndex, string reqIndex)> Generer_CREATE_INDEX_(string nomTable, IEnumerable<string> indexConserves)
        {
            string table = Table(nomTable);
            return ChampsEntrepot.Where(x => x.IsIndex && !x.IsClePrimaire)
                .Select(x => (nomIndex: string.IsNullOrEmpty(x.NomIndex) ? x.NomSQL : x.NomIndex, champ: x))
                .Where(x => !indexConserves.Contains(x.nomIndex))
                .Select(x => (x.nomIndex, "CREATE INDEX " + Colonne(x.nomIndex) + " ON " + table + " (" + Colonne(x.champ.NomSQL) + ")"))
                .ToList();
        }

        public string Generer_DROP_INDEX_(string nomTable, string nomIndex)
        {
            ConnexionBaseDeDonnee connexion = ConnexionEntrepot;
            string table = Table(nomTable);
            return connexion.IsSQLServer || connexion.IsMySQL || connexion.IsMariaDB ? "DROP INDEX " + Colonne(nomIndex) + " ON " + table : "DROP INDEX " + Colonne(nomIndex);
        }

        /// <summary>
        /// Les colonnes des champs, dans leur ordre, ordonnées par la clé primaire ; le filtre de l'exécution est évalué
        /// sur chaque ligne lue (il n'est pas écrit en SQL).
        /// </summary>
        public string Generer_SELECT_DW(string? nomTable, string? nomBaseDeDonnee, IFiltreGroupeExecution? filtre)
        {
            string requete = "SELECT " + string.Join(", ", ChampsEntrepot.Select(x => Colonne(x.NomSQL))) + " FROM " + Table(nomTable);
            return ClesPrimaires.Any() ? requete + " ORDER BY " + string.Join(", ", ClesPrimaires.Select(x => Colonne(x.NomSQL))) : requete;
        }

        public string Generer_INSERT_MonoLigne(string nomTable)
        {
            return "INSERT INTO " + Table(nomTable) + " (" + string.Join(", ", ChampsEntrepot.Select(x => Colonne(x.NomSQL))) + ") VALUES (" + string.Join(", ", ChampsEntrepot.Select((_, i) => Parametre(i))) + ")";
        }

        /// <summary>
        /// Les colonnes hors clé prennent le paramètre de leur champ, la ligne est celle des paramètres des champs clés.
        /// </summary>
        public string Generer_UPDATE_MonoLigne(string nomTable)
        {
            var champs = ChampsEntrepot.Select((champ, index) => (champ, index)).ToList();
            return "UPDATE " + Table(nomTable) + " SET " + string.Join(", ", champs.Where(x => !x.champ.IsClePrimaire).Select(x => Colonne(x.champ.NomSQL) + " = " + Parametre(x.index)))
                + " WHERE " + string.Join(" AND ", champs.Where(x => x.champ.IsClePrimaire).Select(x => Colonne(x.champ.NomSQL) + " = " + Parametre(x.index)));
        }

        /// <summary>
        /// La ligne des paramètres des champs clés, numérotés dans l'ordre de la clé.
        /// </summary>
        public string Generer_DELETE_MonoLigne(string nomTable)
        {
            return "DELETE FROM " + Table(nomTable) + " WHERE " + string.Join(" AND ", ClesPrimaires.Select((x, i) => Colonne(x.NomSQL) + " = " + Parametre(i)));
        }

        public string Generer_DELETE(string nomTable, IFiltreGroupeExecution filtre) => throw new NotSupportedException(MyTranslation.FW.Traduction.rs_FiltreSuppressionNonCompatibleSQL);

        public IEnumerable<string> Generer_DELETE_MultiLigneAvecDecoupage(string nomTable, List<Enregistrement> enregistrements, bool isAvecDelimiteur) => throw new NotSupportedException();

        public string Generer_DELETE_BasedOnValeurs(string nomTable, string nomColonne, IEnumerable<string> valeurs, bool isAvecDelimiteur) => throw new NotSupportedException();
    }
}
