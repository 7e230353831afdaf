/*
 * Writes column definitions and table constraints in standard SQL form. BuildColumnDefinition
 * classifies a data type by looking it up in fixed lists of type names, falling back to the alias
 * pairs. That classification decides whether size and scale are written. Identifiers are quoted
 * through IdentifierQuoter.J and the instance's RebuildOptions, which SetRebuildOptions must
 * supply before any definition or constraint is built. Unknown types raise an error instead of
 * being passed through.
 */
using EvdeFen.Sql;
using System;
using System.Text;

namespace DataAccess
{
    class StandardSqlDialect : Dialect
    {
        /// <summary>
        /// Kinds returned by GetTypeKind; KindUnknown means that no list matched.
        /// </summary>
        private static readonly int KindUnknown = -1;
        private static readonly int KindCharacter = 1;
        private static readonly int KindNumeric = 2;
        private static readonly int KindDecimal = 3;
        
        private static readonly int KindBit = 4;
        private static readonly int KindBinary = 5;
        private static readonly int KindDateTime = 6;

        /// <summary>
        /// Set only through SetRebuildOptions, and dereferenced without a null check whenever names
        /// are written.
        /// </summary>
        private RebuildOptions ro;

        private static string[] characterTypes =
        {
            "CHAR",
            "CHARACTER",
            "VARCHAR",
            "CHARACTER VARYING",
            "CHAR VARYING",
            "NCHAR",
            "NATIONAL CHAR",
            "NATIONAL CHARACTER",
            "NCHAR VARYING",
            "NATIONAL CHAR VARYING",
            "NATIONAL CHARACTER VARYING"
        };

        private static string[] numericTypes =
        {
            "SMALLINT",
            "INT",
            "INTEGER",
            "REAL",
            "DOUBLE PRECISION",
            "BIGINT"
        };

        /// <summary>
        /// Decimal kinds are the only ones whose scale is written.
        /// </summary>
        private static string[] decimalTypes = 
        {
            "FLOAT",
            "DEC",
            "DECIMAL",
            "NUMERIC"
        };

        private static string[] bitTypes = 
        {
            "BIT",
            "BIT VARYING"
        };

        private static string[] binaryTypes =
        {
            "BLOB",
            "BINARY LARGE OBJECT"
        };

        private static string[] dateTimeTypes =
        {
            "DATE",
            "TIME",
            "TIMESTAMP"
        };

        /// <summary>
        /// Flat pairs: each even entry is an accepted name and the odd entry after it is the type
        /// written instead. DOUBLE gives DOUBLE PRECISION and BINARY gives BLOB.
        /// </summary>
        private static string[] typeAliases =
        {
            "VARCHAR", "VARCHAR",
            "BIT", "BIT",
            "BINARY", "BLOB",
            "BIGINT", "BIGINT",
            "INTEGER", "INTEGER",
            "SMALLINT", "SMALLINT",
            "FLOAT", "FLOAT",
            "DOUBLE", "DOUBLE PRECISION",
            "DECIMAL", "DECIMAL",
            "DATE", "DATE",
            "TIME", "TIME",
            "TIMESTAMP", "TIMESTAMP"
        };

        public void SetRebuildOptions(RebuildOptions options)
        {
            this.ro = options;
        }

        public override RebuildOptions GetRebuildOptions()
        {
            return ro;
        }

        /// <summary>
        /// Produces &lt;name&gt; &lt;type&gt; [DEFAULT v] [NOT NULL]. The type keeps the spelling
        /// it was given unless an alias replaced it.
        /// </summary>
        public override string BuildColumnDefinition(SqlColumnDefinition col)
        {         
            String name = IdentifierQuoter.J(col.ColumnName, this.ro);

            name = ro.QuoteIdentifierWithDot(name);

            String cdt;

            String dtype = col.DataType;
            String colSize = col.ColumnSize;
            String scale = col.Scale;

            // Only the sign of size matters below. It decides whether colSize is written for
            // character, bit and binary types, with 0 passed as the second argument to
            // StringUtil.Kh.
            int size = StringUtil.Kh(colSize, 0);
            int kt = GetTypeKind(dtype);

            // Aliases are tried only when the name is in no list. For example, DOUBLE is not
            // listed, so it resolves to DOUBLE PRECISION and then counts as numeric.
            if (KindUnknown == kt)
            {
                String x = ResolveAlias(dtype);
                if (x != null)
                {
                    dtype = x;
                    kt = GetTypeKind(x);
                }
            }

            // VARCHAR with size 50 becomes VARCHAR(50), while a size of 0 or less gives a bare
            // VARCHAR.
            if (KindCharacter == kt)
            {
                if (size > 0)
                {
                     cdt = FormatType(dtype, colSize, null);
                }
                else
                {
                     cdt = FormatType(dtype, null, null);
                }
            }
            else if (KindNumeric == kt)
            {
                 // Numeric kinds never carry a size, so INTEGER with size 10 is written as
                 // INTEGER.
                 cdt = FormatType(dtype, null, null);
            }
            else if (KindDecimal == kt)
            {
                 // This branch is not gated on size: any non-empty colSize is written. DECIMAL
                 // with 10 and 2 gives DECIMAL(10, 2), and a scale without a size is dropped by
                 // FormatType.
                 cdt = FormatType(dtype, colSize, scale);
            }
            else if (KindBit == kt)
            {
                if (size > 0)
                {
                     cdt = FormatType(dtype, colSize, null);
                }
                else
                {
                     cdt = FormatType(dtype, null, null);
                }
            }
            else if (KindBinary == kt)
            {
                if (size > 0)
                {
                     cdt = FormatType(dtype, colSize, null);
                }
                else
                {
                     cdt = FormatType(dtype, null, null);
                }
            }
            else if (KindDateTime == kt)
            {
                 cdt = FormatType(dtype, null, null);
            }
            else
            {
                 // A type that is neither listed nor aliased stops the build with an error naming
                 // the original data type.
                 throw ErrorFactory.Y("SQL Standard Dialect", "Unknown datatype: {0}.", col.DataType);
            }

            String qdcst = "";
            if (!StringUtil.IsNullOrEmpty(col.DefaultValue))
            {
                qdcst = "DEFAULT " + col.DefaultValue;
            }

            String nnst = "";
            // Key columns never get NOT NULL here, even when they are not nullable. Other columns
            // get it only when IsNullable is false.
            if (!col.IsKey && !col.IsNullable)
            {
                nnst = "NOT NULL";
            }

            StringBuilder bob = new StringBuilder();

            // DEFAULT is written before NOT NULL.
            bob.Append(name);
            bob.Append(" ").Append(cdt);
            if (!StringUtil.IsNullOrEmpty(qdcst))
            {
                bob.Append(" ").Append(qdcst);
            }
            if (!StringUtil.IsNullOrEmpty(nnst))
            {
                bob.Append(" ").Append(nnst);
            }

            return bob.ToString();
        }

        /// <summary>
        /// Builds separate PRIMARY KEY and UNIQUE lists in input order. Key id and unique code give
        /// PRIMARY KEY(&lt;id&gt;), UNIQUE(&lt;code&gt;), and a column that is both a key and
        /// unique appears in both lists. When neither list has entries, null is returned rather
        /// than deferring to the base class.
        /// </summary>
        public override string BuildTableConstraint(SqlCollection<SqlColumnDefinition> columns)
        {
            StringBuilder keyBuilder = new StringBuilder();
            StringBuilder uniqueBuilder = new StringBuilder();

            foreach (SqlColumnDefinition col in columns)
            {
                if (col.IsKey || col.IsUnique)
                {
                    String name = IdentifierQuoter.J(col.ColumnName, this.ro);

                    name = ro.QuoteIdentifierWithDot(name);

                    if (col.IsKey)
                    {
                        if (keyBuilder.Length > 0)
                        {
                            keyBuilder.Append(", ");
                        }

                        keyBuilder.Append(name);
                    }

                    if (col.IsUnique)
                    {
                        if (uniqueBuilder.Length > 0)
                        {
                            uniqueBuilder.Append(", ");
                        }

                        uniqueBuilder.Append(name);
                    }
                }
            }

            StringBuilder tableConstraintBuilder = new StringBuilder();

            if (keyBuilder.Length > 0)
            {
                tableConstraintBuilder.Append("PRIMARY KEY(" ).Append(keyBuilder.ToString()).Append(")");
            }

            if (uniqueBuilder.Length > 0)
            {
                if (keyBuilder.Length > 0)
                {
                    tableConstraintBuilder.Append(", ");
                }

                tableConstraintBuilder.Append("UNIQUE(").Append(uniqueBuilder.ToString()).Append(")");
            }

            if (tableConstraintBuilder.Length <= 0)
            {
                return null;
            }
            else
            {
                return tableConstraintBuilder.ToString();
            }
        }

        /// <summary>
        /// Lists are checked in a fixed order, and the first match wins; names are compared through
        /// StringUtil.Iq.
        /// </summary>
        private static int GetTypeKind(string dataType)
        {
            if (Contains(characterTypes, dataType))
            {
                return KindCharacter;
            }
            else if (Contains(numericTypes, dataType))
            {
                return KindNumeric;
            }
            else if (Contains(decimalTypes, dataType))
            {
                return KindDecimal;
            }
            else if (Contains(bitTypes, dataType))
            {
                return KindBit;
            }
            else if (Contains(binaryTypes, dataType))
            {
                return KindBinary;
            }
            else if (Contains(dateTimeTypes, dataType))
            {
                return KindDateTime;
            }

            return KindUnknown;
        }

        private static string ResolveAlias(string dataType)
        {
            if (!StringUtil.IsNullOrEmpty(dataType))
            {
                // Steps by two, so i is always a name and i + 1 is its target.
                for (int i = 0; i < typeAliases.Length; i += 2)
                {
                    if (StringUtil.Iq(dataType, typeAliases[i]))
                    {
                        return typeAliases[i + 1];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Size and scale are joined with a comma and a space. The scale is ignored when there is
        /// no size.
        /// </summary>
        private static string FormatType(string name, string colSize, string scale)
        {
            StringBuilder result = new StringBuilder();

            result.Append(name);

            if (!StringUtil.IsNullOrEmpty(colSize))
            {
                result.Append("(").Append(colSize);
                if (!StringUtil.IsNullOrEmpty(scale))
                {
                    result.Append(", ").Append(scale);
                }
                result.Append(")");
            }

            return result.ToString();
        }

        private static bool Contains(string[] search, string value)
        {
            // A null list or a null value matches nothing.
            if (search != null && value != null)
            {
                foreach (string i in search)
                {
                    if (StringUtil.Iq(i, value))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
