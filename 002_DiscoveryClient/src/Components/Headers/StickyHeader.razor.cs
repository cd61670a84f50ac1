using Discovery.Client.JsInterop;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Discovery.Client.Components.Headers;

/// <summary>
/// Renders a nav that gains the "sticky" class once the page scrolls past the nav's first measured
/// top. While sticky, a placeholder of the same height keeps its place. The header cascades itself
/// so nodes can register.
/// </summary>
public class StickyHeader : ComponentBase, IDisposable
{
    private readonly List<StickyHeaderNode> _nodes = new();

    /// <summary>
    /// Coordonnées y de l'élément ElementReference.
    /// </summary>
    private double _y;

    /// <summary>
    /// Référence vers le composant.
    /// </summary>
    private ElementReference _domElementReference;

    /// <summary>
    /// Hauteur de l'élément  reference.
    /// </summary>
    public double Height { get; private set; }

    /// <summary>
    /// Position courent du scroll.
    /// </summary>
    private double _currentScroll;

    /// <summary>
    /// État du header.
    /// </summary>
    private bool _previousIsSticky;

    /// <summary>
    /// <inheritdoc cref="IJSRuntime"/>
    /// </summary>
    [Inject]
    private IJSRuntime JSRuntime { get; set; } = null!;

    /// <summary>
    /// Contenu.
    /// </summary>
    [Parameter] public RenderFragment? ChildContent { get; set; }

    /// <summary>
    /// Paramètres additionnels.
    /// </summary>
    [Parameter(CaptureUnmatchedValues = true)]
    public IReadOnlyDictionary<string, object>? AdditionalAttributes { get; set; }

    /// <summary>
    /// État du header est sticky.
    /// </summary>
    private bool IsSticky => _y < _currentScroll;

    /// <summary>
    /// Condition sticky.
    /// </summary>
    private string IsStickyClass => IsSticky ? "sticky" : string.Empty;

    /// <summary>
    /// Classe css.
    /// </summary>
    private string CssClass
    {
        get
        {
            // Only a string "class" value is kept; any other type is ignored.
            if (AdditionalAttributes != null && AdditionalAttributes.TryGetValue("class", out var result))
            {
                if (result is string cssClass)
                {
                    return cssClass;
                }
            }

            return string.Empty;
        }
    }

    /// <summary>
    /// Style css div décalage lors d'un sticky.
    /// </summary>
    private string ShadowDivStyle => "height: " + Height.ToString("F0", CultureInfo.InvariantCulture) + "px;";

    /// <summary>
    /// Permet d'enregistrer le node.
    /// </summary>
    /// <param name="node"></param>
    public void RegisterNode(StickyHeaderNode node)
    {
        // Nodes register on every parameter update, so repeats are ignored to keep each node
        // notified once per scroll.
        if (!_nodes.Contains(node))
        {
            _nodes.Add(node);
        }
    }

    /// <inheritdoc />
    protected override void OnInitialized()
    {
        base.OnInitialized();
        // The handler runs for every scroll event, so it re-renders only on state changes.
        ScrollHandler.Scroll += ScrollHandler_Scroll;
    }

    /// <inheritdoc />
    public void Dispose()
    {
        ScrollHandler.Scroll -= ScrollHandler_Scroll;
        _nodes.Clear();
    }

    /// <inheritdoc />
    protected override void OnAfterRender(bool firstRender)
    {
        base.OnAfterRender(firstRender);

        // Measured once, while the header is still in normal flow. Later layout changes are not
        // picked up. The cast needs the in-process runtime, so the call is synchronous.
        if (firstRender)
        {
            var boundingBox = ((IJSInProcessRuntime)JSRuntime).Invoke<DomRect>("getElementBoundingRect", _domElementReference);
            // Top is relative to the viewport, so it equals the page offset only if the page is
            // unscrolled at first render.
            _y = boundingBox.Top;
            Height = boundingBox.Height;
        }
    }

    /// <summary>
    /// Méthode appel lors d'un scroll de la page.
    /// </summary>
    /// <param name="y">Coordonnée y.</param>
    /// <param name="isScrollDown">Est-ce que l'utilisateur scroll vers le bas.</param>
    private void ScrollHandler_Scroll(double y, bool isScrollDown)
    {
        _currentScroll = y;

        var oldValue = _previousIsSticky;
        // Example: _y = 120 and scroll = 150 gives sticky; scroll = 100 does not.
        var newValue = IsSticky;

        // Renders only when the state flips, not on each scroll event.
        if (oldValue != newValue)
        {
            _previousIsSticky = newValue;
            StateHasChanged();
        }

        // Every node is told about each scroll and does its own transition check.
        foreach (var node in _nodes)
        {
            node.OnYChanged(y);
        }
    }

    /// <inheritdoc />
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        if(IsSticky)
        {
            // Element qui prend la place du réel element dans la page.
            // Permet de ne pas faire bouger le document lorsque le header passe en fixed.
            __builder.OpenElement(0, "div");
            // F0 with the invariant culture turns 56.4 into "height: 56px;", never "56,4".
            __builder.AddAttribute(1, "style", ShadowDivStyle);
            __builder.CloseElement();
        }

        __builder.OpenElement(2, "nav");
        __builder.AddMultipleAttributes(3, AdditionalAttributes);
        // Set after AdditionalAttributes so this class wins, with the caller's class appended.
        // Example: class="top" gives "sticky-header sticky top".
        __builder.AddAttribute(4, "class", "sticky-header " + IsStickyClass + " " + CssClass);
        __builder.AddElementReferenceCapture(5, __value => _domElementReference = __value);

        __builder.OpenComponent<CascadingValue<StickyHeader>>(6);
        __builder.AddAttribute(7, "Value", this);
        // The cascaded value is always this same instance, so subscribers are not tracked for
        // changes.
        __builder.AddAttribute(8, "IsFixed", true);
        __builder.AddAttribute(9, "ChildContent", (RenderFragment)(__builder2 =>
        {
            __builder2.AddContent(10, ChildContent);
        }));

        __builder.CloseComponent();
        __builder.CloseElement();
    }
}
