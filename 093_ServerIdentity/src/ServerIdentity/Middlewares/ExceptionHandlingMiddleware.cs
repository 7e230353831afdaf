/*
 * Middleware that wraps the rest of the pipeline and logs any exception from it. A
 * NullReferenceException becomes a redirect to /Error/5, and every other exception continues up
 * the pipeline. The extension method registers the middleware through UseMiddleware.
 */
using Microsoft.AspNetCore.Http;

namespace ServerIdentity.Middlewares
{
    public class ExceptionHandlingMiddleware
    {
        private readonly RequestDelegate _next;
        private readonly ILogger<ExceptionHandlingMiddleware> _logger;

        public ExceptionHandlingMiddleware(RequestDelegate next, ILogger<ExceptionHandlingMiddleware> logger)
        {
            _next = next;
            _logger = logger;
        }

        public async Task Invoke(HttpContext context)
        {
            try
            {
                await _next(context);
            }
            catch(NullReferenceException ex)
            {
                _logger.LogError(ex, "Erreur appel null reference exception");
                // The exception is swallowed here, so earlier middleware sees a normal return
                // carrying the redirect response.
                context.Response.Redirect("/Error/5");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Erreur dans le middleware");
                // The bare throw keeps the original stack trace for outer handlers.
                throw; // ✅ Repropagation exception
            }
        }
    }

    public static class ExceptionHandlingMiddlewareExtensions
    {
        public static IApplicationBuilder UseExceptionHandlingMiddleware(this IApplicationBuilder builder)
        {
            return builder.UseMiddleware<ExceptionHandlingMiddleware>();
        }
    }
}
