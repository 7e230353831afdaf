using Microsoft.Win32;
using MyFile.Data.Helper;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

internal static class DirectoryLocator
{
  private sealed class RegistryDirectoryEnumerator : IEnumerable<string>, IEnumerable, IEnumerator<string>, IEnumerator, IDisposable
  {
    private static readonly string[] RegistryKeys =
    {
      p.cf(1705311822),
      p.cf(1705311875),
      p.cf(1705311927),
      p.cf(1705312002),
      p.cf(1705312089)
    };

    private int state;
    private string currentPath;
    private readonly int threadId;

    [DebuggerHidden]
    public RegistryDirectoryEnumerator(int state)
    {
      this.state = state;
      this.threadId = Environment.CurrentManagedThreadId;
    }

    bool IEnumerator.MoveNext()
    {
      // State -2 means not yet enumerated, -1 means finished or in progress, and 0 to the key
      // count is the next key index to read; anything else ends enumeration.
      if (this.state < 0 || this.state > RegistryKeys.Length)
        return false;
      int index = this.state;
      // Set to -1 before reading so a registry failure leaves the enumerator finished.
      this.state = -1;
      while (index < RegistryKeys.Length)
      {
        string path = Registry.GetValue(RegistryKeys[index], p.cf(1705311858), (object) null) as string;
        index++;
        if (path != null && DirectoryHelper.IsDossierExiste(path))
        {
          this.currentPath = path;
          // Stores the index after the found key, so the next call resumes with the following key.
          this.state = index;
          return true;
        }
      }
      return false;
    }

    string IEnumerator<string>.Current => this.currentPath;

    object IEnumerator.Current => this.currentPath;

    IEnumerator<string> IEnumerable<string>.GetEnumerator()
    {
      // Only the creating thread may reuse this object for its first enumeration; any other call
      // gets a fresh enumerator starting at key 0.
      if (this.state == -2 && this.threadId == Environment.CurrentManagedThreadId)
      {
        this.state = 0;
        return this;
      }
      return new RegistryDirectoryEnumerator(0);
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return ((IEnumerable<string>) this).GetEnumerator();
    }

    void IEnumerator.Reset()
    {
      throw new NotSupportedException();
    }

    void IDisposable.Dispose()
    {
    }
  }
}
