using System.Security.Claims;
using Extension.Domain.Abstraction;
using Grpc.Core;
using Microsoft.AspNetCore.Authorization;

namespace Extension.API.Authentication;

/// <summary>
/// The right to change a project's extensions ("ExtensionsWrite").
/// </summary>
public sealed class EditRoleRequirement : IAuthorizationRequirement
{
}

/// <summary>
/// Grants <see cref="EditRoleRequirement"/> when the back end confirms the caller's edit right on the project of the route
/// (the user is the NameIdentifier claim, as for the authorizations endpoint). A back end that can't answer grants nothing.
/// </summary>
public sealed class EditRoleRequirementHandler(IExtensionRepository repository, ILogger<EditRoleRequirementHandler> logger) : AuthorizationHandler<EditRoleRequirement>
{
    protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, EditRoleRequirement requirement)
    {
        var httpContext = context.Resource as HttpContext;
        var project = httpContext?.GetRouteValue("project") as string;
        var user = context.User.FindFirst(ClaimTypes.NameIdentifier)?.Value;
        if (string.IsNullOrWhiteSpace(project) || user == null)
            return;

        try
        {
            if (await repository.CheckEditRightAsync(project, user, httpContext.RequestAborted))
                context.Succeed(requirement);
        }
        catch (RpcException ex)
        {
            logger.LogWarning(ex, "Droit d'édition du projet {Project} non vérifié", project);
        }
    }
}
