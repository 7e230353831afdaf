/*
 * Lists the operation kinds the request classes use, and the op query value each one sends.
 */
using MelmeTro;

namespace OAuthClient {
internal class OperationNames {
  /// <summary>
  /// The values are not consecutive; numbers such as 3, 7 and 9 to 15 have no member. Casting one
  /// of those numbers to OperationKind gives a value that GetOperationName turns into an empty
  /// string.
  /// </summary>
  internal enum OperationKind {
    Open = 0,
    GetFileStatus = 1,
    ListStatus = 2,
    GetContentSummary = 4,
    GetFileChecksum = 5,
    GetHomeDirectory = 6,
    GetTrashRoot = 8,
    Create = 16,
    MakeDirectories = 17,
    CreateSymlink = 18,
    Rename = 19,
    SetOwner = 21,
    SetPermission = 22,
    CreateSnapshot = 26,
    RenameSnapshot = 27,
    Append = 31,
    Concat = 32,
    Truncate = 33,
    Delete = 35,
    DeleteSnapshot = 36
  }
  /// <summary>
  /// Maps by kind, not by number. Each of the 20 defined kinds returns its name in capitals, except
  /// MakeDirectories, which returns "MKDIRS". For example, GetFileStatus gives "GETFILESTATUS" and
  /// (OperationKind)3 gives "".
  /// </summary>
  public static string GetOperationName (OperationNames .OperationKind kind) {
    switch (kind) {
      case OperationNames .OperationKind .Open:
        return "OPEN";
      
      case OperationNames .OperationKind .GetFileStatus:
        return "GETFILESTATUS";
      
      case OperationNames .OperationKind .ListStatus:
        return "LISTSTATUS";
      
      case OperationNames .OperationKind .GetHomeDirectory:
        return "GETHOMEDIRECTORY";
      
      case OperationNames .OperationKind .GetTrashRoot:
        return "GETTRASHROOT";
      
      case OperationNames .OperationKind .GetFileChecksum:
        return "GETFILECHECKSUM";
      
      case OperationNames .OperationKind .GetContentSummary:
        return "GETCONTENTSUMMARY";
      
      case OperationNames .OperationKind .Concat:
        return "CONCAT";
      
      case OperationNames .OperationKind .Truncate:
        return "TRUNCATE";
      
      case OperationNames .OperationKind .Append:
        return "APPEND";
      
      case OperationNames .OperationKind .Create:
        return "CREATE";
      
      case OperationNames .OperationKind .SetPermission:
        return "SETPERMISSION";
      
      case OperationNames .OperationKind .SetOwner:
        return "SETOWNER";
      
      case OperationNames .OperationKind .Rename:
        return "RENAME";
      
      case OperationNames .OperationKind .MakeDirectories:
        return "MKDIRS";
      
      case OperationNames .OperationKind .CreateSymlink:
        return "CREATESYMLINK";
      
      case OperationNames .OperationKind .CreateSnapshot:
        return "CREATESNAPSHOT";
      
      case OperationNames .OperationKind .RenameSnapshot:
        return "RENAMESNAPSHOT";
      
      case OperationNames .OperationKind .DeleteSnapshot:
        return "DELETESNAPSHOT";
      
      case OperationNames .OperationKind .Delete:
        return "DELETE";
      default:
        return "";
    }
  }
}
}
