/*
 * A mutable pair of strings whose fields start as empty strings rather than null.
 */
using System.Resources;
using EvdeFen.Sql;
using System.Security.Cryptography.X509Certificates;
using System.Security;
using System.Security.Authentication;
using System.Net.Security;

namespace ODataProvider {
  internal class StringPair {
    public string Key = "";
    public string Value = "";
  }
}
