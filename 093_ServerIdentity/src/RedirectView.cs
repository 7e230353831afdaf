/*
 * Renders the redirect page from a RedirectViewModel. ExecuteAsync writes markup, translated
 * loading messages and a version attribute, and registers two named sections whose bodies run
 * later, when the layout renders them. Both partial tags and the link tag go through a single
 * tagHelperExecutionContext field. ScopeManager.Begin sets that field, and
 * WriteTagHelperOutputAsync runs, writes and ends that scope. Each Begin must therefore be
 * followed by WriteTagHelperOutputAsync before the next one starts.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Razor;
using Microsoft.AspNetCore.Mvc.Razor.Internal;
using Microsoft.AspNetCore.Mvc.Razor.TagHelpers;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.TagHelpers;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.AspNetCore.Razor.Hosting;
using Microsoft.AspNetCore.Razor.Runtime.TagHelpers;
using Microsoft.AspNetCore.Razor.TagHelpers;
using ServerIdentity.ViewModels.Shared;

[assembly: RazorCompiledItem(typeof(RedirectView), "mvc.1.0.view", "/Views/Shared/RedirectAuthentification.cshtml")]

internal sealed class RedirectView : RazorPage<RedirectViewModel>
{
    /// <summary>
    /// These attributes are static, so every render shares them. The first two use the same key
    /// with different values, and that value is also copied into PartialTagHelper.Name.
    /// </summary>
    private static readonly TagHelperAttribute FirstPartialNameAttribute = new TagHelperAttribute(StringLookup.ResolveString(722769090), StringLookup.ResolveString(722769113), HtmlAttributeValueStyle.DoubleQuotes);
    private static readonly TagHelperAttribute SecondPartialNameAttribute = new TagHelperAttribute(StringLookup.ResolveString(722769090), StringLookup.ResolveString(722769335), HtmlAttributeValueStyle.DoubleQuotes);
    /// <summary>
    /// The value is wrapped in HtmlString, so it is written as-is and not encoded again.
    /// </summary>
    private static readonly TagHelperAttribute ResolvedUrlAttribute = new TagHelperAttribute(StringLookup.ResolveString(722770188), new HtmlString(StringLookup.ResolveString(722775145)), HtmlAttributeValueStyle.DoubleQuotes);

    /// <summary>
    /// Holds the context of the tag helper scope currently being built; ScopeManager.End replaces
    /// it with the enclosing scope's context.
    /// </summary>
    private TagHelperExecutionContext tagHelperExecutionContext;
    private readonly TagHelperRunner tagHelperRunner = new TagHelperRunner();
    private TagHelperScopeManager tagHelperScopeManager;
    private PartialTagHelper partialTagHelper;
    private UrlResolutionTagHelper urlResolutionTagHelper;

    [RazorInject]
    public IModelExpressionProvider ModelExpressionProvider { get; private set; }

    [RazorInject]
    public IUrlHelper Url { get; private set; }

    [RazorInject]
    public IViewComponentHelper Component { get; private set; }

    [RazorInject]
    public IJsonHelper Json { get; private set; }

    [RazorInject]
    public IHtmlHelper<RedirectViewModel> Html { get; private set; }

    /// <summary>
    /// Created on first use and bound to this page's writing-scope callbacks, so pages that run no
    /// tag helpers never allocate it.
    /// </summary>
    private TagHelperScopeManager ScopeManager
    {
        get
        {
            if (tagHelperScopeManager == null)
            {
                tagHelperScopeManager = new TagHelperScopeManager(StartTagHelperWritingScope, EndTagHelperWritingScope);
            }
            return tagHelperScopeManager;
        }
    }

    public override async Task ExecuteAsync()
    {
        WriteLiteral(StringLookup.ResolveString(722770058));
        WriteLiteral(StringLookup.ResolveString(722770058));
        WriteLiteral(StringLookup.ResolveString(722770058));
        // Only registers RenderRedirectBodyAsync under the section name; the layout decides when,
        // or whether, it runs.
        DefineSection(StringLookup.ResolveString(722779011), RenderRedirectBodyAsync);
        WriteLiteral(StringLookup.ResolveString(722770051));
        // Declares an attribute with one value part, supplied by the next call; EndWriteAttribute
        // closes it.
        BeginWriteAttribute(StringLookup.ResolveString(722770188), StringLookup.ResolveString(722770202), 401, string.Empty, 445, 1);
        // Url.Content turns the app-relative path into one rooted at the application's base path;
        // false means the result is HTML-encoded.
        WriteAttributeValue(string.Empty, 406, Url.Content(StringLookup.ResolveString(722770198)), 406, 39, false);
        EndWriteAttribute();
        WriteLiteral(StringLookup.ResolveString(722779039));
        Write(MyTranslation.FW.Traduction.rs_ChargementEnCours);
        WriteLiteral(StringLookup.ResolveString(722768313));
        BeginWriteAttribute(StringLookup.ResolveString(722765717), StringLookup.ResolveString(722770416), 629, StringLookup.ResolveString(722771386), 706, 1);
        // The value joins the translated label, a separator and the full version string, and is
        // encoded as a single value.
        WriteAttributeValue(string.Empty, 637, MyTranslation.FW.Traduction.rs_Version + StringLookup.ResolveString(722769411) + MyIdentity.BI.MyEditeur.Editeur.VersionComplete, 637, 69, false);
        EndWriteAttribute();
        WriteLiteral(StringLookup.ResolveString(722769433));
        // The unique id tells the runner which tag helper instance this is. Reusing it for a
        // different tag would mix up their cached state.
        await WritePartialTagAsync(StringLookup.ResolveString(722779120), FirstPartialNameAttribute);
        WriteLiteral(StringLookup.ResolveString(722778191));
        Write(MyTranslation.FW.Traduction.rs_ChargementInformationsUtilisateur);
        WriteLiteral(StringLookup.ResolveString(722778307));
        Write(MyTranslation.FW.Traduction.rs_ChargementDroitsAcces);
        WriteLiteral(StringLookup.ResolveString(722778307));
        Write(MyTranslation.FW.Traduction.rs_VerificationLicences);
        WriteLiteral(StringLookup.ResolveString(722778342));
        await WritePartialTagAsync(StringLookup.ResolveString(722778444), SecondPartialNameAttribute);
        WriteLiteral(StringLookup.ResolveString(722769069));
        DefineSection(StringLookup.ResolveString(722769072), RenderLinkSectionAsync);
    }

    private async Task RenderRedirectBodyAsync()
    {
        WriteLiteral(StringLookup.ResolveString(722778884));
        // Two value parts follow: a fixed literal and the redirect URL.
        BeginWriteAttribute(StringLookup.ResolveString(722778738), StringLookup.ResolveString(722778764), 212, StringLookup.ResolveString(722771386), 246, 2);
        // true writes this fixed part verbatim; the URL part below passes false and is encoded.
        WriteAttributeValue(string.Empty, 222, StringLookup.ResolveString(722778781), 222, 6, true);
        WriteAttributeValue(string.Empty, 228, Model.RedirectUrl, 228, 18, false);
        EndWriteAttribute();
        WriteLiteral(StringLookup.ResolveString(722778798));
        Write(Model.RedirectUrl);
        WriteLiteral(StringLookup.ResolveString(722778936));
    }

    private async Task RenderLinkSectionAsync()
    {
        WriteLiteral(StringLookup.ResolveString(722768115));
        // StartTagAndEndTag with a callback that completes immediately gives the tag an empty
        // body.
        tagHelperExecutionContext = ScopeManager.Begin(StringLookup.ResolveString(722769965), TagMode.StartTagAndEndTag, StringLookup.ResolveString(722778935), () => Task.CompletedTask);
        urlResolutionTagHelper = CreateTagHelper<UrlResolutionTagHelper>();
        tagHelperExecutionContext.Add(urlResolutionTagHelper);
        // Added as a plain HTML attribute, so UrlResolutionTagHelper can rewrite its value and it
        // is still written to the output.
        tagHelperExecutionContext.AddHtmlAttribute(ResolvedUrlAttribute);
        await WriteTagHelperOutputAsync();
        WriteLiteral(StringLookup.ResolveString(722770058));
    }

    private async Task WritePartialTagAsync(string uniqueId, TagHelperAttribute nameAttribute)
    {
        tagHelperExecutionContext = ScopeManager.Begin(StringLookup.ResolveString(722769441), TagMode.SelfClosing, uniqueId, () => Task.CompletedTask);
        partialTagHelper = CreateTagHelper<PartialTagHelper>();
        tagHelperExecutionContext.Add(partialTagHelper);
        // The cast relies on the attribute value being a string, which holds for both static
        // attributes above.
        partialTagHelper.Name = (string)nameAttribute.Value;
        // Recorded as a bound tag helper attribute, so it is not emitted as HTML.
        tagHelperExecutionContext.AddTagHelperAttribute(nameAttribute);
        await WriteTagHelperOutputAsync();
    }

    private async Task WriteTagHelperOutputAsync()
    {
        // Runs every tag helper added to the current context.
        await tagHelperRunner.RunAsync(tagHelperExecutionContext);
        // Child content is filled in only when no helper already set it, so a helper's own content
        // is kept.
        if (!tagHelperExecutionContext.Output.IsContentModified)
        {
            await tagHelperExecutionContext.SetOutputContentAsync();
        }
        Write(tagHelperExecutionContext.Output);
        // Ending the scope restores the enclosing context. Skipping it would leave the scope stack
        // unbalanced for the next Begin.
        tagHelperExecutionContext = ScopeManager.End();
    }
}
