/*
 * Renders a breadcrumb trail from the navigation service's node list. It draws a return link to
 * the previous node, then every node except the last as a link followed by an arrow, and the last
 * node as plain text. Nothing is drawn while the trail has one node or none. The component
 * subscribes to the service's change event on initialization and re-renders on each change, then
 * unsubscribes in Dispose, so it must be disposed to stop receiving notifications. A caller's
 * class attribute is merged into the root div's class, and all other unmatched attributes are
 * copied onto that div.
 */
using Discovery.BusinessLogic.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Discovery.Client.Components.Navigation;
public class Breadcrumb : ComponentBase, IDisposable
{
    [Inject]
    private INavigationService NavigationService { get; set; }

    [Parameter(CaptureUnmatchedValues = true)]
    public IReadOnlyDictionary<string, object> AdditionalAttributes { get; set; }

    /// <summary>
    /// Returns the caller's class only when it was passed as a string, and an empty string for any
    /// other value type, so class="compact" renders as "breadcrumb compact".
    /// </summary>
    private string CssClass
    {
        get
        {
            if (AdditionalAttributes != null && AdditionalAttributes.TryGetValue("class", out object value) && value is string cssClass)
            {
                return cssClass;
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// Points at the second-to-last node: with nodes Home, Users and Details (Count 3) it returns
    /// the Url at index 1, which is Users.
    /// </summary>
    private string ReturnUrl
    {
        get
        {
            if (NavigationService.Breadcrumb.Count > 1)
            {
                return NavigationService.Breadcrumb[NavigationService.Breadcrumb.Count - 2].Url;
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// Drops the class entry so the later attribute splat does not replace the merged class; with
    /// no attributes it returns the original null or empty dictionary unchanged.
    /// </summary>
    private IReadOnlyDictionary<string, object> InternalAttributes
    {
        get
        {
            if (AdditionalAttributes != null && AdditionalAttributes.Any())
            {
                return AdditionalAttributes.Where(w => w.Key != "class").ToDictionary(k => k.Key, v => v.Value);
            }
            return AdditionalAttributes;
        }
    }


    protected override void OnInitialized()
    {
        base.OnInitialized();

        NavigationService.BreadcrumbChanged += NavigationService_BreadcrumbChanged;
    }

    private void NavigationService_BreadcrumbChanged()
    {
        StateHasChanged();
    }

    public void Dispose()
    {
        NavigationService.BreadcrumbChanged -= NavigationService_BreadcrumbChanged;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (NavigationService.Breadcrumb.Count <= 1)
        {
            return;
        }

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "breadcrumb " + CssClass);
        builder.AddMultipleAttributes(2, InternalAttributes);
        builder.OpenComponent<TrackedNavLink>(3);
        builder.AddAttribute(4, "href", ReturnUrl);
        builder.AddAttribute(5, "class", "return labeled-cta");
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(content =>
        {
            content.AddMarkupContent(7, "<button class=\"btn-round xxs cta-2\"><span class=\"material-icons\">keyboard_arrow_left</span></button> ");
            content.AddMarkupContent(8, "<label>Retour</label>");
        }));
        // A fresh key on every render makes the renderer treat the return link as a new component
        // each time, so it is rebuilt rather than updated.
        builder.SetKey(Guid.NewGuid().ToString());
        builder.CloseComponent();
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "items");
        int index = 0;
        foreach (var node in NavigationService.Breadcrumb)
        {
            // Only the last node, the current page, skips this branch; with three nodes this
            // yields two links and two arrows before the plain title.
            if (index < NavigationService.Breadcrumb.Count - 1)
            {
                builder.OpenComponent<TrackedNavLink>(12);
                builder.AddAttribute(13, "ActiveClass", "active");
                builder.AddAttribute(14, "href", node.Url);
                builder.AddAttribute(15, "ChildContent", (RenderFragment)(link =>
                {
                    link.OpenElement(16, "span");
                    link.AddContent(17, node.Title);
                    link.CloseElement();
                }));
                builder.CloseComponent();
                builder.AddMarkupContent(18, " ");
                builder.AddMarkupContent(19, "<span class=\"arrow material-icons\">keyboard_arrow_right</span>");
            }
            else
            {
                builder.OpenElement(20, "div");
                builder.OpenElement(21, "span");
                builder.AddContent(22, node.Title);
                builder.CloseElement();
                builder.CloseElement();
            }
            index++;
        }
        builder.CloseElement();
        builder.CloseElement();
    }
}
