using System;

namespace DataAccess {
  internal abstract partial class RealDbDataAccess {
    /// <summary>
    /// The unsigned codes are the signed codes plus 1000. Both forms map to the form that
    /// isUnsigned asks for.
    /// </summary>
    public static int AdjustUnsignedType(int typeCode, bool isUnsigned) {
      switch (typeCode) {
      case 2:
      case 1002:
        return isUnsigned ? 1002 : 2;
      case 10:
      case 1010:
        return isUnsigned ? 1010 : 10;
      case 11:
      case 1011:
        return isUnsigned ? 1011 : 11;
      case 12:
      case 1012:
        return isUnsigned ? 1012 : 12;
      default:
        return typeCode;
      }
    }

    public static int ToInt32OrDefault(object value, int defaultValue) {
      if (value == null || value == DBNull.Value) {
        return defaultValue;
      }

      return Convert.ToInt32(value);
    }

    public static short ToInt16OrDefault(object value, short defaultValue) {
      if (value == null || value == DBNull.Value) {
        return defaultValue;
      }

      return Convert.ToInt16(value);
    }

    public static bool ToBooleanOrDefault(object value, bool defaultValue) {
      if (value == null || value == DBNull.Value) {
        return defaultValue;
      }

      return Convert.ToBoolean(value);
    }

    public static string ToStringOrDefault(object value, string defaultValue) {
      if (value == null || value == DBNull.Value) {
        return defaultValue;
      }

      return Convert.ToString(value);
    }

    public static string GetDbTypeName(int typeCode) {
      if (typeCode == 1) {
        return "BINARY";
      }
      if (typeCode == 3) {
        return "BIT";
      }
      if (typeCode == 5) {
        return "DATE";
      }
      if (typeCode == 6) {
        return "TIMESTAMP";
      }
      if (typeCode == 17) {
        return "TIME";
      }
      if (typeCode == 7) {
        return "DECIMAL";
      }
      if (typeCode == 8) {
        return "DOUBLE";
      }
      if (typeCode == 2) {
        return "TINYINT";
      }
      if (typeCode == 10) {
        return "SMALLINT";
      }
      if (typeCode == 11) {
        return "INTEGER";
      }
      if (typeCode == 12) {
        return "BIGINT";
      }
      if (typeCode == 15) {
        return "FLOAT";
      }
      if (typeCode == 16) {
        return "VARCHAR";
      }
      if (typeCode == 23) {
        return "CHAR";
      }
      if (typeCode == 9) {
        return "UUID";
      }
      if (typeCode == 1002) {
        return "UNSIGNED TINYINT";
      }
      if (typeCode == 1010) {
        return "UNSIGNED SMALLINT";
      }
      if (typeCode == 1011) {
        return "UNSIGNED INTEGER";
      }
      if (typeCode == 1012) {
        return "UNSIGNED BIGINT";
      }

      return "VARCHAR";
    }
  }
}
