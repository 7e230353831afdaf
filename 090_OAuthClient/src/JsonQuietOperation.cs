using System;

using MelmeTro;
using EvdeFen.Sql;

namespace OAuthClient {
  /// <summary>
  /// Drops the error table, ignoring any failure.
  /// </summary>
  internal class JsonQuietOperation : JsonProviderBase, MIRORELOperation
  {

    /* Entry point */
    public void Exec(MIRORELContext ctx)
    {
      try {
        Initialize(ctx);
        DropErrorTable();
      } catch (Exception) {
        /* Silent, to ensure permissions to the method is not a factor. */
      }
    }

    public String Info() {
      return "";
    }
  }
}
