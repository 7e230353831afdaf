/*
 * Defines the connector's exception type and two small helpers. ConnectorException carries a
 * source code and a detail string alongside its message. ValueParser converts trimmed strings to
 * int or bool and reports bad input as ConnectorException, and CancellationFlag holds a cancel
 * flag that other threads can see.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using EvdeFen.Sql;

namespace ODataProvider {
  internal class CancellationFlag {
    /// <summary>
    /// Volatile, so a Cancel call on one thread is seen by reads on other threads without locking.
    /// </summary>
    private volatile bool cancelled;
    public void Cancel() {
      cancelled = true;
    }
  }
  [Serializable]
  internal class ConnectorException : System.Exception {
    private string code;
    private string details;
    public ConnectorException(string errorCode, string message) : base(message) {
      code = errorCode;
      // Details default to the code and the message joined by a double dash. For example, code 300
      // with message Bad gives 300 -- Bad, and a null code gives -- Bad.
      details = (errorCode == null ? "" : errorCode) + " -- " + message;
    }

    public ConnectorException(string errorCode, string message, System.Exception inner) : base(message, inner) {
      code = errorCode;
      details = (errorCode == null ? "" : errorCode) + " -- " + message;
    }

    public ConnectorException(string errorCode, string message, string detailText) : base(message) {
      code = errorCode;
      details = detailText;
    }

    public string GetErrorCode() {
      return Message;
    }

    public string GetDetails() {
      return details;
    }

    public void SetDetails(string value) {
      details = value;
    }

    public string GetSourceCode() {
      return code;
    }

    [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      if (info == null) {
        throw new System.ArgumentNullException("info");
      }
      info.AddValue("GetDetails", GetDetails());
      info.AddValue("GetCode", GetSourceCode());
      base.GetObjectData(info, context);
    }
  }
  internal class ValueParser {
    /// <summary>
    /// Null returns 0 and spaces are trimmed, so " 42 " yields 42. Both "4x" and a value too large
    /// for int throw ConnectorException.
    /// </summary>
    public static int ParseInt(string value) {
      if (value == null) {
        return 0;
      }
      try {
        return Int32.Parse(value.Trim());
      }
      catch (Exception) {
        throw new ConnectorException("mirorel:StrFormat", "Error parsing integer value [" + value + "]");
      }
    }

    /// <summary>
    /// Accepts 1, yes or true and 0, no or false after trimming, with the words compared
    /// case-insensitively. Null gives false, and anything else, such as maybe, throws.
    /// </summary>
    public static bool ParseBool(string value) {
      if (value == null) {
        return false;
      }
      value = value.Trim();
      if (value.Equals("1") || value.ToLower().Equals("yes") || value.ToLower().Equals("true")) {
        return true;
      }
      if (value.Equals("0") || value.ToLower().Equals("no") || value.ToLower().Equals("false")) {
        return false;
      }
      throw new ConnectorException("mirorel:StrFormat", "Error parsing boolean value [" + value + "]");
    }
  }
}
