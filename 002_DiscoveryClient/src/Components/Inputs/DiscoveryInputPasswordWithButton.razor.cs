/*
 * Renders a plain text input with a floating label and a forward-arrow button whose click is
 * passed to the parent through OnClickedCallBack. The media-queries object is fetched in
 * OnInitialized and read by Width on every render to add a mobile width class. Text is bound with
 * an onchange binder that writes committed input into Value. CssClass and Disabled come from
 * unmatched attributes captured in AdditionalParameters, and a DotNetObjectReference is created
 * after the first render.
 */
using Privivan.Blazor.Components.Icon;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using ZalnoMex.Blazor.MVVM;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Discovery.Client.Components.Inputs
{
    public class DiscoveryInputPasswordWithButton : ComponentBase
    {
        #region Events
        public event Action<string> Input;
        #endregion

        #region Members
        private DotNetObjectReference<DiscoveryInputPasswordWithButton> _objRef;
        private InputPassword _inputPassword;
        /// <summary>
        /// Fetched in OnInitialized, which runs before the first BuildRenderTree, so Width can read
        /// it there.
        /// </summary>
        private MediaQueries _mediaQueries;

        private bool _isShowing;
        #endregion

        #region Properties
        [Inject] private IJSRuntime JSRuntime { get; set; }
        [Parameter] public string Id { get; set; }
        [Parameter] public string Label { get; set; }
        [Parameter] public string Value { get; set; }
        [Parameter] public EventCallback<string> ValueChanged { get; set; }
        [Parameter] public Expression<Func<string>> ValueExpression { get; set; }
        [Parameter] public RenderFragment<DiscoveryInputPasswordWithButton> TooltipTemplate { get; set; }
        [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object> AdditionalParameters { get; set; }
        [Parameter] public EventCallback<DiscoveryInputPasswordWithButton> OnFocusCallBack { get; set; }
        [Parameter] public EventCallback<DiscoveryInputPasswordWithButton> OnBlurCallBack { get; set; }
        [Parameter] public EventCallback<DiscoveryInputPasswordWithButton> OnClickedCallBack { get; set; }

        [Inject] private IMediaQueriesService _mediaQueriesService { get; set; }
        #endregion

        /// <summary>
        /// With IsMobile true and no "class" attribute, the outer div's class becomes
        /// "discovery-input inputWithButton  MobileWidth", with two spaces where CssClass is empty.
        /// </summary>
        private string Width
        {
            get => _mediaQueries.IsMobile ? "MobileWidth" : string.Empty;
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();
            _mediaQueries = _mediaQueriesService.GetMediaQueries();
        }

        #region Overrides
        protected override void OnAfterRender(bool firstRender)
        {
            base.OnAfterRender(firstRender);

            if (firstRender)
            {
                // Created on the first render only, so each instance holds one reference.
                _objRef = DotNetObjectReference.Create(this);
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "discovery-input inputWithButton " + CssClass + " " + Width);
            builder.AddAttribute(2, "b-0bay7g37ql");

            builder.OpenElement(3, "input");
            builder.AddAttribute(4, "type", "text");
            builder.AddAttribute(5, "id", Id);
            builder.AddAttribute(6, "disabled", Disabled);
            builder.AddAttribute(7, "placeholder", Label);
            builder.AddAttribute(8, "value", BindConverter.FormatValue(Value));
            // The binder fires on change, when the user commits the text, not on each keystroke.
            // SetUpdatesAttributeName tells the renderer the browser updates "value", so a
            // re-render does not overwrite the typed text.
            builder.AddAttribute(9, "onchange", EventCallback.Factory.CreateBinder(this, (string newValue) => { Value = newValue; }, Value));
            builder.SetUpdatesAttributeName("value");
            builder.AddAttribute(10, "b-0bay7g37ql");
            builder.CloseElement();

            builder.AddMarkupContent(11, "\n    ");
            builder.OpenElement(12, "label");
            builder.AddAttribute(13, "for", Id);
            builder.AddAttribute(14, "b-0bay7g37ql");
            builder.AddContent(15, Label);
            builder.CloseElement();

            builder.AddMarkupContent(16, "\n    ");
            builder.OpenElement(17, "button");
            builder.AddAttribute(18, "class", "btn-half cta-2 borderNone");
            // Clicks on the arrow go through OnClicked to the parent.
            builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClicked));
            builder.AddAttribute(20, "b-0bay7g37ql");
            builder.AddContent(21, IconsManager.GetSvg(Icons.material_design_arrow_forward));
            builder.CloseElement();

            builder.CloseElement();
        }
        #endregion

        #region Internal
        internal string CssClass
        {
            get => AdditionalParameters != null && AdditionalParameters.TryGetValue("class", out var val) && val is string str ? str : string.Empty;
        }

        private string DisabledClass
        {
            get => Disabled ? "disabled" : string.Empty;
        }

        private bool Disabled
        {
            // Only a boolean true disables the input; any other value or a missing entry leaves it
            // enabled.
            get => AdditionalParameters != null && AdditionalParameters.TryGetValue("disabled", out var val) && val is bool disabled && disabled;
        }

        public Icons MaterialDesignIcon
        {
            get
            {
                if (!_isShowing)
                    return Icons.material_design_play_visibility_off;
                return Icons.material_design_visibility;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// When disabled, the flag stays as it is, but its current state is still reapplied to the
        /// inner input.
        /// </summary>
        public void ChangePasswordVisibility()
        {
            if (!Disabled)
            {
                _isShowing = !_isShowing;
            }

            if (_isShowing)
            {
                _inputPassword.ShowText();
            }
            else
            {
                _inputPassword.HideText();
            }
        }

        /// <summary>
        /// Invoking an EventCallback with no bound delegate completes without effect, so a parent
        /// that sets no handler is fine.
        /// </summary>
        internal void OnClicked()
        {
            OnClickedCallBack.InvokeAsync();
        }
        #endregion
    }
}
