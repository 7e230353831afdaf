/*
 * Adds security headers to the response just before a view result is written; other result types
 * are left untouched. Each header is appended only when the response lacks it, so a value set
 * earlier wins. When AccountController allows framing, X-Frame-Options and every frame-ancestors
 * rule are omitted. The same connect-src policy text is then sent as both Permission-Policy and
 * report-only CSP.
 */
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc;

namespace ServerIdentity.ActionFilters
{
    public class SecurityHeadersAttribute : ActionFilterAttribute
    {
        public SecurityHeadersAttribute()
        {
        }

        public override void OnResultExecuting(ResultExecutingContext context)
        {
            var test = context.Result as ViewResult;

            if (test is null)
                return;

            // True only for AccountController with IsAutoriserIframe set; it drops
            // X-Frame-Options and the frame-ancestors rules so the page can be framed.
            bool isAutoriserIframe = (context.Controller as Controllers.AccountController)?.IsAutoriserIframe == true;


            if (!isAutoriserIframe)
            {
                // https://docs.microsoft.com/en-us/aspnet/core/security/anti-request-forgery#javascript-ajax-and-spas
                if (!context.HttpContext.Response.Headers.ContainsKey("X-Frame-Options"))
                {
                    context.HttpContext.Response.Headers.Append("X-Frame-Options", "SAMEORIGIN");
                }

                // https://www.w3.org/TR/CSP2/
                if (!context.HttpContext.Response.Headers.ContainsKey("Content-Security-Policy"))
                {
                    // frame-ancestors 'self' limits framing to the same origin, matching
                    // SAMEORIGIN for browsers that follow CSP.
                    context.HttpContext.Response.Headers.Append("Content-Security-Policy", "frame-ancestors 'self';");
                }
            }

            

            //https://infosec.mozilla.org/guidelines/web_security
            string allow = "connect-src 'self' https://*.msauth.net https://*.msftauth.net https://*.microsoftonline.com https://unpkg.com https://cdn.jsdelivr.net https://*.a.longtailvideo.com https://fw.dta.longtailvideo.com https://*.googletagmanager.com https://www.google-analytics.com https://stats.g.doubleclick.net;" + (!isAutoriserIframe ? " frame-ancestors 'self' https://*.msauth.net https://*.msftauth.net https://*.microsoftonline.com;" : "");

            // The same text feeds two headers. With framing blocked it is the connect-src list
            // followed by a frame-ancestors list; with framing allowed it is the connect-src list
            // alone.
            if (!context.HttpContext.Response.Headers.ContainsKey("Permission-Policy"))
            {
                context.HttpContext.Response.Headers.Append("Permission-Policy", allow);
            }
            // Report-only means browsers report violations of this policy without blocking
            // anything.
            if (!context.HttpContext.Response.Headers.ContainsKey("Content-Security-Policy-Report-Only"))
            {
                context.HttpContext.Response.Headers.Append("Content-Security-Policy-Report-Only", allow);
            }
            if (!context.HttpContext.Response.Headers.ContainsKey("Clear-Site-Data"))
            {
                // Sent with every view result, so the browser clears its cache
                // for the site on each page.
                context.HttpContext.Response.Headers.Append("Clear-Site-Data", "\"cache\"");
            }
        }
    }
}
