/*
 * Renders a live checklist of the password rules beside a DiscoveryInputPassword, marking each
 * rule with a red "clear" or green "done" icon from the input's CheckPassword flags. OnAfterRender
 * subscribes to the input's Input event, so each change re-renders the list. The render tree is
 * built by hand with fixed sequence numbers.
 */
using System.Collections.Generic;
using Privivan.Blazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Discovery.BusinessLogic.Helper;
using Discovery.Client.Components.UserInformations.PersonalInformations;

namespace Discovery.Client.Components.Inputs;

/// <summary>
///     Composant de validation du mot de passe pour l'utilisateur.
/// </summary>
///
/// Ce composant présente la règle minimal à respecter pour être un mot de passe valide.
///
/// Il permet une retro-action pour l'utilisateur. On lui affiche chacune des règles pour voir
/// celle qu'il reste à compléter afin de rendre valide le mot de passe.
public class PasswordRule : ComponentBase
{
    /// <summary>
    /// The input last subscribed to; it is compared by reference after each render to detect a new
    /// Input parameter.
    /// </summary>
    DiscoveryInputPassword _previousInputRef;
    /// <summary>
    /// The class depends only on whether an input is bound, not on real keyboard focus.
    /// </summary>
    string FocusClass => Input is not null ? "focus" : string.Empty;

    [Inject] IStringLocalizer<Password> Loc { get; set; }

    /// <summary>
    ///     Obtient ou défini le champ de saisi de mot de passe.
    /// </summary>
    /// 
    /// <seealso cref="DiscoveryInputPassword" />
    [Parameter]
    public DiscoveryInputPassword Input { get; set; }

    [Parameter(CaptureUnmatchedValues = true)]
    public IReadOnlyDictionary<string, object> AdditionalAttributes { get; set; }

    protected override void OnAfterRender(bool firstRender)
    {
        base.OnAfterRender(firstRender);

        // Subscribing only when the reference changes keeps the handler from being added on every
        // render. When Input becomes null, the handler is removed from the earlier input.
        if (_previousInputRef == Input)
            return;

        if (Input is null)
            _previousInputRef.Input -= Input_Input;
        else
            Input.Input += Input_Input;

        _previousInputRef = Input;
    }


    /// <summary>
    /// The value is ignored; the re-render reads the flags again from Input.CheckPassword.
    /// </summary>
    private void Input_Input(string value)
    {
        StateHasChanged();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddMultipleAttributes(1, AdditionalAttributes);
        builder.AddAttribute(2, "class", FocusClass + " password-rule");

        builder.OpenElement(3, "div");
        builder.AddContent(4, Loc["ModificationPasswordInfoTooltipText"].Value);
        builder.CloseElement();
        builder.AddMarkupContent(5, "\n    ");

        builder.OpenElement(6, "div");
        builder.OpenElement(7, "ul");

        builder.OpenElement(8, "li");
        // With no input or no CheckPassword, the flag is null and the rule shows as met.
        AddRuleIcon(builder, 9, Input?.CheckPassword?.InvalidCharLength);
        builder.OpenElement(11, "span");
        // The localized length message is a format string filled with PasswordHelper.MinimumSize.
        builder.AddContent(12, string.Format(Loc["PasswordInvalidLenghtMessage"].Value, PasswordHelper.MinimumSize));
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(13, "\n            ");

        builder.OpenElement(14, "li");
        AddRuleIcon(builder, 15, Input?.CheckPassword?.InvalidMaj);
        builder.OpenElement(17, "span");
        builder.AddContent(18, Loc["PasswordInvalidMajMessage"].Value);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(19, "\n            ");

        builder.OpenElement(20, "li");
        AddRuleIcon(builder, 21, Input?.CheckPassword?.InvalidNumber);
        builder.OpenElement(23, "span");
        builder.AddContent(24, Loc["PasswordInvalidNumberMessage"].Value);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(25, "\n            ");

        builder.OpenElement(26, "li");
        AddRuleIcon(builder, 27, Input?.CheckPassword?.InvalidSpecialChar);
        builder.OpenElement(29, "span");
        builder.AddContent(30, Loc["PasswordInvalidSpecialCharMessage"].Value);
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// The red and green icons use different sequence numbers, so the renderer treats a swap as a
    /// new frame. Each rule therefore reserves two numbers, and the next element starts at sequence
    /// + 2.
    /// </summary>
    private static void AddRuleIcon(RenderTreeBuilder builder, int sequence, bool? invalid)
    {
        if (invalid == true)
            builder.AddMarkupContent(sequence, "<span class=\"material-icons tooltip-icon-red\">clear</span>");
        else
            builder.AddMarkupContent(sequence + 1, "<span class=\"material-icons tooltip-icon-green\">done</span>");
    }
}
