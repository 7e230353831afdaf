/*
 * Adds level filtering, hex dumps and exception text on top of LoggerAdapter. The overloads that
 * write drop levels above MaxLevel. The string overloads join the module name and description with
 * no separator and pass them, with any arguments, to Handle, swallowing any exception. The byte
 * overloads turn a buffer into hex text and log it through the string overloads, and LogException
 * does the same with an exception's message, type name and stack trace. The simpler overloads
 * forward to fuller ones, so a subclass that overrides the tokenized Log also receives dumps and
 * exceptions.
 */
using System;
using System.Text;
using EvdeFen.Sql;

namespace DataAccess
{
  internal class ModuleLogger : LoggerAdapter
  {
    public ModuleLogger(LogHandle logWriter, String pre)
        : base(logWriter, pre)
    {
    }

    public int GetLevel()
    {
      return MaxLevel;
    }

    [System.Obsolete]
    public override void Log(int level, String moduleName, String description)
    {
      Log(level, moduleName, description, (String[])null);
    }

    [System.Obsolete]
    public override void Log(int level, String moduleName, String description, String errorCode, String sQLState)
    {
      Log(level, moduleName, description, (String[])null, errorCode, sQLState);
    }

    [System.Obsolete]
    public override void Log(int level, String moduleName, byte[] buffer)
    {
      // A null buffer throws NullReferenceException here, before any level check.
      Log(level, moduleName, buffer, 0, buffer.Length);
    }

    [System.Obsolete]
    public override void Log(int level, String moduleName, byte[] buffer, String errorCode, String sQLState)
    {
      Log(level, moduleName, buffer, 0, buffer.Length, errorCode, sQLState);
    }

    [System.Obsolete]
    public override void Log(int level, String moduleName, byte[] b, int start, int length)
    {
      if (level > MaxLevel)
        return;

      StringBuilder sb = new StringBuilder();
      sb.Append("\r\n");
      bool first = true;
      String module = moduleName;
      // length is compared with the absolute index blockStart, so bytes from start up to index
      // length - 1 are dumped; for example, start 10 and length 20 dump 10 bytes.
      int blockStart = start;
      // Each byte becomes two characters from HexDigits, high nibble first, then a space, with a
      // line break after every 16 bytes. A segment holds at most 4096 bytes and is logged on its
      // own; the second and later segments go under the module name plus " (Continued)". Example:
      // 5000 bytes from 0 give one 4096-byte segment of 256 lines and one 904-byte segment.
      while (blockStart < length)
      {
        for (int i = 1; blockStart < length && i <= 4096; ++blockStart, ++i)
        {
          byte value = b[blockStart];
          sb.Append(HexDigits[(value >> 4) & 0x0F]);
          sb.Append(HexDigits[value & 0x0F]);
          sb.Append(" ");

          //wrap each line after 16 bytes
          if (i % 16 == 0)
          {
            sb.Append("\r\n");
          }
        }

        //log a segment of the buffer
        Log(level, module, sb.ToString());
        sb.Length = 0;
        sb.Append("\r\n");

        if (first)
        {
          module = moduleName + " (Continued)";
        }
        first = false;
      }
    }

    [System.Obsolete]
    public override void Log(int level, String moduleName, byte[] b, int start, int length, String errorCode, String sQLState)
    {
      if (level > MaxLevel)
        return;

      StringBuilder sb = new StringBuilder();
      sb.Append("\r\n");
      bool first = true;
      String module = moduleName;
      int blockStart = start;
      // Same segmenting and bounds as the overload above, with the error code and SQL state passed
      // along with every segment.
      while (blockStart < length)
      {
        for (int i = 1; blockStart < length && i <= 4096; ++blockStart, ++i)
        {
          byte value = b[blockStart];
          sb.Append(HexDigits[(value >> 4) & 0x0F]);
          sb.Append(HexDigits[value & 0x0F]);
          sb.Append(" ");

          //wrap each line after 16 bytes
          if (i % 16 == 0)
          {
            sb.Append("\r\n");
          }
        }

        //log a segment of the buffer
        Log(level, module, sb.ToString(), errorCode, sQLState);
        sb.Length = 0;
        sb.Append("\r\n");

        if (first)
        {
          module = moduleName + " (Continued)";
        }
        first = false;
      }
    }

    [System.Obsolete]
    public override void Log(int level, String moduleName, String description, String[] tokenizedArgs, String errorCode, String sQLState)
    {
      if (level > MaxLevel)
        return;

      try
      {
        if (Handle != null)
        {
          String formatString = moduleName == null ? description : moduleName + description;
          Handle.EmitWithArgs(level, formatString, tokenizedArgs, errorCode, sQLState);
        }
      }
      catch (System.Exception)
      {
      }
    }

    [System.Obsolete]
    public override void Log(int level, String moduleName, String description, String[] tokenizedArgs)
    {
      if (level > MaxLevel)
        return;

      try
      {
        if (Handle != null)
        {
          String formatString = moduleName == null ? description : moduleName + description;
          Handle.EmitArray(level, formatString, tokenizedArgs);
        }
      }
      catch (System.Exception)
      {
      }
    }

    [System.Obsolete]
    public override void LogException(int level, String tag, System.Exception e)
    {
      // Level 0 passes the level check even when MaxLevel is below 0; a null exception logs
      // nothing.
      if (level > MaxLevel && level != 0)
        return;
      if (e == null)
        return;
      String className = e.GetType().FullName;
      Log(level, tag, ExceptionMessages.J(e) + "\r\n" + className + "\r\n" + BuildStackTrace(e));
    }
  }

}//eof
