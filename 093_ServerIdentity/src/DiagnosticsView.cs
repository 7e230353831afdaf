/*
 * Renders the diagnostics page from a DiagnosticsViewModel as one markup stream. ExecuteAsync
 * writes fixed markup, fetched by numeric key through StringLookup.ResolveString, between three
 * optional blocks: the principal's claims, the authentication property items and the client list.
 * Each block, including its opening and closing markup, is written only when its source has data.
 */
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Razor;
using Microsoft.AspNetCore.Mvc.Razor.Internal;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.AspNetCore.Razor.Hosting;
using ServerIdentity.ViewModels.Diagnostics;

[assembly: RazorCompiledItem(typeof(DiagnosticsView), "mvc.1.0.view", "/Views/Diagnostics/Index.cshtml")]

internal sealed class DiagnosticsView : RazorPage<DiagnosticsViewModel>
{
    [RazorInject]
    public IModelExpressionProvider ModelExpressionProvider { get; private set; }

    [RazorInject]
    public IUrlHelper Url { get; private set; }

    [RazorInject]
    public IViewComponentHelper Component { get; private set; }

    [RazorInject]
    public IJsonHelper Json { get; private set; }

    [RazorInject]
    public IHtmlHelper<DiagnosticsViewModel> Html { get; private set; }

    public override async Task ExecuteAsync()
    {
        WriteLiteral(StringLookup.ResolveString(722770058));
        WriteLiteral(StringLookup.ResolveString(722773434));
        // AuthenticateResult itself is dereferenced, so it must be non-null; only a null Principal
        // skips the claims block.
        if (Model.AuthenticateResult.Principal != null)
        {
            WriteLiteral(StringLookup.ResolveString(722773457));
            foreach (var claim in Model.AuthenticateResult.Principal.Claims)
            {
                WriteLiteral(StringLookup.ResolveString(722772491));
                // Write HTML-encodes the claim type and value, so claim text cannot inject markup.
                Write(claim.Type);
                WriteLiteral(StringLookup.ResolveString(722772510));
                Write(claim.Value);
                WriteLiteral(StringLookup.ResolveString(722772516));
            }
            WriteLiteral(StringLookup.ResolveString(722772534));
        }
        WriteLiteral(StringLookup.ResolveString(722770058));
        // A null Properties skips the whole block, while an empty Items dictionary still writes
        // its opening and closing markup with no rows.
        if (Model.AuthenticateResult.Properties != null)
        {
            WriteLiteral(StringLookup.ResolveString(722772548));
            foreach (var item in Model.AuthenticateResult.Properties.Items)
            {
                WriteLiteral(StringLookup.ResolveString(722772594));
                Write(item.Key);
                WriteLiteral(StringLookup.ResolveString(722772613));
                Write(item.Value);
                WriteLiteral(StringLookup.ResolveString(722772516));
            }
            WriteLiteral(StringLookup.ResolveString(722772534));
        }
        WriteLiteral(StringLookup.ResolveString(722770058));
        // Clients must be non-null; an empty sequence writes nothing for this block, unlike the
        // two blocks above.
        if (Model.Clients.Any())
        {
            WriteLiteral(StringLookup.ResolveString(722772647));
            foreach (var client in Model.Clients)
            {
                WriteLiteral(StringLookup.ResolveString(722772702));
                Write(client);
                WriteLiteral(StringLookup.ResolveString(722772705));
            }
            WriteLiteral(StringLookup.ResolveString(722772723));
        }
    }
}
