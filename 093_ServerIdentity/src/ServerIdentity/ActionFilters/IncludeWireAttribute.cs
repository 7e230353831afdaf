/*
 * Adds a randomly chosen wire item to an MVC controller's ViewData after its action has run, so
 * views can read it under KEY_WIRE_ITEM. The item comes from IWireService, resolved per request,
 * and is fetched only when the key is still unset.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.Extensions.DependencyInjection;
using MyException.FW;
using ServerIdentity.Services;

namespace ServerIdentity.ActionFilters
{
    public class IncludeWireAttribute : ActionFilterAttribute
    {
        #region Const
        public const string KEY_WIRE_ITEM = "WireItem";
        #endregion

        #region Ctor
        public IncludeWireAttribute()
        {
        }
        #endregion

        public override async Task OnActionExecutionAsync(ActionExecutingContext context, ActionExecutionDelegate next)
        {
            // The action runs before the check, so a value the action itself stored under the key
            // is kept and never replaced.
            await next();

            if (context.Controller is Controller controller && !controller.ViewData.ContainsKey(KEY_WIRE_ITEM))
            {
                IWireService? service = context.HttpContext.RequestServices.GetService<IWireService>();
                var random = await service!.GetRandomWireAsync();

                controller.ViewData[KEY_WIRE_ITEM] = random;
            }
        }
    }
}
