/*
 * Renders a phone-number field with a button beside it: a wrapping div holds a DiscoveryInputPhone
 * child and a button showing a chevron icon. OnInitialized reads the current media queries and
 * subscribes to the service's change event, and Dispose unsubscribes. Each change replaces the
 * stored media queries and triggers a re-render, so Width can add a mobile class to the wrapper.
 * Edits in the child are stored in Value and forwarded through ValueChanged, while a button click
 * invokes OnClickedCallBack.
 */
using Discovery.BusinessLogic.Services.PhoneService;
using Privivan.Blazor.Components.Icon;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using ZalnoMex.Blazor.MVVM;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Discovery.Client.Shared;
namespace Discovery.Client.Components.Inputs
{
    public class DiscoveryInputPhoneWithButton : ComponentBase, IDisposable
    {

        [Inject]
        public IPhoneService PhoneService { get; set; }

        [Inject]
        private IMediaQueriesService MediaQueriesService { get; set; }

        private bool _displayDatalist;

        private Dictionary<string, object> _additionalAttributes;
        [Parameter(CaptureUnmatchedValues = true)]
        public Dictionary<string, object> AdditionalAttributes { get => _additionalAttributes; set => _additionalAttributes = value; }

        [Parameter]
        public string Id { get; set; }

        [Parameter]
        public string Label { get; set; }

        [Parameter]
        public RenderFragment? TooltipTemplate { get; set; }

        [Parameter]
        public string Value { get; set; }

        [Parameter]
        public EventCallback<string> ValueChanged { get; set; }

        [Parameter]
        public Expression<Func<string>> ValueExpression { get; set; }

        [Parameter]
        public EventCallback<DiscoveryInputPasswordWithButton> OnClickedCallBack { get; set; }

        [Parameter]
        public int MaxLenght { get; set; } = 15;

        private string Width
        {
            get
            {
                // The media queries come from OnInitialized or the change handler. On a non-mobile
                // layout no class is added, so the wrapper class ends in "inputWithButton " with a
                // trailing space.
                if(!_mediaQueries.IsMobile)
                    return string.Empty;

                return "MobileWidth";
            }
        }

        /// <summary>
        /// This is true only when a captured "disabled" attribute exists and holds a bool true. A
        /// string value such as "disabled" falls through to false.
        /// </summary>
        private bool Disabled => AdditionalAttributes != null
                                 && AdditionalAttributes.TryGetValue("disabled", out var disabledValue)
                                 && disabledValue is bool disabled ? disabled : false;

        /// <summary>
        /// A captured "autocomplete" value is used only if it is a string. A missing or non-string
        /// value yields an empty string.
        /// </summary>
        private string Autocomplete => AdditionalAttributes != null
                                 && AdditionalAttributes.TryGetValue("autocomplete", out var autocomplete)
                                 && autocomplete is string autocompleteOff ? autocompleteOff : string.Empty;
        private MediaQueries _mediaQueries { get; set; }

        private const string _defaultCountryCode = "fr";

        private string DisplayClass => _displayDatalist ? string.Empty : "hidden";

        /// <summary>
        /// Properties are assigned directly from the incoming parameters. Base receives an empty
        /// view, so it does not assign them again but still runs OnInitialized, OnParametersSet and
        /// the render.
        /// </summary>
        public override Task SetParametersAsync(ParameterView parameters)
        {
            parameters.SetParameterProperties(this);
            return base.SetParametersAsync(ParameterView.Empty);
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();

            _mediaQueries = MediaQueriesService.GetMediaQueries();
            // The handler is detached when the component is disposed.
            MediaQueriesService.MediaQueriesChanged += MediaQueriesService_MediaQueriesChanged;
        }

        /// <summary>
        /// StateHasChanged re-renders the component so Width reflects the new mobile state.
        /// </summary>
        private void MediaQueriesService_MediaQueriesChanged(MediaQueries mediaQueries)
        {
            _mediaQueries = mediaQueries;
            StateHasChanged();
        }

        public void Dispose()
        {
            // The service's event holds a delegate to this instance. Without this line the service
            // would keep the component alive and keep calling StateHasChanged after it is gone.
            MediaQueriesService.MediaQueriesChanged -= MediaQueriesService_MediaQueriesChanged;
        }

        NavMenuMobile _navMenuMobile;
        internal void OnClicked()
        {
            // No argument is passed, so the callback receives the default value of its parameter
            // type. The returned task is not awaited.
            OnClickedCallBack.InvokeAsync();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "discovery-input inputWithButton " + Width);

            builder.OpenComponent<DiscoveryInputPhone>(2);
            builder.AddAttribute(3, "UseEditForm", false);
            builder.AddAttribute(4, "type", "text");
            builder.AddAttribute(5, "id", Id);
            builder.AddAttribute(6, "disabled", Disabled);
            builder.AddAttribute(7, "autoComplete", Autocomplete);
            // Value is pushed to the child on every render, so a parent's new binding overrides
            // what was typed after the next parameter set.
            builder.AddAttribute(8, "Value", Value);
            // The typed value is kept in this component's Value and passed on through ValueChanged
            // so a bound parent is notified.
            builder.AddAttribute(9, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { Value = value; return ValueChanged.InvokeAsync(value); }));
            builder.AddAttribute(10, "ValueExpression", (Expression<Func<string>>)(() => Value));
            builder.AddAttribute(11, "Label", Label);
            // Label changes reported by the child are kept only locally; no callback informs the
            // parent.
            builder.AddAttribute(12, "LabelChanged", EventCallback.Factory.Create<string>(this, value => Label = value));
            builder.CloseComponent();

            builder.OpenElement(13, "button");
            builder.AddAttribute(14, "class", "btn-half cta-2 borderNone");
            // Because the callback is created with this as receiver, this component re-renders
            // after OnClicked runs.
            builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClicked));
            builder.AddContent(16, IconsManager.GetSvg(Icons.ChevronRight));
            builder.CloseElement();

            builder.CloseElement();
        }
    }
}
