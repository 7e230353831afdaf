using System;

namespace DataAccess {
  // A type code's name and the date test of a code, which other files call.
  internal abstract partial class RealDbDataAccess {
    public static string GetTypeNameForCode(int typeCode) {
      switch (typeCode) {
      case 1:
        return "binary";
      case 3:
        return "boolean";
      case 5:
        return "date";
      case 6:
        return "datetime";
      case 7:
        return "decimal";
      case 8:
        return "double";
      case 2:
        return "tinyint";
      case 10:
        return "smallint";
      case 11:
        return "integer";
      case 12:
        return "bigint";
      case 15:
        return "float";
      case 16:
        return "string";
      case 23:
        return "string";
      case 17:
        return "time";
      case 13:
        return "object";
      case 9:
        return "UUID";
      default:
        return "";
      }
    }

    public static bool IsDateTypeCode(int typeCode) {
      return typeCode == 17 || typeCode == 5 || typeCode == 6;
    }
  }
}
