/*
 * Holds the state behind a DbParameter: type, direction, nullability, name, size, source-column
 * mapping and value. SetValue is the central step: it trims byte arrays to a positive declared
 * size, infers the DbType unless a type was set explicitly, and wraps binary values in a
 * DataStream. GetSize then takes the size from the value-derived length, the declared size, or the
 * current value's length, in that order.
 */
using System;
using System.Data;
using System.Data.Common;
using EvdeFen.Sql;

namespace SqlFunctions
{
	public abstract class ParameterBase : System.Data.Common.DbParameter
	{
		internal DbType dbType;
		internal ParameterDirection direction;
		internal bool isNullable;
		internal string parameterName;
		/// <summary>
		/// Size set through SetSize; the value -1 makes GetSize measure the current value instead.
		/// </summary>
		internal int declaredSize;
		/// <summary>
		/// Length of a byte array recorded by SetValue when the type was inferred, or -1 when none.
		/// When set, it takes priority over declaredSize.
		/// </summary>
		internal int valueSize;
		internal string sourceColumn;
		internal bool sourceColumnNullMapping;
		internal DataRowVersion sourceVersion;
		internal object currentValue;
		/// <summary>
		/// True when the type came from SetDbType; SetValue then keeps that type instead of
		/// inferring one.
		/// </summary>
		internal bool dbTypeExplicit;
		public ParameterBase()
		{
			dbTypeExplicit = false;
			valueSize = -1;
		}
		internal DbType GetDbType()
		{
			return dbType;
		}
		internal void SetDbType(DbType type)
		{
			SetDbTypeInternal(type, true);
		}
		internal void SetDbTypeInternal(DbType type, bool isExplicit)
		{
			dbType = type;
			dbTypeExplicit = isExplicit;
		}
		internal ParameterDirection GetDirection()
		{
			return direction;
		}
		internal void SetDirection(ParameterDirection value)
		{
			direction = value;
		}
		internal bool GetIsNullable()
		{
			return isNullable;
		}
		internal void SetIsNullable(bool value)
		{
			isNullable = value;
		}
		internal string GetParameterName()
		{
			return parameterName;
		}
		internal void SetParameterName(string value)
		{
			parameterName = value;
		}
		internal int GetSize()
		{
			// Examples: an inferred byte[] of length 10 returns 10; with declaredSize -1, a string
			// "abc" returns 3. A stream longer than int.MaxValue, or any other value, returns 0.
			if (valueSize > -1)
			{
				return valueSize;
			}
			if (declaredSize == -1)
			{
				if (currentValue is string)
				{
					return ((string)currentValue).Length;
				}
				if (currentValue is byte[])
				{
					return ((byte[])currentValue).Length;
				}
				if (currentValue is System.IO.Stream && ((System.IO.Stream)currentValue).Length <= 2147483647L)
				{
					return (int)((System.IO.Stream)currentValue).Length;
				}
				return 0;
			}
			return declaredSize;
		}
		internal void SetSize(int value)
		{
			declaredSize = value;
		}
		internal string GetSourceColumn()
		{
			return sourceColumn;
		}
		internal void SetSourceColumn(string value)
		{
			sourceColumn = value;
		}
		internal bool GetSourceColumnNullMapping()
		{
			return sourceColumnNullMapping;
		}
		internal void SetSourceColumnNullMapping(bool value)
		{
			sourceColumnNullMapping = value;
		}
		internal DataRowVersion GetSourceVersion()
		{
			return sourceVersion;
		}
		internal void SetSourceVersion(DataRowVersion value)
		{
			sourceVersion = value;
		}
		internal object GetValue()
		{
			return currentValue;
		}
		internal bool IsTypeExplicit()
		{
			return dbTypeExplicit;
		}
        public override void ResetDbType()
        {
            // Restores only the type to its default and clears the explicit-type flag.
            SetDbTypeInternal(DbType.Object, false);
        }
        internal static bool HasAtPrefix(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				// Null and empty names both throw ArgumentNullException.
				throw new ArgumentNullException("name");
			}
			return name.StartsWith("@");
		}
		internal string GetNameWithoutPrefix()
		{
			if (!string.IsNullOrEmpty(ParameterName))
			{
				if (ParameterName[0] == '@')
				{
					return ParameterName.Substring(1);
				}
				return ParameterName;
			}
			return ParameterName;
		}
		internal void SetValue(object value)
		{
			valueSize = -1;
			// Only a positive declared size trims: an 8-byte array with declared size 5 keeps its
			// first 5 bytes, while a shorter array is left at its own length.
			if (declaredSize > 0 && value != null && value is byte[])
			{
				byte[] array = (byte[])value;
				if (array.Length != declaredSize)
				{
					int newLength = ((declaredSize < array.Length) ? declaredSize : array.Length);
					Array.Resize(ref array, newLength);
					value = array;
				}
			}
			currentValue = value;
			// Inference runs only without an explicit type. Null gives Object, streams and byte
			// arrays give Binary and are wrapped in a DataStream, and other types go through
			// QueryRewriter.r.
			if (!dbTypeExplicit)
			{
				if (value == null)
				{
					dbType = DbType.Object;
				}
				else if (value is System.IO.Stream)
				{
					dbType = DbType.Binary;
					currentValue = new DataStream((System.IO.Stream)value);
				}
				else if (value is byte[])
				{
					dbType = DbType.Binary;
					currentValue = new DataStream(new System.IO.MemoryStream((byte[])value));
					// Records the original array's length, so GetSize can still report it after
					// the stored value has become a stream.
					valueSize = ((byte[])value).Length;
				}
				else
				{
					dbType = QueryRewriter.r(value.GetType());
				}
			}
			else if (dbType == DbType.Binary)
			{
				// With an explicit Binary type the value is wrapped the same way but no size is
				// recorded, so GetSize falls back to declaredSize.
				if (value is byte[])
				{
					currentValue = new DataStream(new System.IO.MemoryStream((byte[])value));
				}
				else if (value is System.IO.Stream)
				{
					currentValue = new DataStream((System.IO.Stream)value);
				}
			}
		}
	}
}
