/*
 * DecodeFieldName reverses XML name encoding, and GetFieldTypeName maps a numeric field-type index
 * to a lowercase type name.
 */
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Xml.Schema;
using MelmeTro;
using System.Security.Cryptography.X509Certificates;

namespace OAuthClient {
internal class FieldTypeNames {
  public static string DecodeFieldName (string str) {
    // XmlConvert.DecodeName turns _xHHHH_ escapes back into characters, so "My_x0020_Field"
    // becomes "My Field". Text without escapes comes back unchanged.
    return System.Xml.XmlConvert.DecodeName (str);
  }
  /// <summary>
  /// Indexes 0 through 33 each return a fixed name. Both 0 and 2 give "text", and so does any value
  /// outside that range, including negatives. For example, 8 gives "boolean" and 34 gives "text".
  /// </summary>
  public static string GetFieldTypeName (int index) {
    switch (index) {
      case 0:
        return "text";
      
      case 1:
        return "integer";
      
      case 2:
        return "text";
      
      case 3:
        return "note";
      
      case 4:
        return "datetime";
      
      case 5:
        return "counter";
      
      case 6:
        return "choice";
      
      case 7:
        return "lookup";
      
      case 8:
        return "boolean";
      
      case 9:
        return "number";
      
      case 10:
        return "currency";
      
      case 11:
        return "url";
      
      case 12:
        return "computed";
      
      case 13:
        return "threading";
      
      case 14:
        return "guid";
      
      case 15:
        return "multichoice";
      
      case 16:
        return "gridchoice";
      
      case 17:
        return "calculated";
      
      case 18:
        return "file";
      
      case 19:
        return "attachments";
      
      case 20:
        return "user";
      
      case 21:
        return "recurrence";
      
      case 22:
        return "crossprojectlink";
      
      case 23:
        return "modstat";
      
      case 24:
        return "error";
      
      case 25:
        return "contenttypeid";
      
      case 26:
        return "pageseparator";
      
      case 27:
        return "threadindex";
      
      case 28:
        return "workflowstatus";
      
      case 29:
        return "alldayevent";
      
      case 30:
        return "workfloweventtype";
      
      case 31:
        return "geolocation";
      
      case 32:
        return "outcomechoice";
      
      case 33:
        return "maxitems";
      // Out-of-range indexes share the name of index 0 rather than failing.
      default:
        return "text";
    }
  }
}
}
