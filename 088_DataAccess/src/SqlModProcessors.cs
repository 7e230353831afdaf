/*
 * Two helpers. SqlLiteralNormalizer is a SqlModifier that rewrites literals in the select list and
 * in column-versus-value comparisons. Numeric 0/1 text may become "false"/"true", and number text
 * is reparsed from invariant form and reformatted in the culture taken from the host's transaction
 * state. Column metadata comes from SetColumnInfos and from the host's prepared-statement lookup.
 * BlobCipher builds an envelope: a fresh random data key encrypts the payload, the caller's key
 * encrypts that data key under a random IV, and the output is IV, wrapped key, then payload.
 */
using System;
using System.Globalization;
using EvdeFen.Sql;

namespace DataAccess
{
    class SqlLiteralNormalizer : SqlModifier
    {
        private readonly IConnectionHost host;
        /// <summary>
        /// Read only by NormalizeBitValue. Until SetColumnInfos is called it is null, and bit
        /// normalization never rewrites anything.
        /// </summary>
        private ColumnInfo[] columnInfos;

        public SqlLiteralNormalizer(IConnectionHost host)
        {
            this.host = host;
        }

        public void SetColumnInfos(ColumnInfo[] columnInfos)
        {
            this.columnInfos = columnInfos;
        }

        /// <summary>
        /// Only general columns in the select list that carry a value expression are rewritten.
        /// They go through NormalizeValue in column mode, so the result is still a column;
        /// everything else takes the default visit.
        /// </summary>
        protected override SqlColumn Visit(SqlColumn column)
        {
            if (this._clause == CLAUSE_TYPE.COLUMNS && column is SqlGeneralColumn)
            {
                SqlGeneralColumn sqlGeneralColumn = (SqlGeneralColumn)column;
                if (sqlGeneralColumn.GetValueExpr() != null)
                {
                    return this.NormalizeValue(sqlGeneralColumn, null) as SqlColumn;
                }
            }
            return base.Visit(column);
        }

        /// <summary>
        /// First turns a left operand that passes TableNameParser.i into a typed literal chosen
        /// from the CLR type of its original value: null, numeric, bool, else string. Then it
        /// normalizes the literal side of any column-versus-literal pair, whichever side the column
        /// is on. A new criteria node is returned only when a side changed, and then the children
        /// are not visited further.
        /// </summary>
        protected override SqlConditionNode Visit(SqlConditionNode node)
        {
            if (node is SqlCriteria)
            {
                SqlCriteria sqlCriteria = (SqlCriteria)node;
                SqlExpression sqlExpression = sqlCriteria.GetLeft();
                SqlExpression sqlExpression2 = sqlCriteria.GetRight();
                if (TableNameParser.i(sqlExpression))
                {
                    SqlValueExpression sqlValueExpression = (SqlValueExpression)sqlExpression;
                    if (sqlValueExpression != null)
                    {
                        SqlValue sqlValue = sqlValueExpression.Evaluate();
                        object originalValue = sqlValue.GetOriginalValue();
                        if (originalValue == null)
                        {
                            sqlExpression = new SqlValueExpression(SqlValue.GetNullValueInstance());
                        }
                        else if (ProviderHelpers.IsNumeric(originalValue))
                        {
                            sqlExpression = new SqlValueExpression(SqlValueType.NUMBER, sqlValue.GetValueAsString(null));
                        }
                        else if (originalValue is bool)
                        {
                            sqlExpression = new SqlValueExpression(SqlValueType.BOOLEAN, sqlValue.GetValueAsString(null));
                        }
                        else
                        {
                            sqlExpression = new SqlValueExpression(SqlValueType.STRING, sqlValue.GetValueAsString(null));
                        }
                    }
                }
                if (sqlExpression is SqlGeneralColumn && sqlExpression2 is SqlValueExpression)
                {
                    sqlExpression2 = this.NormalizeValue((SqlGeneralColumn)sqlExpression, (SqlValueExpression)sqlExpression2);
                }
                else if (sqlExpression is SqlValueExpression && sqlExpression2 is SqlGeneralColumn)
                {
                    sqlExpression = this.NormalizeValue((SqlGeneralColumn)sqlExpression2, (SqlValueExpression)sqlExpression);
                }
                if (sqlExpression != sqlCriteria.GetLeft() || sqlExpression2 != sqlCriteria.GetRight())
                {
                    return new SqlCriteria(sqlExpression, sqlCriteria.GetOperator(), sqlCriteria.GetCustomOp(), sqlExpression2);
                }
            }
            return base.Visit(node);
        }

        /// <summary>
        /// Two modes. With valueExpr given, it returns a possibly new value expression. With null,
        /// it reads the column's own value and returns a possibly new column that keeps its alias.
        /// Only non-parameter, non-NULL literals whose original value is a string are touched. Bit
        /// normalization is tried first, and number normalization runs only if that gave nothing.
        /// </summary>
        private SqlExpression NormalizeValue(SqlGeneralColumn column, SqlValueExpression valueExpr)
        {
            bool flag = true;
            if (valueExpr == null)
            {
                if (column.GetValueExpr() is SqlValueExpression)
                {
                    valueExpr = (SqlValueExpression)column.GetValueExpr();
                }
                flag = false;
            }
            if (valueExpr != null && !valueExpr.IsParameter())
            {
                SqlValue sqlValue = valueExpr.Evaluate();
                if (sqlValue != null && sqlValue.GetValueType() != SqlValueType.NULL)
                {
                    CultureInfo cultureInfo = this.host.GetTransactionState().E();
                    CultureInfo invariantCulture = CultureInfo.InvariantCulture;
                    object originalValue = sqlValue.GetOriginalValue();
                    string text = null;
                    if (originalValue is string)
                    {
                        if (this.host.GetBoolSetting("AllowNormalizeBitAsBool", false))
                        {
                            text = this.NormalizeBitValue(column.GetColumnName(), sqlValue.GetValueType(), (string)originalValue);
                        }
                        // Number text is reformatted only when the session culture differs from
                        // the invariant one. The column type is looked up in the prepared
                        // statement's metadata under the lower-cased name of the table the column
                        // resolves to.
                        if (text == null && IsNumberType(sqlValue.GetValueType()) && !this.CulturesEqual(cultureInfo, invariantCulture))
                        {
                            SqlTable resolvedTable = this._statement.GetResolvedTable((column.GetTable() == null) ? null : column.GetTable().GetAlias());
                            ColumnInfoCollection sqm = this.host.PrepareStatement(_statement).J(resolvedTable.GetName().ToLower());
                            // The source culture is invariant and the target is the session
                            // culture. For a column coded 8 or 7 in a comma-decimal culture, "1.5"
                            // becomes "1,5".
                            text = this.NormalizeNumber(sqm, column.GetColumnName(), (string)originalValue, invariantCulture, cultureInfo);
                        }
                    }
                    // A rewrite happens only when the new text differs from the original; the
                    // value type is kept.
                    if (text != null && !((string)originalValue).Equals(text))
                    {
                        valueExpr = new SqlValueExpression(null, new SqlValue(sqlValue.GetValueType(), text));
                        if (flag)
                        {
                            return valueExpr;
                        }
                        if (column.HasAlias())
                        {
                            return new SqlGeneralColumn(column.GetTable(), column.GetColumnName(), column.GetAlias(), valueExpr);
                        }
                        return new SqlGeneralColumn(column.GetTable(), column.GetColumnName(), valueExpr);
                    }
                }
            }
            if (flag)
            {
                return valueExpr;
            }
            return column;
        }

        /// <summary>
        /// Null-safe equality: two nulls are equal, and null versus non-null is not.
        /// </summary>
        private bool CulturesEqual(CultureInfo first, CultureInfo second)
        {
            if (first == null)
            {
                return second == null;
            }
            return first.Equals(second);
        }

        /// <summary>
        /// Returns the input for empty text or missing metadata. An unknown column keeps the
        /// default code 16, which matches neither branch. A failing code lookup returns the text
        /// unchanged. Code 8 goes through double and code 7 through decimal, and a parse failure is
        /// swallowed, leaving the original text.
        /// </summary>
        private string NormalizeNumber(ColumnInfoCollection columns, string columnName, string value, CultureInfo sourceCulture, CultureInfo targetCulture)
        {
            if (value == null || value.Length <= 0 || columns == null || columns.GetCount().Length <= 0)
            {
                return value;
            }
            string text = value;
            int num = 16;
            if (columns.g(columnName))
            {
                try
                {
                    num = columns.h(columnName);
                }
                catch (Exception)
                {
                    return text;
                }
            }
            if (num == 8)
            {
                try
                {
                    IFormatProvider numberFormat = sourceCulture.NumberFormat;
                    text = SqlLiteralNormalizer.FormatDouble(double.Parse(value, numberFormat), targetCulture);
                }
                catch (Exception)
                {
                }
                return text;
            }
            if (num == 7)
            {
                try
                {
                    IFormatProvider numberFormat2 = sourceCulture.NumberFormat;
                    text = SqlLiteralNormalizer.FormatDecimal(decimal.Parse(text, numberFormat2), targetCulture);
                }
                catch (Exception)
                {
                }
            }
            return text;
        }

        /// <summary>
        /// Returns "false" for 0 and "true" for 1. It returns null, meaning no rewrite, when the
        /// value type is not NUMBER, the column is absent from columnInfos or its code is not 3, or
        /// StringUtil.Kh yields anything else, including -1.
        /// </summary>
        private string NormalizeBitValue(string columnName, SqlValueType valueType, string value)
        {
            if (valueType != SqlValueType.NUMBER)
            {
                return null;
            }
            ColumnInfoCollection sqm = (this.columnInfos == null) ? new ColumnInfoCollection() : new ColumnInfoCollection(this.columnInfos);
            if (!sqm.g(columnName))
            {
                return null;
            }
            try
            {
                if (sqm.h(columnName) != 3)
                {
                    return null;
                }
            }
            catch (Exception)
            {
                return null;
            }
            int num;
            try
            {
                num = StringUtil.Kh(value, -1);
            }
            catch (Exception)
            {
                return null;
            }
            if (num == 0)
            {
                return "false";
            }
            if (num != 1)
            {
                return null;
            }
            return "true";
        }

        private static bool IsNumberType(SqlValueType valueType)
        {
            return valueType == SqlValueType.NUMBER;
        }

        /// <summary>
        /// ToString with a null format uses the general format of the given culture.
        /// </summary>
        public static string FormatDouble(double value, CultureInfo culture)
        {
            return value.ToString(null, culture);
        }

        public static string FormatDecimal(decimal value, CultureInfo culture)
        {
            return value.ToString(null, culture);
        }
    }

    class BlobCipher
    {
        public BlobCipher()
        {
        }

        /// <summary>
        /// Output is a 16-byte random IV, then the data key encrypted with the caller's key under
        /// that IV, then the payload encrypted with the fresh 32-byte data key. An empty payload
        /// adds no bytes, so the result is just the IV and wrapped key.
        /// </summary>
        public byte[] Encrypt(byte[] key, byte[] plainText)
        {
            byte[] zeroIv = new byte[16];
            byte[] dataKey = this.RandomBytes(32);
            byte[] iv = this.RandomBytes(16);
            byte[] encryptedData = this.EncryptBlock(dataKey, zeroIv, plainText);
            byte[] encryptedKey = this.EncryptBlock(key, iv, dataKey);
            return this.Concat(iv, encryptedKey, encryptedData);
        }

        /// <summary>
        /// Reads the layout Encrypt writes: bytes 0-15 are the IV, 16-47 the wrapped data key, and
        /// the rest the payload. It unwraps the data key with the caller's key and IV, then
        /// decrypts the payload with it; a 112-byte input leaves 112 - 48 = 64 payload bytes.
        /// </summary>
        public byte[] Decrypt(byte[] key, byte[] cipherText)
        {
            byte[] zeroIv = new byte[16];
            byte[] iv = this.Slice(cipherText, 0, 16);
            byte[] encryptedKey = this.Slice(cipherText, 16, 32);
            byte[] encryptedData = this.Slice(cipherText, 48, cipherText.Length - 16 - 32);
            byte[] dataKey = this.DecryptBlock(key, iv, encryptedKey);
            return this.DecryptBlock(dataKey, zeroIv, encryptedData);
        }

        private byte[] RandomBytes(int count)
        {
            ByteBuffer2 buffer = new ByteBuffer2();
            buffer.q(count);
            buffer.i();
            return buffer.Y();
        }

        private byte[] Concat(byte[] first, byte[] second, byte[] third)
        {
            byte[] array = new byte[first.Length + second.Length + third.Length];
            Clock.Y(first, 0, array, 0, first.Length);
            Clock.Y(second, 0, array, first.Length, second.Length);
            Clock.Y(third, 0, array, first.Length + second.Length, third.Length);
            return array;
        }

        private byte[] Slice(byte[] source, int offset, int length)
        {
            byte[] array = new byte[length];
            Clock.Y(source, offset, array, 0, length);
            return array;
        }

        /// <summary>
        /// Null or empty input returns an empty array without creating a cipher. DecryptBlock
        /// mirrors this and differs only in calling p instead of S before reading the output.
        /// </summary>
        private byte[] EncryptBlock(byte[] key, byte[] iv, byte[] input)
        {
            if (input == null || input.Length == 0)
            {
                return new byte[0];
            }
            CipherTransform cipher = this.CreateCipher();
            cipher.U(key);
            cipher.M(iv);
            cipher.R(input);
            cipher.S();
            return cipher.Y();
        }

        private byte[] DecryptBlock(byte[] key, byte[] iv, byte[] input)
        {
            if (input == null || input.Length == 0)
            {
                return new byte[0];
            }
            CipherTransform cipher = this.CreateCipher();
            cipher.U(key);
            cipher.M(iv);
            cipher.R(input);
            cipher.p();
            return cipher.Y();
        }

        /// <summary>
        /// Each block operation gets a new cipher configured the same way, so no cipher object is
        /// shared between calls.
        /// </summary>
        private CipherTransform CreateCipher()
        {
            CipherTransform cipher = new CipherTransform();
            cipher.E(2);
            cipher.b(3);
            return cipher;
        }
    }
}
