/*
 * Detects SQL keywords in text in two ways. IsRequeteSQLContainsMotClef normalises a query by
 * turning parentheses and line breaks into spaces, cuts it into single tokens and reports whether
 * any token is one of the caller's words, ignoring case. GetMotsCleSQL is a lazily yielded, fixed
 * list of keywords and keyword phrases, and IsMotCleSQL checks one whole name against it, also
 * ignoring case. The two paths share nothing: the query check uses only the list it is given,
 * never the built-in one.
 */
using MyCore.FW.Helper;


namespace MyKernel.BI.BI.Helper
{
    /// <summary>
    /// Helpers autour des mot clés SQL
    /// </summary>
    public static class MotCleSQLHelper
    {

        /// <summary>
        /// Indique si la requête contient un des mots clefs
        /// </summary>
        public static bool IsRequeteSQLContainsMotClef(string requete, List<string> mots)
        {
            // Parentheses are passed to Remplacer with a space as replacement so that a keyword
            // glued to a bracket, as in EXISTS(SELECT, ends up as the separate tokens EXISTS and
            // SELECT.
            requete = requete.Remplacer("(", " ", StringComparison.OrdinalIgnoreCase);
            requete = requete.Remplacer(")", " ", StringComparison.OrdinalIgnoreCase);
            // Carriage returns and line feeds get the same treatment, so a keyword at the end of a
            // line is not joined to the first word of the next; a CR LF pair becomes two spaces.
            requete = requete.Remplacer("\r", " ", StringComparison.OrdinalIgnoreCase);
            requete = requete.Remplacer("\n", " ", StringComparison.OrdinalIgnoreCase);

            // Only spaces and the U+0001 character separate tokens, so each token is a single word
            // and an entry of mots containing a space can never equal one. Consecutive separators
            // produce empty tokens.
            foreach (var item in requete.Split(new char[] { ' ', '\u0001' }))
            {
                // The comparison ignores case and the loop returns at the first hit. Example:
                // select id\nfrom (t) with mots [FROM] becomes "select id from  t ", splits into
                // select, id, from, an empty token, t and another empty token, and from matches
                // FROM, giving true.
                if(mots.Contains(item, StringComparer.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            // Reached only after every token has been checked without a match.
            return false;
        }


        /// <summary>
        /// Obtenir la liste des mots clef sql (source: https://www.w3schools.com/sql/sql_ref_keywords.asp)
        /// </summary>
        internal static IEnumerable<string> GetMotsCleSQL()
        {
            // Entries are produced one at a time on each enumeration, so every caller re-runs this
            // iterator from the top and nothing is cached. The list mixes single words with
            // multi-word phrases such as ALTER TABLE, which IsMotCleSQL matches only as a whole
            // name.
            yield return "ADD";
            yield return "ADD CONSTRAINT";
            yield return "ALL";
            yield return "ALTER";
            yield return "ALTER COLUMN";
            yield return "ALTER TABLE";
            yield return "ALTER DATABASE";
            yield return "ALWAYS";
            yield return "ANALYZE";
            yield return "AS";
            yield return "ASC";
            yield return "ASYMMETRIC";
            yield return "AT";
            yield return "ATOMIC";
            yield return "AUTHORIZATION";
            yield return "BACKUP DATABASE";
            yield return "BACKUP LOG";
            yield return "BEGIN";
            yield return "BETWEEN";
            yield return "BINARY";
            yield return "BY";
            yield return "CALL";
            yield return "CASCADE";
            yield return "CASCADED";
            yield return "CASE";
            yield return "CAST";
            yield return "CHECK";
            yield return "CLOSE";
            yield return "COLLATE";
            yield return "COLUMN";
            yield return "COMMIT";
            yield return "COMMITTED";
            yield return "COMPUTE";
            yield return "CONNECT";
            yield return "CONSTANT";
            yield return "CONSTRAINT";
            yield return "CONTINUE";
            yield return "CREATE";
            yield return "CREATE DATABASE";
            yield return "CREATE INDEX";
            yield return "CREATE OR REPLACE VIEW";
            yield return "CREATE TABLE";
            yield return "CREATE PROCEDURE";
            yield return "CREATE UNIQUE INDEX";
            yield return "CREATE VIEW";
            yield return "CROSS";
            yield return "CUBE";
            yield return "CURRENT";
            yield return "CURSOR";
            yield return "DATABASE";
            yield return "DEALLOCATE";
            yield return "DECLARE";
            yield return "DEFAULT";
            yield return "DELETE";
            yield return "DENY";
            yield return "DESC";
            yield return "DESCRIBE";
            yield return "DISTINCT";
            yield return "DISTRIBUTE";
            yield return "DO";
            yield return "DOMAIN";
            yield return "DOUBLE PRECISION";
            yield return "DROP";
            yield return "EACH";
            yield return "ELSE";
            yield return "END";
            yield return "END-EXEC";
            yield return "ESCAPE";
            yield return "EXECUTE";
            yield return "EXISTS";
            yield return "EXPLAIN";
            yield return "EXTERNAL";
            yield return "FETCH";
            yield return "FETCH FIRST";
            yield return "FOR";
            yield return "FROM";
            yield return "FULL";
            yield return "FUNCTION";
            yield return "GENERATED";
            yield return "GO";
            yield return "GOTO";
            yield return "GRANT";
            yield return "GROUP BY";
            yield return "HAVING";
            yield return "HOLD";
            yield return "HOUR";
            yield return "IDENTITY";
            yield return "IDENTITY_INSERT SELECT INTO";
            yield return "IDENTITYCOL";
            yield return "IF";
            yield return "IMMEDIATE";
            yield return "IN";
            yield return "INDEX";
            yield return "INITIAL";
            yield return "INNER";
            yield return "INNER JOIN";
            yield return "INPUT";
            yield return "INSERT";
            yield return "INSERT INTO";
            yield return "INSERT INTO SELECT";
            yield return "INTERSECT";
            yield return "INTO";
            yield return "INVOKER";
            yield return "IS";
            yield return "ISOLATION";
            yield return "JOIN";
            yield return "KEY";
            yield return "LANCOMPILER";
            yield return "LAST";
            yield return "LEFT";
            yield return "LEFT JOIN";
            yield return "LEVEL";
            yield return "LIKE";
            yield return "LIMIT";
            yield return "LOCAL";
            yield return "MAX";
            yield return "MIN";
            yield return "MINUTE";
            yield return "MODIFY";
            yield return "MONTH";
            yield return "NATIONAL";
            yield return "NEW";
            yield return "NO";
            yield return "NOT";
            yield return "NULL";
            yield return "NULLIF";
            yield return "OF";
            yield return "OFF";
            yield return "OFFSET";
            yield return "ON";
            yield return "ONCE";
            yield return "ONLY";
            yield return "OPEN";
            yield return "OPTION";
            yield return "OR";
            yield return "ORDER BY";
            yield return "OUTER";
            yield return "OUTPUT";
            yield return "OVER";
            yield return "PARTITION";
            yield return "PERCENT";
            yield return "PIVOT";
            yield return "PLAN";
            yield return "PRECEDING";
            yield return "PRECISION";
            yield return "PREPARE";
            yield return "PREVIOUS";
            yield return "PRIOR";
            yield return "PRIVILEGES";
            yield return "PROC";
            yield return "PROCEDURE";
            yield return "PUBLIC";
            yield return "QUOTE";
            yield return "RANGE";
            yield return "RAW";
            yield return "READ";
            yield return "READ CONTAINS";
            yield return "READ TEXT";
            yield return "READS";
            yield return "RECURSIVE";
            yield return "REFERENCES";
            yield return "REFRESH";
            yield return "REMOVE";
            yield return "RENAME";
            yield return "REPEATABLE";
            yield return "REPLACE";
            yield return "RESOURCE";
            yield return "RESTRICT";
            yield return "RESULT";
            yield return "RETURN";
            yield return "RETURNS";
            yield return "REVOKE";
            yield return "RIGHT";
            yield return "RIGHT JOIN";
            yield return "ROLLBACK";
            yield return "ROW";
            yield return "ROWS";
            yield return "RULE";
            yield return "SAVE";
            yield return "SCHEMA";
            yield return "SCROLL";
            yield return "SECOND";
            yield return "SELECT";
            yield return "SELECT DISTINCT";
            yield return "SELECT INTO";
            yield return "SELECT TOP";
            yield return "SERIALIZABLE";
            yield return "SESSION";
            yield return "SET";
            yield return "SETUSER";
            yield return "SHUTDOWN";
            yield return "SIZE";
            yield return "SNAPSHOT";
            yield return "SOME";
            yield return "SPATIAL";
            yield return "SPECIFIC";
            yield return "SQL";
            yield return "SQLCODE";
            yield return "SQLCODE TABLE";
            yield return "START";
            yield return "START USER";
            yield return "STATIC";
            yield return "STATISTICS";
            yield return "SYMMETRIC";
            yield return "SYSTEM";
            yield return "SYSTEM MODULE";
            yield return "TABLE";
            yield return "TABLE_NAME";
            yield return "TABLESAMPLE";
            yield return "TEMPORARY";
            yield return "TEXTSIZE";
            yield return "THEN";
            yield return "TIES";
            yield return "TIME";
            yield return "TIMESTAMP";
            yield return "TIMEZONE_HOUR";
            yield return "TIMEZONE_MINUTE";
            yield return "TO";
            yield return "TOP";
            yield return "TRY_CONVERT";
            yield return "TSEQUAL";
            yield return "TYPE";
            yield return "UNBOUNDED";
            yield return "UNION";
            yield return "UNION ALL";
            yield return "UNIQUE";
            yield return "UNKNOWN";
            yield return "UNNEST";
            yield return "UNPIVOT";
            yield return "UPDATE";
            yield return "UPDATE SET";
            yield return "UPDATE TEXT";
            yield return "USE";
            yield return "USING";
            yield return "VALUES";
            yield return "VARYING";
            yield return "VIEW";
            yield return "WAITFOR";
            yield return "WHEN";
            yield return "WHERE";
            yield return "WHILE";
            yield return "WITH";
            yield return "WITH TIES";
            // ORDER appears only here, after the alphabetical run, which makes a bare ORDER a
            // keyword for IsMotCleSQL alongside the ORDER BY phrase.
            yield return "ORDER";
            yield return "OUTER";
        }

        /// <summary>
        /// Enumerates GetMotsCleSQL afresh and stops at the first entry equal to nomSQL ignoring
        /// case, so the cost grows with the list length. Examples: select and Group By give true;
        /// GROUP gives false because only the phrase GROUP BY is listed, while BY gives true on its
        /// own; a name with a leading space gives false since nothing is trimmed.
        /// </summary>
        public static bool IsMotCleSQL(string nomSQL) => GetMotsCleSQL().Contains(nomSQL, StringComparer.OrdinalIgnoreCase);


    }
}
