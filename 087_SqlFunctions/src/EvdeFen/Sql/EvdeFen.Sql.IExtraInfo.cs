using System.Collections.Generic;
using SqlFunctions;
namespace EvdeFen.Sql
{
    /// <summary>
    /// IExtraInfo interface allows other classes to access extra information from a server
    /// on a per connection instance basis.
    /// </summary>
    public interface IExtraInfo
    {
        /// <summary>
        /// Get the corresponding extra information by infoName
        /// </summary>
        /// <param name="infoName">extra info name</param>
        /// <return>the value of extra info or else null</return>
        string GetExtraInfo(string infoName);
        /// <summary>
        /// List the names of extra info
        /// </summary>
        /// <return>list of extra info name</return>
        string[] ListExtraInfoNames();
    }
}
