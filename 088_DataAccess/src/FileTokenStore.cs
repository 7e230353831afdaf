/*
 * Keeps one text value in the file at `path`, ignoring the property name in every member, and
 * coordinates through a sibling file named `path` plus ".lock". GetProperty reads the file at
 * protection level 2 with default options, and SetProperty writes it the same way after creating
 * the parent directory. SetIntProperty waits until ContentInspector.Create succeeds on the lock
 * path. RemoveProperty passes the lock path to StringUtil.x.
 */
namespace DataAccess
{
  internal sealed class FileTokenStore : IPropertyStore
  {
    private static object lockObject = new object();
    private string path;

    internal FileTokenStore(string path)
    {
      this.path = path;
    }

    private string GetLockPath()
    {
      return this.path + ".lock";
    }

    /// <summary>
    /// Creates the directory that will hold the file if it is missing. A path with no directory
    /// part skips this.
    /// </summary>
    private void EnsureParentDirectory()
    {
      string directory = new ContentInspector(this.path).GetDirectory();
      if (StringUtil.IsNullOrEmpty(directory))
        return;
      ContentInspector inspector = new ContentInspector(directory);
      if (inspector.Exists())
        return;
      inspector.EnsureDirectory();
    }

    public bool HasProperty(string name)
    {
      // Returns true for any name, whether or not the file exists.
      return true;
    }

    public string GetProperty(string name)
    {
      if (!StringUtil.C(this.path))
        return null;
      return FileWriter.ReadProtectedText(FileUtilitiesOptions.Default, this.path, 2);
    }

    public void SetIntProperty(string name, int timeout)
    {
      this.EnsureParentDirectory();
      string lockPath = this.GetLockPath();
      long timeMillis = Clock.UnixTimeMillis();
      // timeout is in milliseconds, since it is added to Unix time in milliseconds; a timeout of
      // 5000 puts the deadline five seconds after now.
      long deadline = Clock.UnixTimeMillis() + timeout;
      // Before the loop, a lock path whose StringUtil.M value is older than one timeout is passed
      // to StringUtil.x. The loop repeats until the lock file is created here.
      if (StringUtil.M(lockPath) < timeMillis - timeout)
        StringUtil.x(lockPath);
      bool locked = new ContentInspector(lockPath).Create();
      while (!locked)
      {
        StringUtil.S(FileTokenStore.lockObject, 50, true);
        long now = Clock.UnixTimeMillis();
        // When StringUtil.M for the lock path rises above timeMillis, the wait window restarts
        // from now instead of counting down further.
        if (StringUtil.M(lockPath) > timeMillis)
        {
          timeMillis = now;
          deadline = Clock.UnixTimeMillis() + timeout;
        }
        else if (now > deadline)
        {
          // Once the deadline passes without such a change, the lock path goes to StringUtil.x and
          // a fresh window starts, so the creation attempt waits for the next pass.
          StringUtil.x(lockPath);
          timeMillis = now;
          deadline = Clock.UnixTimeMillis() + timeout;
        }
        else
          locked = new ContentInspector(lockPath).Create();
      }
    }

    public void SetProperty(string name, string value)
    {
      this.EnsureParentDirectory();
      // The whole file is replaced (append is false) at level 2, and the newline option has no
      // effect because append is false.
      FileWriter.WriteText(FileUtilitiesOptions.Default, value, this.path, 2, false);
    }

    public void RemoveProperty(string name)
    {
      // Only the lock path is handled here; the stored value file is left as it is.
      StringUtil.x(this.GetLockPath());
    }
  }
}
