/*
 * Holds a fixed table that maps English message templates to the text used for one alternate
 * culture, and serves it through Combine. The table is filled once, in the protected constructor
 * of the shared Instance. Combine receives a culture name and a template and looks the template up
 * only when the culture equals Localizer.AlternateCulture. It then returns the table's text unless
 * StringUtil2.ge returns true for it, and otherwise the template unchanged. Keys are matched as
 * whole strings including their {0}-style placeholders, so callers must pass the template before
 * filling in arguments.
 */
using System;

namespace SqlFunctions
{
  internal class MessageTable : IStringCombiner
  {
    /// <summary>
    /// Shared instance created when the type is initialized; since the constructor is protected,
    /// other code reaches the table through this field or through a subclass.
    /// </summary>
    public static MessageTable Instance = new MessageTable();
    /// <summary>
    /// Keyed by the English template; the value is what Combine returns for the alternate culture.
    /// Each key is entered once, in the constructor.
    /// </summary>
    private TypedHashtable<string, string> messages;

    protected MessageTable()
    {
      this.messages = new TypedHashtable<string, string>();
      // Most entries map a template to itself, so Combine's output equals its input; the others
      // reword the text, as the two entries after this one do.
      this.messages.Put("Cannot read bytes from the stream.", "Cannot read bytes from the stream.");
      this.messages.Put("Cannot write bytes to the stream.", "Cannot write bytes to the stream.");
      this.messages.Put("The request operation timed out.", "The request operation is timeout.");
      this.messages.Put("This operation is not supported.", "The operation is not supported.");
      this.messages.Put("The {0} protocol is not supported in this version of {1}.", "The {0} protocol is not supported in this version of {1}.");
      this.messages.Put("The remoting server can't write to the log file at '{0}'. Error: {1}.", "The remoting server can't write to the log file at '{0}'. Error: {1}.");
      this.messages.Put("The connection string cannot be empty.", "The connection string cannot be empty.");
      this.messages.Put("The database [{0}] connection string is {1}.", "The database [{0}] connection string is {1}.");
      // The alternate text reorders the words, so under the alternate culture Combine returns
      // "Test connection successful." for this key when StringUtil2.ge returns false for that
      // text.
      this.messages.Put("Connection test successful.", "Test connection successful.");
      this.messages.Put("{0} running on port {1}.", "{0} remoting server starts.");
      this.messages.Put("{0} remoting server is starting.", "{0} remoting server is starting.");
      this.messages.Put("Local port: {0}.", "Local port: {0}.");
      this.messages.Put("Error: {0}", "Error: {0}");
      this.messages.Put("The remoting daemon cannot be started.", "The remoting daemon could not be started.");
      // The entries from here to the uninstall text describe command-line options; the values that
      // reword their keys, such as those for the configuration file path, the protocol list and
      // the log verbosity, change only an article or punctuation.
      this.messages.Put("Display this help and exit.", "Display this help and exit.");
      this.messages.Put("The database that clients will use to connect. If multiple databases are specified in the config file, connections are allowed to only the database specified on the command line.", "The database that clients will use to connect. If multiple databases are specified in the config file, connections are allowed to only the database specified on the command line.");
      this.messages.Put("The user allowed to connect. Use a configuration file to configure multiple users. If a user is specified on the command line, then only that user is given access.", "The user allowed to connect. Use a configuration file to configure multiple users. If a user is specified on the command line, then only that user is given access.");
      this.messages.Put("The password for the user specified with the user option. If both user and password are set on the command line, the users section in the config file is ignored.", "The password for the user specified with the user option. If both user and password are set on the command line, the users section in the config file is ignored.");
      this.messages.Put("The connection string used to connect to the data source being surfaced.  If no connection string is specified on the command line, the connection string is read from the config file.", "The connection string used to connect to the data source being surfaced.  If no connection string is specified on the command line, the connection string is read from the config file.");
      this.messages.Put("The port number to use to listen for TCP/IP connections. The default is 3306.", "The port number to use to listen for TCP/IP connections. The default is 3306.");
      this.messages.Put("The maximum number of allowed TCP/IP connections. The default value is 25 connections.", "The maximum number of allowed TCP/IP connections. The default value is 25 connections.");
      this.messages.Put("The session timeout time in seconds. The default is 20.", "The session timeout time in seconds. The default is 20.");
      this.messages.Put("The path of the configuration file for the daemon.", "The path of configuration file for the daemon.");
      this.messages.Put("The protocol used for remoting. The options are MYSQL or TDS. The default value is MYSQL.", "The protocol used for remoting. The options are: MYSQL or TDS. The default value is MYSQL.");
      this.messages.Put("The path of the logfile.", "The path of the logfile.");
      this.messages.Put("The verbosity of the log. The options are 1 (errors only) or 2 (informational). The default is 1.", "The verbosity of the log. The options are 1 (errors only), 2 (informational). The default is 1.");
      this.messages.Put("The database to test the connection with. If this property is not specified, the default database is used.", "The database to test the connection with. If this property is not specified, the default database is used.");
      this.messages.Put("Displays the NodeId of this machine.", "Displays the NodeId of this machine.");
      this.messages.Put("Displays the version of the driver.", "Displays the version of the driver.");
      this.messages.Put("Installs the license on this machine. This option will prompt you for the type of license and other details.", "Installs the license on this machine. This option will prompt you for the type of license and other details.");
      this.messages.Put("Install remoting service.", "Install remoting service.");
      this.messages.Put("Uninstall remoting service.", "Uninstall remoting service.");
      this.messages.Put("Incoming connection request from {0}:{1}.", "Incoming connection request from: {0}:{1}.");
      this.messages.Put("User {0} connected from {1}:{2}.", "User {0} connected from {1}:{2}.");
      // The value rewords the failure text but keeps the single {0} placeholder, so callers pass
      // the same argument either way.
      this.messages.Put("The query failed: '{0}'.", "The query fails, the reason is '{0}'.");
      this.messages.Put("The {0} was successful: {1} affected results ({2} ms).", "The {0} was successful: {1} affected results ({2} ms).");
      this.messages.Put("The {0} failed: {1}. Error: {2}.", "The {0} failed: {1}. Error: {2}.");
      this.messages.Put("The DSN '{0}' does not exist.", "The DSN '{0}' does not exist.");
      this.messages.Put("The database '{0}' doesn't exist.", "The database '{0}' doesn't exist.");
      this.messages.Put("Invalid operation.", "Invalid operation.");
      this.messages.Put("Selected database '{0}'.", "Selected database '{0}'.");
      // The value is written in Japanese and keeps all three placeholders of the key, so the same
      // format arguments fill it.
      this.messages.Put("Access denied for user '{0}'@'{1}'. {2}", "ユーザー'{0}'@'{1}'.{2}に対して、アクセスが却下されました。");
      this.messages.Put("The user {0} does not have the permission for {1}", "The user {0} does not have the permission for {1}");
      this.messages.Put("The '{0}' value for parameter {1} in function '{2}' is invalid.", "The '{0}' value for parameter {1} in function '{2}' is invalid.");
      this.messages.Put("The Query on multiple databases is not supported.", "The Query on multiple databases is not supported.");
      // Key and value are identical in these packet-scheduling entries, so Combine returns them
      // unchanged.
      this.messages.Put("Enqueue incoming packet,ts={0}(ms),total={1},used={2},len={3}.", "Enqueue incoming packet,ts={0}(ms),total={1},used={2},len={3}.");
      this.messages.Put("Schedule incoming packet,ts={0}(ms),wait={1}(ms),cost={2}(ms),n={3}.", "Schedule incoming packet,ts={0}(ms),wait={1}(ms),cost={2}(ms),n={3}.");
      this.messages.Put("Failed attempt to schedule incoming packet,ts={0}(ms),wait={1}(ms),n={2}.", "Failed attempt to schedule incoming packet,ts={0}(ms),wait={1}(ms),n={2}.");
      this.messages.Put("Creating thread to schedule incoming packet,ts={0}(ms),total={1},used={2},n={3}", "Creating thread to schedule incoming packet,ts={0}(ms),total={1},used={2},n={3}");
      this.messages.Put("Thread to schedule incoming packet exited,ts={0}(ms),lifecycle={1}(ms),total={2},used={3},n={4}", "Thread to schedule incoming packet exited,ts={0}(ms),lifecycle={1}(ms),total={2},used={3},n={4}");
      this.messages.Put("Fatal exception to schedule incoming packet,ts={0}(ms),n={1},{2}", "Fatal exception to schedule incoming packet,ts={0}(ms),n={1},{2}");
      this.messages.Put("Invalid connection. The current connection could be disconnected or not be available.{0},{1}", "Invalid connection. The current connection could be disconnected or not be available.{0},{1}");
      this.messages.Put("No selected database.", "No selected database.");
      this.messages.Put("This application is unable to connect to EvdeFen Connect Cloud due to a large number of metadata requests. Please reach out to support@evdefen.com for help resolving this issue.", "This application is unable to connect to EvdeFen Connect Cloud due to a large number of metadata requests. Please reach out to support@vendor.example for help resolving this issue.");
      this.messages.Put("Insufficient filtering condition in WHERE clause for system table '{0}'", "Insufficient filtering condition in WHERE clause for system table '{0}'");
    }

    /// <summary>
    /// Returns b itself for any culture other than the alternate one. a must not be null, since
    /// Equals is called on it. For the alternate culture, the looked-up text replaces b only when
    /// StringUtil2.ge returns false for it; otherwise b is returned.
    /// </summary>
    public string Combine(string a, string b)
    {
      string str1 = b;
      string str2;
      if (a.Equals(Localizer.AlternateCulture))
      {
        str2 = this.messages.Get(b);
        if (!StringUtil2.ge(str2))
          str1 = str2;
      }
      return str1;
    }
  }
}
