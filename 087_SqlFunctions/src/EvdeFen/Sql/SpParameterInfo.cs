/*
 * Describes one stored-procedure parameter or result column: ordinal, id, owning catalog, schema
 * and procedure, name, role, type code, size, precision, scale, nullability, required flag, type
 * name, description and extra named values read through InfoUtilities. All fields are readonly.
 * CreateFrom either replaces every field while keeping the base extra list, or keeps them all and
 * builds a new extra list from the base list and a hashtable. Clone shares the extra list by
 * reference.
 */
using System.Collections;
using System.Collections.Generic;

namespace EvdeFen.Sql {
	public sealed partial class SpParameterInfo : IExtraInfo
	{
		/// <summary>
		/// Role codes held in _paramType; their numbering differs from the QueryParameter DIR_
		/// constants, where out is 1 and return is 3, while here out is 4 and return is 5, so the
		/// two sets are not interchangeable as numbers.
		/// </summary>
		public const int PROC_PARAM_TYPE_UNKNOWN = 0;
        
		public const int PROC_PARAM_TYPE_IN = 1;
        
		public const int PROC_PARAM_TYPE_INOUT = 2;

		public const int PROC_PARAM_TYPE_RESULT = 3;
        
		public const int PROC_PARAM_TYPE_OUT = 4;
        
        public const int PROC_PARAM_TYPE_RETURN = 5;
        
        public const int PROC_PARAM_TYPE_RESULT_COLUMN = 6;
		

		private readonly int _ordinal;
		private readonly string _id;
		private readonly string _catalogName;
		private readonly string _schemaName;
		private readonly string _procedureName;
		private readonly string _parameterName;
		/// <summary>
		/// One of the PROC_PARAM_TYPE constants, though the constructor accepts any int.
		/// </summary>
		private readonly int _paramType;
		/// <summary>
		/// A type code, kept apart from the readable _dataTypeName.
		/// </summary>
		private readonly int _dataType;
		private readonly int _columnSize;
		private readonly int _precision;
		private readonly int _scale;
		private readonly bool _isNullable;
		private readonly bool _isRequired;
		private readonly string _dataTypeName;
		private readonly string _description;
		private readonly IList<string> _extraInfo;


		/// <summary>
		/// Arguments map to fields one to one in the order given; with sixteen positional
		/// parameters, swapping the int arguments columnSize, precision and scale still compiles.
		/// </summary>
		public SpParameterInfo(int ordinal, string id, string catalogName, string schemaName, string procedureName, string parameterName, int paramType, int dataType, int columnSize, int precision, int scale, bool isNullable, bool isRequired, string dataTypeName, string description, IList<string> extraInfo)
		{
			_ordinal = ordinal;
			_id = id;
			_catalogName = catalogName;
			_schemaName = schemaName;
			_procedureName = procedureName;
			_parameterName = parameterName;
			_paramType = paramType;
			_dataType = dataType;
			_columnSize = columnSize;
			_precision = precision;
			_scale = scale;
			_isNullable = isNullable;
			_isRequired = isRequired;
			_dataTypeName = dataTypeName;
			_description = description;
			_extraInfo = extraInfo;
		}


		/// <summary>
		/// baseInfo must be non-null; only its extra list survives, and every other field comes
		/// from the arguments.
		/// </summary>
		public static SpParameterInfo CreateFrom(SpParameterInfo baseInfo, int ordinal, string id, string catalogName, string schemaName, string procedureName, string parameterName, int paramType, int dataType, int columnSize, int precision, int scale, bool isNullable, bool isRequired, string dataTypeName, string description)
		{
			return new SpParameterInfo(ordinal, id, catalogName, schemaName, procedureName, parameterName, paramType, dataType, columnSize, precision, scale, isNullable, isRequired, dataTypeName, description, baseInfo._extraInfo);
		}


        /// <summary>
        /// Keeps every field of baseInfo and replaces only the extra list with what
        /// InfoUtilities.CreateExtraInfo builds from the base list and the hashtable.
        /// </summary>
        public static SpParameterInfo CreateFrom(SpParameterInfo baseInfo, Hashtable extraInfo)
		{
			return new SpParameterInfo(baseInfo._ordinal, baseInfo._id, baseInfo._catalogName, baseInfo._schemaName, baseInfo._procedureName, baseInfo._parameterName, baseInfo._paramType, baseInfo._dataType, baseInfo._columnSize, baseInfo._precision, baseInfo._scale, baseInfo._isNullable, baseInfo._isRequired, baseInfo._dataTypeName, baseInfo._description, InfoUtilities.CreateExtraInfo(baseInfo._extraInfo, extraInfo));
		}


		public int GetOrdinal()
		{
			return _ordinal;
		}

		public string GetId()
		{
			return _id;
		}

		public string GetCatalogName()
		{
			return _catalogName;
		}

		public string GetSchemaName()
		{
			return _schemaName;
		}

		public string GetProcedureName()
		{
			return _procedureName;
		}

		public string GetParameterName()
		{
			return _parameterName;
		}

		public int GetParamType()
		{
			return _paramType;
		}

		public int GetDataType()
		{
			return _dataType;
		}

		public int GetColumnSize()
		{
			return _columnSize;
		}

		public int GetPrecision()
		{
			return _precision;
		}

		public int GetScale()
		{
			return _scale;
		}

		public bool GetIsNullable()
		{
			return _isNullable;
		}


        /**
         * Flag indicating whether this Parameter is required.
         * @return true if required; false if optional
         */
        public bool GetIsRequired()
        {
            return _isRequired;
        }


		public string GetDataTypeName()
		{
			return _dataTypeName;
		}

		public string GetDescription()
		{
			return _description;
		}


		public string GetExtraInfo(string infoName)
		{
			return InfoUtilities.GetExtraInfo(_extraInfo, infoName);
		}


		public string[] ListExtraInfoNames()
		{
			return InfoUtilities.ListExtraInfoNames(_extraInfo);
		}


		public SpParameterInfo Clone()
		{
			return new SpParameterInfo(_ordinal, _id, _catalogName, _schemaName, _procedureName, _parameterName, _paramType, _dataType, _columnSize, _precision, _scale, _isNullable, _isRequired, _dataTypeName, _description, _extraInfo);
		}
		
	}
}
