/*
 * Implements both listener interfaces with methods that discard their arguments, so a request can
 * run without anything acting on its events; OAuthClient installs a fresh instance as each token
 * request's primary sink. Every method is empty except NI, which writes to the array it is given.
 */
using System;

namespace DataAccess
{
  /// <summary>
  /// Request listener that ignores all events.
  /// </summary>
  sealed class NullRequestListener : IWriteSink, IHttpContext
  {
    /// <inheritdoc />
    public void uZ(int arg1, String arg2)
    {
    }

    /// <inheritdoc />
    public void QZ(String arg1, int arg2, String arg3)
    {
    }

    /// <inheritdoc />
    public void WO(int arg1, String arg2)
    {
    }

    /// <inheritdoc />
    public void Pe(int arg)
    {
    }

    /// <inheritdoc />
    public void WX(int arg1, String arg2)
    {
    }

    /// <inheritdoc />
    public void WN(String arg1, String arg2)
    {
    }

    /// <inheritdoc />
    public void HO(int arg1, String arg2, String arg3)
    {
    }

    /// <inheritdoc />
    public void Wy(String arg1, bool[] arg2)
    {
    }

    /// <inheritdoc />
    public void XF(String arg1, String arg2, String arg3, String arg4, String arg5, bool arg6)
    {
    }

    /// <inheritdoc />
    public void NI(byte[] arg1, String arg2, String arg3, String arg4, bool[] arg5)
    {
      // Reports true through the first slot of the caller's array; a null or empty array throws
      // here instead.
      arg5[0] = true;
    }

    /// <inheritdoc />
    public void Pu(String arg)
    {
    }

    /// <inheritdoc />
    public void PW(int arg)
    {
    }

    /// <inheritdoc />
    public void HX(String arg1, int arg2, String arg3)
    {
    }

    /// <inheritdoc />
    public void BW(int arg1, long arg2, int arg3, byte[] arg4)
    {
    }
  }
}
