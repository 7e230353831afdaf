// Stand-in for Duende IdentityServer's events (not used here: paid licence): the login and logout events that 093
// raises; the event service writes them to the log.
using Microsoft.Extensions.Logging;

namespace Duende.IdentityServer.Events
{
    public abstract class Event(string name)
    {
        public string Name { get; } = name;
        public DateTime TimeStamp { get; } = DateTime.UtcNow;
    }

    public class UserLoginSuccessEvent(string username, string subjectId, string name) : Event("User Login Success")
    {
        public string Username { get; } = username;
        public string SubjectId { get; } = subjectId;
        public string DisplayName { get; } = name;
        public override string ToString() => $"{Name}: {Username} ({SubjectId})";
    }

    public class UserLogoutSuccessEvent(string subjectId, string name) : Event("User Logout Success")
    {
        public string SubjectId { get; } = subjectId;
        public string DisplayName { get; } = name;
        public override string ToString() => $"{Name}: {DisplayName} ({SubjectId})";
    }
}

namespace Duende.IdentityServer.Services
{
    using Duende.IdentityServer.Events;

    public interface IEventService
    {
        Task RaiseAsync(Event evt);
    }

    public class DefaultEventService(ILogger<DefaultEventService> logger) : IEventService
    {
        public Task RaiseAsync(Event evt)
        {
            logger.LogInformation("{Event}", evt.ToString());
            return Task.CompletedTask;
        }
    }
}
