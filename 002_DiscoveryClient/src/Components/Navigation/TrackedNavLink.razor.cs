using Discovery.BusinessLogic.Services;
using Fluxor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Discovery.Client.Components.Navigation
{
	public class TrackedNavLink : ComponentBase, ITrackedNavLink, IDisposable
	{
		[Inject] private INavigationService NavigationService { get; set; }

		[CascadingParameter] LinkClickHandle ClickHandle { get; set; }

		[Parameter] public RenderFragment ChildContent { get; set; }


		/// <inheritdoc />
		[Parameter] public bool LaunchValidationOnClick { get; set; } = true;

		[Parameter] public string ActiveClass { get; set; }

		[Parameter] public string FromUrl { get; set; }

		[Parameter] public NavLinkMatch Match { get; set; }

		[Parameter] public string MatchBaseUrl { get; set; }

		/// <summary>
		/// Interceptor called on control click
		/// </summary>
		[Parameter] public Func<Task> Click { get; set; }


		/// <summary>
		/// Gets or sets a collection of additional parameters that will be applied to the created element.
		/// </summary>
		[Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object> AdditionalAttributes { get; set; }

		public void Refresh()
		{
			StateHasChanged();
		}

		protected override void OnInitialized()
		{
			// Paired with UnregisterLinkComponent in Dispose, so the service stops holding this
			// component.
			NavigationService.RegisterLinkComponent(this);
		}

		protected override void OnParametersSet()
		{
			_href = null;
		}

		protected override void OnAfterRender(bool firstRender)
		{
			// The element reference is only filled after the first render. The cascaded handle
			// receives it once.
			if (firstRender && ClickHandle is not null)
			{
				ClickHandle.DomElement = _domElement;
			}
		}

		string InternalActiveClass
		{
			get
			{
				switch (Match)
				{
					// Prefix match against the link itself, e.g. href "settings" stays active on
					// ".../settings/users".
					case NavLinkMatch.Prefix when string.IsNullOrEmpty(MatchBaseUrl):
						return NavigationService.Uri.StartsWith(NavigationService.ToAbsoluteUri(HRef).AbsoluteUri) ? ActiveClass : string.Empty;
					case NavLinkMatch.Prefix:
						return NavigationService.Uri.StartsWith(NavigationService.ToAbsoluteUri(MatchBaseUrl).AbsoluteUri) ? ActiveClass : string.Empty;
					case NavLinkMatch.All:
					default:
						return NavigationService.ToAbsoluteUri(HRef).AbsoluteUri == NavigationService.Uri ? ActiveClass : string.Empty;
				}
			}
		}

		/// <summary>
		/// The "class" attribute set in BuildRenderTree replaces the captured one, so the captured
		/// value is read here and merged back in.
		/// </summary>
		string CssClass => AdditionalAttributes?.TryGetValue("class", out var obj) == true ? obj as string ?? string.Empty : string.Empty;

		private string _href;

		string HRef
		{
			get
			{
				// try get url value from the captured values

				if (_href is not null)
				{
					return _href;
				}

				// Read once and kept until the parameters are set again; a null or non-string href is
				// stored as empty.
				return _href = AdditionalAttributes?.TryGetValue("href", out var obj) == true ? obj as string ?? string.Empty : string.Empty;
			}
		}

		private bool? _disabled;

		/// <summary>
		/// Gets a value representing the disabled state of the component 
		/// </summary>
		bool Disabled
		{
			get
			{
				// try get disabled value from the captured values
				if (_disabled.HasValue)
				{
					return _disabled.Value;
				}

				// Only a bool value counts. Any other value, such as the string "disabled", yields
				// false and is not cached.
				if (AdditionalAttributes?.TryGetValue("disabled", out var obj) == true)
				{
					if (obj is bool disabled)
					{
						return (_disabled = disabled).Value;
					}
				}

				return false;
			}
		}

		string DisabledClass => Disabled ? "disabled" : string.Empty;

		ElementReference _domElement;

		/// <summary>
		/// Defines the behaviour on control click
		/// </summary>
		/// <returns></returns>
		async Task OnClick()
		{
			// intercepted click
			if (Click is not null)
			{
				// trigger the link click handlers
				if (ClickHandle is not null)
				{
					foreach (Func<Task> handler in ClickHandle.Handlers)
					{
						await handler();
					}
				}
				
				// trigger this control click override handler
				await Click();
				return;
			}
			
			if (string.IsNullOrEmpty(HRef) || Disabled)
			{
				return;
			}

			await NavigationService.NavigateTo(HRef, FromUrl, ClickHandle?.Handlers, LaunchValidationOnClick);
		}

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "div");
			builder.AddMultipleAttributes(1, AdditionalAttributes);
			// Empty parts leave extra spaces, which CSS ignores.
			builder.AddAttribute(2, "class", InternalActiveClass + " " + CssClass + " " + DisabledClass + " tracked-nav-link");
			builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClick));
			builder.AddElementReferenceCapture(4, value => _domElement = value);
			builder.AddContent(5, ChildContent);
			builder.CloseElement();
		}

		#region Implementation of IDisposable

		private bool _disposedValue;

		protected virtual void Dispose(bool disposing)
		{
			if (!_disposedValue)
			{
				if (disposing)
				{
					NavigationService.UnregisterLinkComponent(this);
				}

				_disposedValue = true;
			}
		}

		public void Dispose()
		{
			// Ne changez pas ce code. Placez le code de nettoyage dans la méthode 'Dispose(bool disposing)'
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
