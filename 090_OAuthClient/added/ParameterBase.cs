using System;
using System.Data;
using System.Data.Common;
using System.IO;

namespace OAuthClient
{
	/// <summary>
	/// The state of a provider parameter (RESTParameter holds only its constructors and forwards
	/// every property here). Until a type is set explicitly, SetValue infers the DbType from the value.
	/// </summary>
	public abstract class ParameterBase : DbParameter
	{
		internal string parameterName;
		internal object parameterValue;
		internal string sourceColumn;
		internal bool sourceColumnNullMapping;
		internal bool isNullable;
		internal DataRowVersion sourceVersion;
		internal ParameterDirection direction;
		internal DbType dbType;
		internal bool dbTypeSet;
		internal int size;

		internal DbType GetDbType() { return this.dbType; }

		internal void SetDbType(DbType value)
		{
			this.dbType = value;
			this.dbTypeSet = true;
		}

		/// <summary>The name as given (RESTCommand's j: "?" marks a positional parameter, "@" a named one).</summary>
		internal string j() { return this.parameterName; }

		internal ParameterDirection GetDirection() { return this.direction; }
		internal void SetDirection(ParameterDirection value) { this.direction = value; }
		internal bool GetIsNullable() { return this.isNullable; }
		internal void SetIsNullable(bool value) { this.isNullable = value; }
		internal string GetParameterName() { return this.parameterName; }
		internal void SetParameterName(string value) { this.parameterName = value; }
		internal string GetSourceColumn() { return this.sourceColumn; }
		internal void SetSourceColumn(string value) { this.sourceColumn = value; }
		internal bool GetSourceColumnNullMapping() { return this.sourceColumnNullMapping; }
		internal void SetSourceColumnNullMapping(bool value) { this.sourceColumnNullMapping = value; }
		internal DataRowVersion GetSourceVersion() { return this.sourceVersion; }
		internal void SetSourceVersion(DataRowVersion value) { this.sourceVersion = value; }
		internal object GetValue() { return this.parameterValue; }

		/// <summary>An unset size (-1) is the length of a string or byte-array value, else 0.</summary>
		internal int GetSize()
		{
			if (this.size != -1)
			{
				return this.size;
			}
			if (this.parameterValue is string s)
			{
				return s.Length;
			}
			if (this.parameterValue is byte[] b)
			{
				return b.Length;
			}
			return 0;
		}

		internal void SetSize(int value) { this.size = value; }

		/// <summary>True once the DbType was given rather than inferred.</summary>
		internal bool hy() { return this.dbTypeSet; }

		/// <summary>The name the engine knows the parameter by: without its '@'.</summary>
		internal string hh()
		{
			if (!string.IsNullOrEmpty(this.parameterName) && this.parameterName[0] == '@')
			{
				return this.parameterName.Substring(1);
			}
			return this.parameterName;
		}

		internal void SetValue(object value)
		{
			this.parameterValue = value;
			if (!this.dbTypeSet)
			{
				this.dbType = value == null || value == DBNull.Value ? DbType.Object : ToDbType(value);
			}
		}

		public override void ResetDbType()
		{
			this.dbType = DbType.Object;
			this.dbTypeSet = false;
			this.SetValue(this.parameterValue);
		}

		internal static bool IsParameterName(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				throw new ArgumentNullException("name");
			}
			return name.StartsWith("@");
		}

		private static DbType ToDbType(object value)
		{
			if (value is byte[] || value is Stream)
			{
				return DbType.Binary;
			}
			if (value is Guid)
			{
				return DbType.Guid;
			}
			if (value is DateTimeOffset)
			{
				return DbType.DateTimeOffset;
			}
			if (value is TimeSpan)
			{
				return DbType.Time;
			}
			switch (Type.GetTypeCode(value.GetType()))
			{
				case TypeCode.Boolean: return DbType.Boolean;
				case TypeCode.Byte: return DbType.Byte;
				case TypeCode.SByte: return DbType.SByte;
				case TypeCode.Int16: return DbType.Int16;
				case TypeCode.UInt16: return DbType.UInt16;
				case TypeCode.Int32: return DbType.Int32;
				case TypeCode.UInt32: return DbType.UInt32;
				case TypeCode.Int64: return DbType.Int64;
				case TypeCode.UInt64: return DbType.UInt64;
				case TypeCode.Single: return DbType.Single;
				case TypeCode.Double: return DbType.Double;
				case TypeCode.Decimal: return DbType.Decimal;
				case TypeCode.DateTime: return DbType.DateTime;
				case TypeCode.Char:
				case TypeCode.String: return DbType.String;
				default: return DbType.Object;
			}
		}
	}

	/// <summary>The base of the provider's parameter collection.</summary>
	public abstract class ParameterCollectionBase : DbParameterCollection
	{
	}
}
