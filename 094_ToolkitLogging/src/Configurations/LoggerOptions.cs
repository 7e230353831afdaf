/*
 * An empty sealed options type, created and registered as a singleton by Module.
 */
namespace Toolkit.Logging.Configurations;

public sealed class LoggerOptions;
