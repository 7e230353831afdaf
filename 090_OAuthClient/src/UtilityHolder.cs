/*
 * Declares UtilityHolder, an empty class whose only constructor is private.
 */
namespace OAuthClient
{
using System.Runtime.CompilerServices;
  using System.Xml.Schema;
using OAuthClient;
  
  class UtilityHolder {
      UtilityHolder() {
      }
  }
}
