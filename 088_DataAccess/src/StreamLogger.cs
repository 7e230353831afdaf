/*
 * A ModuleLogger that passes no LogHandle to its base and instead sends each finished message to
 * an INameProvider through SetName. The constructor sets MaxLevel from its level argument, and
 * level -1 always passes the level check. Detach drops the provider, after which IsEnabled is
 * false and nothing more is sent. The inherited byte and exception overloads end in the tokenized
 * Log override here, so their output reaches SetName as well.
 */
using System;
using System.Text;
using EvdeFen.Sql;

namespace DataAccess
{
  internal sealed class StreamLogger : ModuleLogger
  {
    private INameProvider m_metalLogger;

    internal StreamLogger(INameProvider metalLogger, int level, String logPrefix)
        : base(null, logPrefix)
    {
      m_metalLogger = metalLogger;
      MaxLevel = level;
    }

    public override bool IsEnabled(int level, ILogModule module)
    {
      if (level != -1 && level > MaxLevel)
      {
        return false;
      }
      if (m_metalLogger == null)
      {
        return false;
      }
      return true;

    }

    /// <summary>
    /// The module's text is built first and the description appended after it. The description is
    /// formatted through StringUtil.Ct only when arguments are given, and any exception is
    /// swallowed.
    /// </summary>
    public override void Log(int level, ILogModule module, String description, params Object[] arguments)
    {
      if (!IsEnabled(level, module))
      {
        return;
      }

      if (m_metalLogger != null)
      {
        try
        {
          bool hasModule = module != null;
          bool hasArguments = arguments != null && arguments.Length > 0;

          StringBuilder msgBuilder = new StringBuilder();
          if (hasModule)
          {
            module.Build(msgBuilder);
          }
          if (hasArguments)
          {
            description = StringUtil.Ct(description, true, arguments);
          }
          msgBuilder.Append(description);
          m_metalLogger.SetName(msgBuilder.ToString());
        }
        catch (System.Exception)
        {
        }
      }
    }

    public override void Detach()
    {
      m_metalLogger = null;
      base.Detach();
    }

    [System.Obsolete]
    public override void Log(int level, String moduleName, String description, String[] tokenizedArgs)
    {
      // Unlike the base version, level -1 always passes. The module name and description are
      // joined with no separator and filled with the arguments through StringUtil.YR.
      if (level != -1 && level > MaxLevel)
        return;

      //format
      String formatString = moduleName == null ? description : moduleName + description;
      String logMessage = formatString;
      if (tokenizedArgs != null && tokenizedArgs.Length > 0)
      {
        logMessage = StringUtil.YR(formatString, tokenizedArgs);
      }

      if (m_metalLogger != null)
      {
        m_metalLogger.SetName(logMessage);
      }
    }
  }

}//eof
