/*
 * Renders the body of a modal for choosing a new primary contact and sends that choice to the
 * contact service. The introductory text depends on IsCurrentPrimaryDeletion: a deletion notice,
 * or the name of the current primary contact. A select list fed from AllowedUsers writes the
 * chosen key into SelectedPrimaryContactId. SetPrimaryContact then submits that key and, on
 * success, updates the current contact fields. Reset clears the selection.
 */
using System.Linq.Expressions;
using System.Net;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Inputs;
using Discovery.Client.Components.Spacers;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;


namespace Discovery.Client.Components.Users
{
	public class EditPrimaryUserModalContent : ComponentBase
	{
		/// <summary>
		/// Added as a valueless attribute on each element so that scoped CSS rules match this
		/// component's markup.
		/// </summary>
		private const string ScopeId = "b-6h74crlmgm";

		[Inject] IStringLocalizer<UsersList> Loc { get; set; }
		[Inject] IContactService ContactService { get; set; }

		[Parameter]
		public Dictionary<string, string> AllowedUsers { get; set; }
		[Parameter]
		public string CurrentPrimaryComplateName { get; set; }
		[Parameter]
		public int CurrentPrimaryContactId { get; set; }
		/// <summary>
		/// This is not a [Parameter], so the parent never supplies it during rendering; it decides
		/// which introductory block appears.
		/// </summary>
		public bool IsCurrentPrimaryDeletion { get; set; }
		public string SelectedPrimaryContactId { get; set; }

		/// <summary>
		/// Only the contact name is HTML-encoded, because the whole string is rendered as raw
		/// markup; the localized prefix is inserted unencoded.
		/// </summary>
		private string _currentPrimaryUser => $"{Loc["EditPrimaryUserModalActualUser"]}<span class=\"deleted-primary-user\">{WebUtility.HtmlEncode(CurrentPrimaryComplateName)}</span>";
		private string _deletedPrimaryUser => string.Format(Loc["DeletePrimaryUserModalText1"], CurrentPrimaryComplateName);

		/// <summary>
		/// Returns true only for status 200; on any other result the current contact fields stay as
		/// they were.
		/// </summary>
		public async Task<bool> SetPrimaryContact()
		{
			// The current id is turned into its decimal string, so 42 becomes "42".
			var req = await ContactService.SetPrimaryContactId("" + CurrentPrimaryContactId, SelectedPrimaryContactId);
			if (req == 200)
			{
				// int.Parse throws FormatException if the selected key is not numeric.
				CurrentPrimaryContactId = int.Parse(SelectedPrimaryContactId);
				// This yields null if the selected key is missing from AllowedUsers.
				CurrentPrimaryComplateName = AllowedUsers.GetValueOrDefault(SelectedPrimaryContactId);
			}
			return req == 200;
		}
		public void Reset()
		{
			SelectedPrimaryContactId = string.Empty;
		}

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			// The fixed sequence numbers let the renderer match frames across renders, and the two
			// branches use separate ranges.
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", "edit-primary-user-modal");
			builder.AddAttribute(2, ScopeId);

			builder.OpenElement(3, "div");
			builder.AddAttribute(4, ScopeId);
			if (IsCurrentPrimaryDeletion)
			{
				builder.OpenElement(5, "div");
				builder.AddAttribute(6, "class", "deleted-primary-user");
				builder.AddAttribute(7, ScopeId);
				builder.AddContent(8, _deletedPrimaryUser);
				builder.CloseElement();

				builder.OpenComponent<Spacer3>(9);
				builder.AddAttribute(10, "Vertical", true);
				builder.CloseComponent();

				builder.OpenElement(11, "div");
				builder.AddAttribute(12, "class", "deleted-primary-user");
				builder.AddAttribute(13, ScopeId);
				builder.AddContent(14, (string)Loc["DeletePrimaryUserModalText2"]);
				builder.CloseElement();

				builder.OpenComponent<Spacer3>(15);
				builder.AddAttribute(16, "Vertical", true);
				builder.CloseComponent();
			}
			else
			{
				builder.OpenElement(17, "div");
				builder.AddAttribute(18, ScopeId);
				builder.AddContent(19, (string)Loc["EditPrimaryUserModalText"]);
				builder.CloseElement();

				builder.OpenComponent<Spacer3>(20);
				builder.AddAttribute(21, "Vertical", true);
				builder.CloseComponent();

				builder.OpenElement(22, "div");
				builder.AddAttribute(23, ScopeId);
				builder.AddContent(24, new MarkupString(_currentPrimaryUser));
				builder.CloseElement();

				builder.OpenComponent<Spacer3>(25);
				builder.AddAttribute(26, "Vertical", true);
				builder.CloseComponent();
			}

			builder.OpenElement(27, "div");
			builder.AddAttribute(28, ScopeId);
			builder.AddContent(29, (string)Loc["EditPrimaryUserModalSelectorLabel"]);
			builder.CloseElement();

			builder.OpenComponent<Spacer2>(30);
			builder.AddAttribute(31, "Vertical", true);
			builder.CloseComponent();

			builder.OpenComponent<DiscoveryInputSelect>(32);
			builder.AddAttribute(33, "placeholder", (string)Loc["EditPrimaryUserModalSelectorPlaceholder"]);
			builder.AddAttribute(34, "Data", (IReadOnlyDictionary<string, string>)AllowedUsers);
			builder.AddAttribute(35, "class", "standard");
			builder.AddAttribute(36, "SkipCssOverflow", true);
			// Value, ValueChanged and ValueExpression together form a two-way binding to
			// SelectedPrimaryContactId.
			builder.AddAttribute(37, "Value", SelectedPrimaryContactId);
			builder.AddAttribute(38, "ValueChanged", EventCallback.Factory.Create<string>(this, value => SelectedPrimaryContactId = value));
			builder.AddAttribute(39, "ValueExpression", (Expression<Func<string>>)(() => SelectedPrimaryContactId));
			builder.CloseComponent();
			// Closes the inner div opened under sequence 3; the final CloseElement closes the
			// outer modal div.
			builder.CloseElement();

			builder.OpenComponent<Spacer3>(40);
			builder.AddAttribute(41, "Vertical", true);
			builder.CloseComponent();

			builder.OpenElement(42, "div");
			builder.AddAttribute(43, ScopeId);
			builder.AddContent(44, (string)Loc["EditPrimaryUserModalMandatoryFields"]);
			builder.CloseElement();

			builder.CloseElement();
		}
    }
}
