using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;

namespace System.Data.CData.Connect
{
	/// <summary>
	/// A converter class used by
	/// <see cref=" CData.Connect.ConnectConnectionStringBuilder">ConnectConnectionStringBuilder</see>
	/// to return the value of the connection string as an actual string.
	/// </summary>
	public class ConnectConnectionStringBuilderConverter : System.ComponentModel.TypeConverter
	{
		/// <summary>
		/// Returns whether this connection string builder can be converted to the specified type. The connection string builder can be converted to a string.
		/// </summary>
		public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, Type destType)
		{
			// Reports true for every destination type, so designers will always attempt the
			// conversion.
			return true;
		}

		/// <summary>
		/// Returns whether a connection string can be converted to a connection string builder.
		/// </summary>
		public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, Type srcType)
		{
			// Reports true for every source type as well.
			return true;
		}

		/// <summary>
		/// Returns an ConnectConnectionStringBuilder as a string.
		/// </summary>
		public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destType)
		{
			// A builder instance is returned as its connection string text; string values come
			// through as they are, and any other value is returned as null.
			ConnectConnectionStringBuilder builder = value as ConnectConnectionStringBuilder;
			if (builder != null)
			{
				return builder.ConnectionString;
			}
			return value as string;
		}

		/// <summary>
		/// Converts an connection string into an ConnectConnectionStringBuilder.
		/// </summary>
		public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
		{
			return value as string;
		}

		/// <summary>
		/// Returns that this connection string builder supports a set of standard values that can be picked from a list.
		/// </summary>
		public override bool GetStandardValuesSupported(System.ComponentModel.ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary>
		/// Returns the candidate values for a property for listing in the Property Browser.
		/// </summary>
		/// <remarks>
		/// Apply the CandidateValueAttribute to this property to specify the list of candidate values.
		/// </remarks>
		public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(System.ComponentModel.ITypeDescriptorContext context)
		{
			// Requires a context with a PropertyDescriptor; a null context throws
			// NullReferenceException here.
			CandidateValueAttribute attr = (CandidateValueAttribute)context.PropertyDescriptor.Attributes[typeof(CandidateValueAttribute)];
			if (attr != null)
			{
				// Entries are split on commas without trimming, so "A, B" yields "A" and " B". An
				// empty Value yields one empty entry.
				return new System.ComponentModel.TypeConverter.StandardValuesCollection(attr.Value.Split(','));
			}
			return base.GetStandardValues(context);
		}
	}

	/// <summary>
	/// A class to sort properties in PropertyBrowser window based on given ordering.
	/// </summary>
	public class ConnectConnectionStringBuilderPropertySorter : System.ComponentModel.ExpandableObjectConverter
	{
		private static String[] PROPERTIES = null;

		/// <summary>
		/// Returns whether this object supports properties.
		/// </summary>
		public override bool GetPropertiesSupported(System.ComponentModel.ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary>
		/// Returns the properties for this instance.
		/// </summary>
		/// <remarks>
		/// Applies the given ordering to the properties.
		/// </remarks>
		public override System.ComponentModel.PropertyDescriptorCollection GetProperties(System.ComponentModel.ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			System.ComponentModel.PropertyDescriptorCollection properties = System.ComponentModel.TypeDescriptor.GetProperties(value, attributes);
			// PropertyDescriptorCollection.Sort puts the named properties first, in the given
			// order, and sorts the rest alphabetically.
			return properties.Sort(GetStoredProperties());
		}

		private static string[] GetStoredProperties()
		{
			// Built on first use from the data source keys and then reused for the life of the
			// process. No lock is taken, so simultaneous first calls may each build the array.
			if (PROPERTIES == null)
			{
				SqlFunctions.OrderedEntry[] s = SqlFunctions.ProviderConnection2.GetDataSources(null);
				string[] names = new string[s.Length];
				for (int i = 0; i < names.Length; i++)
				{
					names[i] = s[i].Key;
				}
				PROPERTIES = names;
			}
			return PROPERTIES;
		}
	}
}
namespace System.Data.CData.Connect
{
	/// <summary>
	/// An attribute for specifying possible options in the designer.
	/// </summary>
	/// <remarks>
	/// You can apply this attribute to string properties of custom connection string builders
	/// to specify a valid set of options in a design-time tool like in the Visual Studio designer.
	/// </remarks>
	[AttributeUsage(AttributeTargets.Property, Inherited=false, AllowMultiple=false)]
	public sealed class CandidateValueAttribute : Attribute
	{
		private string _value;
		/// <summary> Returns the set of possible values as a comma-separated string. </summary>
		public string Value
		{
			get { return _value; }
		}

		/// <summary>
		/// Initializes a new instance of the CandidateValueAttribute class.
		/// </summary>
		/// <param name="value">Comma-separated string containing possible values.</param>
		public CandidateValueAttribute(string value)
		{
			_value = value;
		}
	}

	/// <summary>
	/// An attribute that returns a custom value.
	/// </summary>
	/// <remarks>
	/// For demonstration purposes.
	/// </remarks>
	[AttributeUsage(AttributeTargets.Property, Inherited=false, AllowMultiple=false)]
	public sealed class MyBrowsableAttribute : Attribute
	{
		/// <summary> A custom-named integer were the int part is the value. </summary>
		private int namedInt = 0;

		/// <summary> Initializes a new instance of the MyBrowsable Attribute class. </summary>
		public MyBrowsableAttribute()
		{
		}
		/// <summary> Returns and assigns a custom-named integer were the int part is the value. </summary>
		public int NamedInt
		{
			get { return namedInt; }
			set { namedInt = value; }
		}

	}
}
namespace System.Data.CData.Connect
{
	/// <summary>
	/// Provides the ability to use local transactions when working with a Connect data source.
	/// </summary>
	public class ConnectTransaction : System.Data.Common.DbTransaction
	{
		private ConnectConnection connection;
		private bool open;
		private IsolationLevel isolationLevel;

		/// <summary>
		/// Initializes a new instance of the ConnectTransaction class.
		/// </summary>
		/// <remarks>
		/// Builds a local transaction with a ReadCommitted isolation level.
		/// </remarks>
		public ConnectTransaction(ConnectConnection connection) : this(connection, System.Data.IsolationLevel.ReadCommitted)
		{
		}


		/// <summary>
		/// Initializes a new instance of the ConnectTransaction class.
		/// </summary>
		public ConnectTransaction(ConnectConnection connection, IsolationLevel isolationLevel)
		{
			// The connection may be null; Commit and Rollback then only change the open state.
			this.connection = connection;
			this.open = true;
			this.isolationLevel = isolationLevel;
		}

		/// <summary>
		/// Retrieves the isolation level for this transaction.
		/// </summary>
		public override System.Data.IsolationLevel IsolationLevel
		{
			get { return isolationLevel; }
		}

		/// <summary>
		/// Commits the database transaction.
		/// </summary>
		public override void Commit()
		{
			// Commit and Rollback share the open flag, so only the first of them runs on a
			// transaction. Any later call to either throws InvalidOperationException.
			if (!open)
			{
				throw new System.InvalidOperationException(SqlFunctions.ErrorFactory2.FormatMessage("Transaction has already been committed or is not pending", new object[0]));
			}
			// With no connection the transaction just moves to closed without calling anything.
			if (connection != null)
			{
				connection.ExecuteCommand();
			}
			// Cleared only after the connection call returns. If ExecuteCommand throws, the
			// transaction stays pending and Dispose will still call Rollback.
			open = false;
		}

		/// <summary>
		/// Rolls back a transaction from a pending state.
		/// </summary>
		public override void Rollback()
		{
			if (!open) 
			{
				throw new System.InvalidOperationException(SqlFunctions.ErrorFactory2.FormatMessage("Transaction has already been committed or is not pending", new object[0]));
			}
			if (connection != null)
			{
				connection.ExecuteStatement();
			}
			// As in Commit, an exception from ExecuteStatement leaves the transaction pending.
			open = false;
		}

		/// <summary>
		/// Returns the connection associated to this transaction.
		/// </summary>
		protected override System.Data.Common.DbConnection DbConnection 
		{ 
			get { return connection; } 
		}

		/// <summary>
		/// Gets the Connection object associated with the transaction, or a null reference if the transaction is no longer valid.
		/// </summary>
		public ConnectConnection Connection { get { return connection; } }

		/// <summary>
		/// Disposes the connection, rolling back the transaction if it is pending.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (disposing)
			{
				// After Commit or Rollback, open is false, so disposing a finished transaction
				// does nothing. Only a still-pending transaction with a connection is rolled back.
				if (open)
				{
					if (Connection != null)
					{
						Rollback();
					}
				}
			}
		}
	}
}
namespace System.Data.CData.Connect
{
	/// <summary>
	/// Represents a set of methods and properties used to fill a DataSet and update a data source.
	/// </summary>
	[System.ComponentModel.ToolboxItem("System.Data.CData.Connect.ConnectDataAdapterToolboxItem, System.Data.CData.Connect.Designer, Version=22.0.0.0, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
	[System.ComponentModel.Designer("System.Data.CData.Connect.ConnectDataAdapterDesigner, System.Data.CData.Connect.Designer, Version=22.0.0.0, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
	public class ConnectDataAdapter : SqlFunctions.BatchingDataAdapter, System.Data.IDbDataAdapter
	{
		private static readonly object EventRowUpdated = new object();
		private static readonly object EventRowUpdating = new object();
		ConnectCommand selectCommand;
		ConnectCommand insertCommand;
		ConnectCommand updateCommand;
		ConnectCommand deleteCommand;
        /// <summary> Driver identification string. </summary>
        public string About
        {
            get { return "CoreCLR Driver for CData Connect 2022 [Build 8389]"; }
            // Assigned values are discarded; the getter always returns the same text.
            set { }
        }

        /// <summary>
        /// Initializes a new instance of the ConnectDataAdapter class.
        /// </summary>
        public ConnectDataAdapter()
		{
		}


		/// <summary>
		/// Initializes a new instance of the ConnectDataAdapter class with the specified select command.
		/// </summary>
		public ConnectDataAdapter(ConnectCommand command)
		{
			selectCommand = command;
		}


		/// <summary>
		/// Initializes a new instance of the ConnectDataAdapter class with a select command and a connection string.
		/// </summary>
		public ConnectDataAdapter(string commandText, ConnectConnection connection)
		{
			selectCommand = new ConnectCommand(commandText, connection);
		}


		/// <summary>
		/// Initializes a new instance of the ConnectDataAdapter class with a select command and a connection string.
		/// </summary>
		public ConnectDataAdapter(string commandText, string connectionString)
		{
			// The adapter builds this connection itself from the string; afterwards it is
			// reachable only through SelectCommand.Connection.
			selectCommand = new ConnectCommand(commandText, new ConnectConnection(connectionString));
		}

		/// <summary>
		/// Gets or sets the batch size for remote updates.
		/// </summary>
		override public int UpdateBatchSize
		{
			// The batch size is stored by the base batching adapter, not in this class.
			get { return GetBatchSize(); }
			set { SetBatchSize(value); }
		}

		/// <summary>
		/// Gets or sets the Transact-SQL statement used to select records in the data source.
		/// </summary>
		public ConnectCommand SelectCommand
		{
			get { return selectCommand; }
			set { selectCommand = value; }
		}
		System.Data.IDbCommand System.Data.IDbDataAdapter.SelectCommand
		{
			get { return selectCommand; }
			// The cast throws InvalidCastException for any IDbCommand that is not a
			// ConnectCommand; null passes through and clears the command.
			set { selectCommand = (ConnectCommand)value; }
		}


		/// <summary>
		/// Gets or sets a SQL statement used to insert records into the data source.
		/// </summary>
		public ConnectCommand InsertCommand
		{
			get { return insertCommand; }
			set { insertCommand = value; }
		}
		System.Data.IDbCommand System.Data.IDbDataAdapter.InsertCommand
		{
			get { return insertCommand; }
			set { insertCommand = (ConnectCommand)value; }
		}


		/// <summary>
		/// Gets or sets a SQL statement used to updaterecords in the data source.
		/// </summary>
		public ConnectCommand UpdateCommand
		{
			get { return updateCommand; }
			set { updateCommand = value; }
		}
		System.Data.IDbCommand System.Data.IDbDataAdapter.UpdateCommand
		{
			get { return updateCommand; }
			set { updateCommand = (ConnectCommand)value; }
		}


		/// <summary>
		/// Gets or sets an SQL statement for deleting records from the data set.
		/// </summary>
		public ConnectCommand DeleteCommand
		{
			get { return deleteCommand; }
			set { deleteCommand = value; }
		}
		System.Data.IDbCommand System.Data.IDbDataAdapter.DeleteCommand
		{
			get { return deleteCommand; }
			set { deleteCommand = (ConnectCommand)value; }
		}

		/// <summary>
		///	Calls the respective INSERT, UPDATE, or DELETE statements for each inserted, updated, or deleted row in the <paramref name="dataTable"/> from the DataSet using the data source specified in table name property.
		/// </summary>
		public int Update(DataTable dataTable)
		{
			return base.Update(dataTable);
		}


		/// <summary>
		/// Row updated custom event.
		/// </summary>
		override protected RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow dataRow, System.Data.IDbCommand command, StatementType statementType, System.Data.Common.DataTableMapping tableMapping)
		{
			return new TemplateRowUpdatedEventArgs(dataRow, command, statementType, tableMapping);
		}


		/// <summary>
		/// Row update custom event.
		/// </summary>
		override protected RowUpdatingEventArgs CreateRowUpdatingEvent(DataRow dataRow, System.Data.IDbCommand command, StatementType statementType, System.Data.Common.DataTableMapping tableMapping)
		{
			return new TemplateRowUpdatingEventArgs(dataRow, command, statementType, tableMapping);
		}


		/// <summary>
		/// Event being triggerd before a row update.
		/// </summary>
		public event RowUpdatingEventHandler RowUpdating
		{
			// Handlers live in the component's Events list under the static key objects. The add
			// and remove accessors must use the same key that the matching On method reads.
			add { Events.AddHandler(EventRowUpdating, value); }
			remove { Events.RemoveHandler(EventRowUpdating, value); }
		}


		/// <summary>
		/// Event being triggered after a row update.
		/// </summary>
		public event RowUpdatedEventHandler RowUpdated
		{
			add { Events.AddHandler(EventRowUpdated, value); }
			remove { Events.RemoveHandler(EventRowUpdated, value); }
		}


		/// <summary>
		/// Row updating event call.
		/// </summary>
		override protected void OnRowUpdating(RowUpdatingEventArgs value)
		{
			RowUpdatingEventHandler handler = (RowUpdatingEventHandler)Events[EventRowUpdating];
			// Nothing is raised when no handler is registered or the arguments are null.
			if ((handler != null) && (value != null))
			{
				handler(this, value);
			}
		}


		/// <summary>
		/// Row updated event call.
		/// </summary>
		override protected void OnRowUpdated(RowUpdatedEventArgs value)
		{
			RowUpdatedEventHandler handler = (RowUpdatedEventHandler)Events[EventRowUpdated];
			if ((handler != null) && (value != null))
			{
				handler(this, value);
			}
		}


		/// <summary>
		/// Returned custom DbException message.
		/// </summary>
		override protected DbException CreateDbException(string message, Exception innerException)
		{
			// Every adapter-level error is created through the same factory call with the same
			// fixed code.
			return SqlFunctions.ErrorFactory.CreateException(500, message, innerException);
		}


		/// <summary>
		/// Retrieves the connection currently set for the command.
		/// </summary>
		override protected SqlFunctions.AdoConnectionBase GetConnection()
		{
			// Commands are tried in select, insert, update, delete order, and the first one with a
			// connection wins. An adapter holding only an insert command therefore still finds its
			// connection. Returns null when no command has one.
			if ((selectCommand != null) && (selectCommand.Connection != null))
			{
				return selectCommand.Connection;
			}
			else if ((insertCommand != null) && (insertCommand.Connection != null))
			{
				return insertCommand.Connection;
			}
			else if ((updateCommand != null) && (updateCommand.Connection != null))
			{
				return updateCommand.Connection;
			}
			else if ((deleteCommand != null) && (deleteCommand.Connection != null))
			{
				return deleteCommand.Connection;
			}
			return null;
		}
	}
}
namespace System.Data.CData.Connect
{
	/// <summary>
	/// Read-only wrapper exposing the scale, precision, sign and text of a ScaledNumber. Every
	/// member delegates to the wrapped value.
	/// </summary>
	public class CDataBigDecimal
	{
		private SqlFunctions.ScaledNumber _bigDecimal;

		/// <summary>
		/// Internal, so instances are only created inside this assembly around an existing
		/// ScaledNumber.
		/// </summary>
		internal CDataBigDecimal(SqlFunctions.ScaledNumber bigDecimal)
		{
			this._bigDecimal = bigDecimal;
		}

		/// <summary>
		/// Obtain the scale of the number in this object.
		/// </summary>
		/// <returns> The Scale of this number.</returns>
		public int GetScale()
		{
			return _bigDecimal.GetScale();
		}

		/// <summary>
		/// Obtain the precision of the number in this object.
		/// </summary>
		/// <returns> The Precision of this number.</returns>
		public int GetPrecision()
		{
			return _bigDecimal.GetPrecision();
		}

		/// <summary>
		/// Obtain whether the value in this object is positive or negative.
		/// </summary>
		/// <returns> True if positive and False if negative </returns>
		public bool IsPositive()
		{
            return _bigDecimal.IsPositive();
        }

		/// <summary> Converts the specified number to its equivalent String representation. </summary>
		/// <returns> The String representation of the value of this number. </returns>
		public override string ToString()
		{
            return _bigDecimal.ToString();
        }
	}
}
namespace System.Data.CData.Connect
{
	/// <summary>
	/// Represents a parameter of a ConnectCommand.
	/// </summary>
	public partial class ConnectParameter: SqlFunctions.ParameterBase, ICloneable
	{
		/// <summary>
		/// Initializes a new instance of the ConnectParameter class.
		/// </summary>
		public ConnectParameter() : this((string)null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the ConnectParameter class that uses the parameter name and DbType.
		/// </summary>
		public ConnectParameter(string name, DbType dbType) : this(name)
		{
			this.dbType = dbType;
			this.dbTypeExplicit = true;
		}

		/// <summary>
		/// Initializes a new instance of the ConnectParameter class that uses the parameter name and a value of the ConnectParameter.
		/// </summary>
		public ConnectParameter(string name, object value) : this(name)
		{
			SetValue(value);
		}

		/// <summary>
		/// Initializes a new instance of the ConnectParameter class that uses the parameter name and a value of the ConnectParameter.
		/// </summary>
		public ConnectParameter(string name, int value) : this(name)
		{
			// Without this overload a literal 0 would bind to the (string, DbType) constructor.
			// That is because 0 converts implicitly to any enum, and DbType is a better match than
			// object.
			SetValue(value);
		}

		/// <summary>
		/// Initializes a new instance of the ConnectParameter class that uses the parameter name, DbType, and a value of the ConnectParameter.
		/// </summary>
		public ConnectParameter(string name, object value, DbType dbType) : this(name)
		{
			this.dbType = dbType;
			// The type is marked explicit before SetValue runs, so the value is assigned with the
			// caller's type already recorded.
			this.dbTypeExplicit = true;
			SetValue(value);
		}

		/// <summary>
		/// Initializes a new instance of the ConnectParameter class that uses the parameter name, DbType, and the size.
		/// </summary>
		public ConnectParameter(string name, DbType dbType, int size) : this(name)
		{
			this.dbType = dbType;
			this.dbTypeExplicit = true;
			this.declaredSize = size;
		}

		/// <summary>
		/// Initializes a new instance of the ConnectParameter class that uses the parameter name, DbType, size, and source column name.
		/// </summary>
		public ConnectParameter(string name, DbType dbType, int size, string sourceColumn) : this(name)
		{
			this.dbType = dbType;
			this.dbTypeExplicit = true;
			this.declaredSize = size;
			this.sourceColumn = sourceColumn;
		}

		/// <summary>
		/// Initializes a new instance of the ConnectParameter class that uses the parameter name, DbType, and source column name.
		/// </summary>
		public ConnectParameter(string name, DbType dbType, string sourceColumn) : this(name)
		{
			this.dbType = dbType;
			this.dbTypeExplicit = true;
			this.sourceColumn = sourceColumn;
		}

		/// <summary>
		/// Initializes a new instance of the ConnectParameter class that uses the parameter name.
		/// </summary>
		private ConnectParameter(string name)
		{
			this.parameterName = name;
			this.currentValue = null;
			this.sourceColumn = null;
			this.isNullable = true;
			this.sourceVersion = DataRowVersion.Current;
			this.direction = ParameterDirection.Input;
			this.dbType = DbType.Object;
			this.dbTypeExplicit = false;
			// A size of -1 marks that none was declared. DbType.Object together with
			// dbTypeExplicit false marks a type the caller has not chosen.
			this.declaredSize = -1;
		}

		/// <summary> Determines if the name is a connect parameter identifier. </summary>
		/// <param name="name"> The name to check. </param>
		/// <returns> True if the name is a valid connect parameter identifier; else false. </returns>
		public static bool IsParam(string name)
		{
			return SqlFunctions.ParameterBase.HasAtPrefix(name);
		}

		/// <summary>
		/// Creates a shallow copy of the ConnectParameter.
		/// </summary>
		public virtual ConnectParameter Clone()
		{
			// Shallow: parameterValue is copied by reference, so a mutable value object is shared
			// between the original and the clone.
			return new ConnectParameter(parameterName)
			{
				currentValue = currentValue,
				sourceColumn = sourceColumn,
				isNullable = isNullable,
				sourceVersion = sourceVersion,
				direction = direction,
				dbType = dbType,
				dbTypeExplicit = dbTypeExplicit,
				declaredSize = declaredSize
			};
		}

		/// <summary>
		/// Explicit implementation, so ICloneable callers get the same copy as the typed Clone.
		/// </summary>
		object ICloneable.Clone()
		{
			return Clone();
		}

		/// <summary>
		/// Gets or sets the native type of the connect bind variables in the template.
		/// </summary>
		public override DbType DbType
		{
			get
			{
				return base.GetDbType();
			}
			set
			{
				base.SetDbType(value);
			}
		}


		/// <summary>
		/// Gets or sets a value that indicates whether the parameter is input-only, output-only, bidirectional, or a stored procedure return value parameter.
		/// </summary>
		public override ParameterDirection Direction
		{
			get
			{
				return base.GetDirection();
			}
			set
			{
				base.SetDirection(value);
			}
		}


		/// <summary>
		/// Gets or sets a value that indicates whether the parameter accepts null values.
		/// </summary>
		public override bool IsNullable
		{
			get
			{
				return base.GetIsNullable();
			}
			set
			{
				base.SetIsNullable(value);
			}
		}


		/// <summary>
		/// Gets or sets the name of the ConnectParameter.
		/// </summary>
		public override string ParameterName
		{
			get
			{
				return base.GetParameterName();
			}
			set
			{
				base.SetParameterName(value);
			}
		}


		/// <summary>
		/// Gets or sets the size of the ConnectParameter object.
		/// </summary>
		public override int Size
		{
			get
			{
				return base.GetSize();
			}
			set
			{
				base.SetSize(value);
			}
		}


		/// <summary>
		/// Gets or sets the name of the source column mapped to the DataSet column.
		/// </summary>
		public override string SourceColumn
		{
			get
			{
				return base.GetSourceColumn();
			}
			set
			{
				base.SetSourceColumn(value);
			}
		}


		/// <summary>
		/// Gets or sets the source column null mapping.
		/// </summary>
		public override bool SourceColumnNullMapping
		{
			get
			{
				return base.GetSourceColumnNullMapping();
			}
			set
			{
				base.SetSourceColumnNullMapping(value);
			}
		}


		/// <summary>
		/// Gets or sets the DataRowVersion to use when you load data from a connect source.
		/// </summary>
		public override DataRowVersion SourceVersion
		{
			get
			{
				return base.GetSourceVersion();
			}
			set
			{
				base.SetSourceVersion(value);
			}
		}


		/// <summary>
		/// Gets or sets the value of the parameter.
		/// </summary>
		public override object Value
		{
			get
			{
				return base.GetValue();
			}
			set
			{
				base.SetValue(value);
			}
		}
	}
}
namespace System.Data.CData.Connect
{
	/// <summary>
	/// Provides support for System.Data.Entity, which provides support for the Entity FrameWork.
	/// </summary>
	public class ConnectProviderFactory : SqlFunctions.ProviderFactory, IServiceProvider
	{
		private static Type dbProviderServicesType;

		/// <summary>
		/// Specifies an instance of the ConnectProviderFactory class.
		/// </summary>
		/// <remarks>
		/// The Instance field can be used to retrieve an instance of the ConnectProviderFactory class.
		/// </remarks>
		public static ConnectProviderFactory Instance;

		static ConnectProviderFactory()
		{
			// The single shared instance is created once, when the type is first used.
			Instance = new ConnectProviderFactory();
			// Because throwOnError is false, where that assembly cannot be loaded the field is
			// simply null instead of the type initializer failing.
			dbProviderServicesType = Type.GetType("System.Data.Common.DbProviderServices, System.Data.Entity, Version=3.5.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", false);
		}


		/// <summary>
		/// Returns a new instance of the provider's class that implements the System.Data.Common.DbConnection interface.
		/// </summary>
		public override System.Data.Common.DbConnection CreateConnection()
		{
			return new ConnectConnection();
		}


		/// <summary>
		/// Returns a new instance of the provider's class that implements the System.Data.Common.DbCommand interface.
		/// </summary>
		public override System.Data.Common.DbCommand CreateCommand()
		{
			return new ConnectCommand();
		}


		/// <summary>
		/// Returns a new instance of the provider's class that implements the System.Data.Common.DbConnectionStringBuilder class.
		/// </summary>
		public override System.Data.Common.DbConnectionStringBuilder CreateConnectionStringBuilder()
		{
			return new ConnectConnectionStringBuilder();
		}


		/// <summary>
		/// Returns a new instance of the provider's class that implements the System.Data.Common.DbParameter class.
		/// </summary>
		public override System.Data.Common.DbParameter CreateParameter()
		{
			return new ConnectParameter();
		}


		/// <summary>
		/// Returns a new instance of the provider's class that implements the System.Data.Common.DbDataAdapter class.
		/// </summary>
		public override System.Data.Common.DbDataAdapter CreateDataAdapter()
		{
			return new ConnectDataAdapter();
		}


		/// <summary>
		/// Returns a new instance of the provider's class that implements the System.Data.Common.DbCommandBuilder class.
		/// </summary>
		public override System.Data.Common.DbCommandBuilder CreateCommandBuilder()
		{
			return new ConnectCommandBuilder();
		}


		/// <summary>
		/// Returns a new instance of the provider's class that implements the System.Data.Common.DbDataSourceEnumerator class.
		/// </summary>
		/// <exception cref="System.NotSupportedException"></exception>
		public override System.Data.Common.DbDataSourceEnumerator CreateDataSourceEnumerator()
		{
			// Enumerating data sources is not supported; callers always get NotSupportedException.
			throw new NotSupportedException();
		}


		/// <summary>
		/// Returns a list of information about the CData Connect Cloud driver.
		/// </summary>
		public static Dictionary<string,string> GetInformation(string platform) 
		{
			// Dictionary.Add throws on a repeated key, so every key added below must stay
			// distinct.
			Dictionary<string,string> info = new Dictionary<string,string>();
			info.Add("Product", SqlFunctions.ConnectionDefaults.GetInfo("Product"));
			info.Add("Version", SqlFunctions.ConnectionDefaults.GetInfo("Version"));
			info.Add("Datasource", SqlFunctions.ConnectionDefaults.GetInfo("Datasource"));
			info.Add("NodeId", SqlFunctions.ConnectionDefaults.GetInfo("NodeId"));
			info.Add("HelpURL", SqlFunctions.ConnectionDefaults.GetInfo("HelpURL"));
			info.Add("SKU", SqlFunctions.ConnectionDefaults.GetInfo("SKU"));
			info.Add("Location", SqlFunctions.ConnectionDefaults.GetInfo("Location"));
			info.Add("Environment", SqlFunctions.ConnectionDefaults.GetInfo("Environment"));
			info.Add("AppCfg", SqlFunctions.ConnectionDefaults.GetInfo("AppCfg"));
			info.Add("MarketingCategory", SqlFunctions.ConnectionDefaults.GetInfo("MarketingCategory"));
			info.Add("RealDB", SqlFunctions.ConnectionDefaults.GetInfo("RealDB"));
			// Platform names are compared ignoring case. The sync platform adds three extra
			// entries, one of them keyed by the cache option's own ToString text.
			if (SqlFunctions.StringUtil2.EqualsIgnoreCase("sync", platform)) {
				info.Add(global::EvdeFen.Sql.DbOptions.PreferredCacheOptions.ToString(), SqlFunctions.ConfigHost.Instance.GetConfigAsString(global::EvdeFen.Sql.DbOptions.PreferredCacheOptions));
				info.Add("DataSyncVersion", SqlFunctions.ConnectionDefaults.GetInfo("DataSyncVersion"));
				info.Add("DataSyncCategory", SqlFunctions.ConnectionDefaults.GetInfo("DataSyncCategory"));
			}
			// License is included for every platform except cloudhub, enterprisehub and sync, so
			// an unrecognised name also gets it.
			if (!SqlFunctions.StringUtil2.EqualsIgnoreCase("cloudhub", platform) && !SqlFunctions.StringUtil2.EqualsIgnoreCase("enterprisehub", platform) && !SqlFunctions.StringUtil2.EqualsIgnoreCase("sync", platform)) {
				info.Add("License", SqlFunctions.ConnectionDefaults.GetInfo("License"));
			}
			return info;
		}

		#region IServiceProvider Members
		object IServiceProvider.GetService(Type serviceType)
		{
			// No services are offered; every request returns null.
			return null;
		}
		#endregion
	}
}
namespace SqlFunctions
{
	/// <summary> Implementation of the reader for working with memory buffers. </summary>
	internal class ByteArrayReader: LittleEndianReader
	{
		/// <summary> Marks the current read position. </summary>
		public override void Mark()
		{
            // Stores the index of the last byte read, so a later Reset makes the next read repeat
            // the byte after it.
            markPosition = this.position;
        }

		/// <summary> Underlying data buffer. </summary>
		private byte[] buffer;
		/// <summary> Current read position. </summary>
		private int position;
		/// <summary> Current buffer length. </summary>
		private int length;
		/// <summary> Internal mark position. </summary>
		private int markPosition;

		/// <summary> Returns to the marked position, if any, and clears the mark. </summary>
		public override void Reset()
		{
			// A mark of -1 means none is set. The mark is cleared either way, so a second Reset
			// without a new Mark leaves the position unchanged.
			if (this.markPosition > -1)
			{
				this.position = this.markPosition;
			}
			this.markPosition = -1;
        }

        /// <summary> Moves the cursor so that the next read starts at the given offset. </summary>
        /// <param name="b"> The offset of the next byte to read. </param>
        public override void SetPosition(int b)
		{
			// The position field holds the index of the last byte read, not of the next one, so
			// storing b - 1 makes the following read return buffer[b]. SetPosition(0) leaves
			// position at -1, the same state as before any read.
			this.position = (b - 1);
		}

		/// <summary> Returns the number of assumed available bytes for the buffer. </summary>
		/// <returns> The number of bytes remaining. </returns>
		public override int GetRemaining()
		{
			// Counts the bytes after the last one read. With length 10 and position -1 this gives
			// 10; after three single-byte reads position is 2 and it gives 7.
			return length - (position + 1);
		}

		/// <summary> Returns if there is more data remaining.. </summary>
		/// <returns> True if there is more data to read; false otherwise. </returns>
		public override bool ReadBoolean()
		{
			// Despite its name, this only reports whether at least one unread byte is left. It
			// reads nothing and does not move the position.
			return (position + 1 < length);
		}

		/// <summary> Offsets the stream cursor by the specified number of position. </summary>
		/// <param name="b"> Description of the Parameter </param>
		public override void Skip(int b)
		{
			// Moves the position by b bytes; a negative b moves it back.
			position += b;
		}

		/// <summary> Reads a single byte from the buffer. </summary>
		/// <returns> A byte value </returns>
		public override int ReadInt32()
		{
			// Pre-increments, so afterwards position again names the byte just read. The mask
			// keeps the result in 0..255.
			return (0xff & buffer[++position]);
		}

		/// <summary> Reads the specified number of bytes from the bufer. </summary>
		/// <param name="b"> The array to read into. </param>
		/// <param name="c"> The position in the array to start at. </param>
		/// <param name="d"> The number of bytes to read. </param>
		/// <returns> The number of bytes actually read. </returns>
		public override int ReadBytes(byte[] b, int c, int d)
		{
			// Copies d bytes starting just after the last byte read, then advances by the same d,
			// so position ends on the last byte copied. The return value is always the d passed
			// in.
			SystemHelpers.CopyArray(buffer, position + 1, b, c, d);
			position += d;
			return d;
		}

		/// <summary> Empty byte array instance to use as a default. </summary>
		private static byte[] emptyBuffer = new byte[0];
	}
    /// <summary> Collects written bytes in a memory buffer. </summary>
    internal class ByteArrayWriter : ByteWriterBase
    {
        private ResettableBuffer buffer;

        /// <summary> Initializes a new instance of the object. </summary>
        public ByteArrayWriter()
        {
            this.buffer = new ResettableBuffer();
        }

        /// <summary> Writes a range of bytes to the buffer. </summary>
        /// <param name="a">The source bytes.</param>
        /// <param name="b">The offset in the source.</param>
        /// <param name="c">The number of bytes to write.</param>
        public override void Write(byte[] a, int b, int c)
        {
            try
            {

                // Exceptions from the buffer are handed to ReportError instead of leaving this
                // method directly.
                this.buffer.WriteRange(a, b, c);

            }
            catch (Exception ex)
            {

                this.ReportError(ex);

            }

        }

        /// <summary> Returns the number of bytes written by this instance. </summary>
        /// <returns> The number of bytes written. </returns>
        public override int GetLength()
        {
            return (int)this.buffer.ToArray2();
        }

        /// <summary> Returns a copy of all bytes written to this instance. </summary>
        /// <returns> All of the bytes written. </returns>
        public override byte[] ToArray()
        {
            return this.buffer.GetContents();
        }

        /// <summary> Clears all supplied data. </summary>
        public override void Clear()
        {
            this.buffer.IsSeekable();
        }
    }
}
