// The choice of a cache column's type from ChangeCaptureAccess's type map, whose twin is 088's first-commit
// (RealDbDataAccess.FindDataType and GetTypeArguments, which 088's TableHelper calls where 089's SqlTableHelper2 calls
// U and X): MapColumnType (U as SqlTableHelper2 names it), the type for a name, size, precision and scale; X, the type's
// name with the arguments of its column definition (SplitTypeDefinition as SqlNameNormalizer calls it, with MapColumnType as
// MapDataType); GetSystemTypeName, the name of a type code (087's GetTypeNameByCode); KK/IsUnicodeType the unsigned codes,
// IsScaleOnlyType/KG the date codes.
using System;

namespace ODataProvider {
    internal abstract partial class ChangeCaptureAccess {
        /// <summary>
        /// Aliases are checked first, then the type code, then for numeric types the next larger code. Among the
        /// candidates the smallest whose maximum U holds the size wins (the precision for numeric types, the scale
        /// for date types, else the length; -1 is unlimited); when none holds it, the first candidate is kept.
        /// </summary>
        public virtual TypeMapping MapColumnType(string typeName, int length, int precision, int scale, bool isUnsigned) {
            ObjectList candidates = new ObjectList();
            int typeCode = AdjustUnsignedType(GetDataType(typeName), isUnsigned);
            foreach (TypeMapping type in typeMappings) {
                if (type.aqy != null && Array.Exists(type.aqy, alias => StringUtil.TL(alias, typeName))) {
                    candidates.Add(type);
                }
            }
            if (candidates.Count == 0) {
                foreach (TypeMapping type in typeMappings) {
                    if (type.V == typeCode) {
                        candidates.Add(type);
                    }
                }
            }
            if (candidates.Count == 0 && IsNumericTypeCode(typeCode)) {
                typeCode = NextNumericTypeCode(typeCode);
                foreach (TypeMapping type in typeMappings) {
                    if (type.V == typeCode) {
                        candidates.Add(type);
                    }
                }
            }
            if (candidates.Count == 0) {
                throw new ConnectorException("ChangeCaptureAccess", "The data type " + typeName + " is not supported in DDL statement.");
            }
            int size = IsNumericTypeCode(typeCode) ? precision : IsDateTypeCode(typeCode) ? scale : length;
            if (size == -1) {
                size = int.MaxValue;
            }
            TypeMapping best = null;
            foreach (TypeMapping candidate in candidates) {
                if (best == null) {
                    best = candidate;
                } else if (size <= candidate.U && (size > best.U || candidate.U < best.U)) {
                    best = candidate;
                }
            }
            return best;
        }

        public TypeMapping U(string typeName, int length, int precision, int scale, bool isUnsigned) { return MapColumnType(typeName, length, precision, scale, isUnsigned); }

        /// <summary>MapColumnType as SqlNameNormalizer's column definitions call it, with X as SplitTypeDefinition.</summary>
        public TypeMapping MapDataType(string typeName, int length, int precision, int scale, bool isUnsigned) { return MapColumnType(typeName, length, precision, scale, isUnsigned); }

        public static string[] SplitTypeDefinition(TypeMapping type, int length, int precision, int scale) { return X(type, length, precision, scale); }

        /// <summary>An unsigned integer code (088's RealDbDataAccess.IsUnsignedType): KK, a column's "IsUnsigned" extra info in
        /// SqlTableHelper2, and IsUnicodeType, whose result SqlNameNormalizer hands to MapDataType's unsigned flag.</summary>
        public static bool KK(int typeCode) { return typeCode == 1002 || typeCode == 1010 || typeCode == 1011 || typeCode == 1012; }

        public static bool IsUnicodeType(int typeCode) { return KK(typeCode); }

        /// <summary>A date or time code, whose declared size is its scale: IsScaleOnlyType (SqlNameNormalizer gives it only a scale)
        /// and KG (MetadataOverrideResultSet takes an override's size as its scale), the date types whose scale MapColumnType sizes.</summary>
        public static bool IsScaleOnlyType(int typeCode) { return IsDateTypeCode(typeCode); }

        public static bool KG(int typeCode) { return IsDateTypeCode(typeCode); }

        /// <summary>
        /// {type name, argument 1, argument 2}, "" for an argument not used. Numeric: a fixed type (Q) takes its
        /// maximum precision and scale (C); else the precision is cut to U (the scale then a third of it) and the
        /// scale kept within 0..min(C, precision). Date: precision and scale within 0..U, U for a fixed type. Other:
        /// the length within 1..U ("max" for a "max length" type), U for a fixed-length type (A).
        /// </summary>
        public static string[] X(TypeMapping type, int length, int precision, int scale) {
            string[] arguments = null;
            string parameters = type.J ?? "";
            if (IsNumericTypeCode(type.V)) {
                bool hasPrecision = parameters.Contains("precision");
                bool hasScale = hasPrecision && parameters.Contains("scale");
                int maxScale = StringUtil.Tk(type.C, -1);
                if (type.Q) {
                    precision = type.U;
                    scale = maxScale;
                } else {
                    if (precision < 1) {
                        precision = type.U;
                    } else if (precision > type.U) {
                        precision = type.U;
                        scale = precision / 3;
                    }
                    if (scale < 0) {
                        scale = 0;
                    }
                    if (scale > maxScale) {
                        scale = maxScale;
                    }
                    if (scale > precision) {
                        scale = precision;
                    }
                }
                if (hasScale) {
                    arguments = new string[] { "" + precision, "" + scale };
                } else if (hasPrecision) {
                    arguments = new string[] { "" + precision };
                }
            } else if (IsDateTypeCode(type.V)) {
                bool hasPrecision = parameters.Contains("precision");
                bool hasScale = !hasPrecision && parameters.Contains("scale");
                if (type.Q) {
                    precision = type.U;
                    scale = type.U;
                } else {
                    if (precision < 0 || precision > type.U) {
                        precision = type.U;
                    }
                    if (scale < 0 || scale > type.U) {
                        scale = type.U;
                    }
                }
                if (hasScale || hasPrecision) {
                    arguments = new string[] { "" + precision, "" + scale };
                }
            } else {
                bool hasMaxLength = parameters.Contains("max length");
                bool hasLength = !hasMaxLength && parameters.Contains("length");
                if (type.A) {
                    if (hasMaxLength) {
                        arguments = new string[] { "max" };
                    } else if (hasLength) {
                        arguments = new string[] { "" + type.U };
                    }
                } else if (hasLength) {
                    arguments = new string[] { "" + (length < 1 || length > type.U ? type.U : length) };
                }
            }
            if (arguments == null || arguments.Length == 0) {
                return new string[] { type.D, "", "" };
            }
            return new string[] { type.D, arguments[0], arguments.Length == 1 ? "" : arguments[1] };
        }

        /// <summary>The name of a type code that a column's "SystemDataType" extra info holds, "" for an unknown code (087's RealDbDataAccessBase.GetTypeNameByCode, at the same place of its OracleConnector).</summary>
        public static string GetSystemTypeName(int typeCode) {
            switch (typeCode) {
                case 1: return "binary";
                case 3: return "boolean";
                case 5: return "date";
                case 6: return "datetime";
                case 7: return "decimal";
                case 8: return "double";
                case 2: return "tinyint";
                case 10: return "smallint";
                case 11: return "integer";
                case 12: return "bigint";
                case 15: return "float";
                case 16: return "string";
                case 17: return "time";
                case 13: return "object";
                case 9: return "UUID";
                default: return "";
            }
        }

        /// <summary>The unsigned codes are the signed ones plus 1000; either form becomes the one isUnsigned asks for.</summary>
        private static int AdjustUnsignedType(int typeCode, bool isUnsigned) {
            switch (typeCode) {
                case 2: case 1002: return isUnsigned ? 1002 : 2;
                case 10: case 1010: return isUnsigned ? 1010 : 10;
                case 11: case 1011: return isUnsigned ? 1011 : 11;
                case 12: case 1012: return isUnsigned ? 1012 : 12;
                default: return typeCode;
            }
        }

        /// <summary>The signed type that holds the values of a numeric type (088's TableHelper.MapDataTypeCode).</summary>
        private static int NextNumericTypeCode(int typeCode) {
            switch (typeCode) {
                case 2: case 1002: return 10;
                case 10: case 1010: return 11;
                case 11: case 1011: case 1012: return 12;
                default: return typeCode;
            }
        }

        private static bool IsNumericTypeCode(int typeCode) {
            return typeCode == 11 || typeCode == 12 || typeCode == 10 || typeCode == 15 || typeCode == 8 || typeCode == 7 || typeCode == 2 || typeCode == 1002 || typeCode == 1010 || typeCode == 1011 || typeCode == 1012;
        }

        private static bool IsDateTypeCode(int typeCode) {
            return typeCode == 17 || typeCode == 5 || typeCode == 6;
        }
    }
}
