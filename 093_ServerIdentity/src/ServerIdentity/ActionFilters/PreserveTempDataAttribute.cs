/*
 * After the action runs, marks each TempData key given to the attribute as kept, so its value is
 * still there on the next request even if read during this one. With no keys, or no TempData
 * factory registered, nothing is kept. The base handler runs in every case through the finally
 * block.
 */
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.Extensions.DependencyInjection;

namespace ServerIdentity.ActionFilters
{
    public class PreserveTempDataAttribute(params string[] tempDataKeys) : ActionFilterAttribute
    {
        private readonly string[] _tempDataKeys = tempDataKeys;

        public override void OnActionExecuted(ActionExecutedContext context)
        {
            try
            {
                ITempDataDictionaryFactory? tempDataFactory = context.HttpContext.RequestServices.GetService
                <ITempDataDictionaryFactory>();
                ITempDataDictionary? tempData = tempDataFactory?.GetTempData(context.HttpContext);

                if (tempData == null) return;

                foreach (var key in _tempDataKeys)
                {
                    tempData.Keep(key);
                }
            }
            finally
            {
                base.OnActionExecuted(context);
            }
        }
    }
}
