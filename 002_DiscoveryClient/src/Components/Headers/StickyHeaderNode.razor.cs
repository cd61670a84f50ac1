using Discovery.Client.JsInterop;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using System;
using System.Threading.Tasks;

namespace Discovery.Client.Components.Headers;

/// <summary>
/// Renders Template with a flag telling whether the linked element is now under the sticky header.
/// </summary>
public class StickyHeaderNode : ComponentBase
{
    /// <summary>
    /// Position top de l'éléments lié.
    /// </summary>
    private double _linkedElementY;

    /// <summary>
    /// Est-ce que l'élément est caché par le header.
    /// </summary>
    private bool _active;

    /// <summary>
    /// <see cref="_active"/> précédente.
    /// </summary>
    private bool _previousActive;

    /// <summary>
    /// <inheritdoc cref="IJSRuntime"/>
    /// </summary>
    [Inject]
    private IJSRuntime JSRuntime { get; set; } = null!;

    /// <summary>
    /// Header parent.
    /// </summary>
    [CascadingParameter]
    private StickyHeader Parent { get; set; } = null!;

    /// <summary>
    /// Contenu du node.
    /// </summary>
    [Parameter]
    public RenderFragment<bool>? Template { get; set; }

    /// <summary>
    /// Selecteur CSS vers l'élément lié.
    /// </summary>
    [Parameter] 
    public string? LinkedElementQuerySelector { get; set; }

    /// <inheritdoc/>
    public override Task SetParametersAsync(ParameterView parameters)
    {
        // Parameters are assigned here so Parent can be checked and the node registered. Base gets
        // an empty view so they are not applied twice.
        parameters.SetParameterProperties(this);

        if (Parent == null)
        {
            throw new InvalidOperationException("Vous devez fournir une valeur au paramètre 'Parent'.");
        }

        Parent.RegisterNode(this);

        return base.SetParametersAsync(ParameterView.Empty);
    }

    /// <summary>
    /// Méthode appelée lors d'un scroll de la page.
    /// </summary>
    /// <param name="y">Coordonnées y.</param>
    public void OnYChanged(double y)
    {
        var oldValue = _previousActive;
        // Example: linked top 800 and header height 60 make the node active once scroll exceeds
        // 740.
        var newValue = (_active = _linkedElementY - Parent.Height < y);

        if (oldValue != newValue)
        {
            _previousActive = _active;
            StateHasChanged();
        }
    }

    /// <inheritdoc/>
    protected override void OnAfterRender(bool firstRender)
    {
        base.OnAfterRender(firstRender);

        if (firstRender)
        {
            // The linked element is located by selector and measured once, on first render.
            var boundingBox = ((IJSInProcessRuntime)JSRuntime).Invoke<DomRect>("getElementBoundingRectByQuerySelector", LinkedElementQuerySelector);
            _linkedElementY = boundingBox.Top;
        }
    }

    /// <inheritdoc />
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        if (Template != null)
        {
            __builder.AddContent(0, Template(_active));
        }
    }
}
