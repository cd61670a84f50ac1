/*
 * Renders a Blazor form, built in code, for requesting an online trial. The user picks a country
 * edition, then a demo article filtered by that country and by the prospect-or-client flag, then a
 * folder name. The parent supplies the PCF code, the email and the list of available articles.
 * Later it calls ValidateFormAsync to check the form and fill in the application name, or Reset to
 * clear or preselect an article. Choosing a country runs the Country setter, which clears the
 * article and folder. Reset and ValidateFormAsync use the EditForm captured in the first render,
 * and one configuration check picks which of two folder fields is shown, validated and passed to
 * the duplicate-folder validator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Discovery.BusinessLogic.Helper;
using Discovery.BusinessLogic.Models;
using Discovery.Client.Components.Inputs;
using Discovery.Client.Components.Inputs.Helper;
using Discovery.Client.Components.Inputs.Validations;
using Discovery.Client.Components.Spacers;
using Discovery.Dto.TrialVersions;
using Discovery.ViewModels.Forms;
using Privivan.Blazor.Components.Icon;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;

namespace Discovery.Client.Components.TrialVersions;

public class TrialVersionsOnLineCreateModalContent : ComponentBase
{
    /// <summary>
    /// Country selected first and restored by Reset; articles whose code is "ZW" are grouped under
    /// it too.
    /// </summary>
    private const string DefaultCountry = "FR";
    private string _country = DefaultCountry;
    /// <summary>
    /// True once the select holds a key; the folder input stays disabled until then.
    /// </summary>
    private bool IsArticleSelected => !string.IsNullOrEmpty(Model.ArticleCodeAndShortName);
    /// <summary>
    /// Filled by the reference capture in BuildRenderTree, so it is null before the first render.
    /// </summary>
    private EditForm _editForm;
    /// <summary>
    /// Set by OnInitialized; until then BuildRenderTree renders nothing.
    /// </summary>
    private bool _isLoaded;
    [Inject] private IStringLocalizer<TrialVersionsOnLineCreateModalContent> Loc { get; set; }
    [Inject] private IConfiguration Configuration { get; set; }

    #region Paramters

    [Parameter] public string PcfCode { get; set; }
    [Parameter] public string UserEmail { get; set; }
    [Parameter] public bool IsProspectOrClient { get; set; }
    /// <summary>
    /// Source for the select options and for ApplicationName; null yields an empty select.
    /// </summary>
    [Parameter] public List<SaasDemoArticleAvailableDto> AvailableDemoArticles { get; set; }

    #endregion

    public TrialVersionsOnLineCreateModel Model { get; } = new TrialVersionsOnLineCreateModel();

    /// <summary>
    /// Property name handed to FolderAlreadyExistValidator, chosen by the same configuration check
    /// that picks which folder input is rendered, so both refer to the same field.
    /// </summary>
    private string FolderFieldName
        => DeliveryHelper.CanDisplayCode(BatchSets.AllowSalesDocDelivery, Configuration)
            ? "FolderName"
            : "FolderNameOld";

    public string Country
    {
        get => _country;
        // Only the radio group and Reset assign it. Assigning the current value does nothing. A
        // new value clears the article and folder through Reset with resetCountry false, which
        // keeps the new country instead of sending it back to the default.
        private set
        {
            if (value == _country)
                return;

            _country = value;
            Reset(null, false);
        }
    }

    public override Task SetParametersAsync(ParameterView parameters)
    {
        // The base call assigns the parameter properties before this check reads PcfCode; a null
        // or empty code throws instead of rendering.
        base.SetParametersAsync(parameters);

        if (string.IsNullOrEmpty(PcfCode))
            throw new System.InvalidOperationException("You must provide value to 'PcfCode' parameter.");

        return Task.CompletedTask;
    }

    protected override void OnInitialized()
    {
        Model.PcfCode = PcfCode;
        Model.UserEmail = UserEmail;
        _isLoaded = true;
    }

    public async Task<bool> ValidateFormAsync()
    {
        // Both branches give the two folder fields a value before validation. In the 60-character
        // mode the unused old field gets a fixed value; otherwise the entered old-style name is
        // copied into FolderName, so the model carries it under both names.
        if (DeliveryHelper.CanDisplayCode(BatchSets.AllowSalesDocDelivery, Configuration))
        {
            Model.FolderNameOld = "NAME";
        }
        else
        {
            Model.FolderName = Model.FolderNameOld;
        }

        // Dereferences _editForm, so this must be called after the form has rendered.
        var validationSuccess = await _editForm.EditContext.ValidateAsync();
        if (validationSuccess)
        {
            // Runs only after successful validation; if no article has the selected code,
            // ApplicationName becomes null.
            var applicationName = AvailableDemoArticles
                .FirstOrDefault(f => f.ArtCode == Model.ArticleCode)
                ?.Label;

            Model.ApplicationName = applicationName;
        }

        StateHasChanged();

        return validationSuccess;
    }

    public Dictionary<string, string> ArticlesForSelect()
    {
        // Short names hidden only when IsProspectOrClient is true; otherwise every article of the
        // current country is offered.
        List<string> excludedShortName = new() { "INV40", "ACC40", "BUI40", "PAY50", "CAP40", "PAY40" };

        // Rebuilt on each call from the current Country. Keys join article code and short name,
        // and values are labels with a fixed prefix removed. ToDictionary throws if two articles
        // produce the same key.
        return AvailableDemoArticles != null
            ? AvailableDemoArticles
                .Where(w => ((IsProspectOrClient && !excludedShortName.Contains(w.ShortName))
                             || (!IsProspectOrClient))
                            && AggregateFrenchCountryCode(w.CountryCode) == Country
                )
                .ToDictionary(
                    k => TrialVersionsOnLineCreateModel.ArticleCodeAndShortNameToString(k.ArtCode, k.ShortName),
                    v => v.Label.Replace("PRIVIVAN ", ""))
            : new Dictionary<string, string>();
    }

    public void Reset(string shortName, bool resetCountry = true)
    {
        // The Country setter calls this with false. The default true restores the default country,
        // and when the country differs, the setter clears the article before the steps below run.
        if (resetCountry)
            Country = DefaultCountry;

        // A null or empty short name clears the article, folder and application name and drops the
        // validation messages.
        if (string.IsNullOrEmpty(shortName))
        {
            Model.ArticleCodeAndShortName = null;
            Model.ArticleShortName = null;
            Model.ArticleCode = null;
            Model.FolderName = null;
            Model.ApplicationName = null;

            _editForm.EditContext.ResetValidation();
        }
        else
        {
            // Null when no article of the current country, left after exclusions, ends with that
            // short name; the model is then left as it was.
            string key = GetPreselectedKey(shortName);
            if (!string.IsNullOrEmpty(key))
            {
                Model.ArticleCodeAndShortName = key;
                Model.ArticleShortName = shortName;
                // Drops the "___" plus short name suffix that GetPreselectedKey guarantees. For
                // example, key "A12___XY" with short name "XY" loses 5 characters, leaving "A12".
                Model.ArticleCode =
                    Model.ArticleCodeAndShortName[..^("___" + shortName).Length];
                Model.FolderName = null;
                Model.ApplicationName = null;
            }

            // Validation messages are reset even when no key matched.
            _editForm.EditContext.ResetValidation();
        }

        StateHasChanged();
    }

    /// <summary>
    /// This returns the first key that ends with "___" plus the short
    /// name. It returns null if only other-country or excluded articles match.
    /// </summary>
    public string GetPreselectedKey(string shortName)
        => ArticlesForSelect().Keys.FirstOrDefault(k => k.EndsWith("___" + shortName, StringComparison.Ordinal));

    /// <summary>
    /// Maps "ZW" to the default country so those articles appear under the FR radio; every other
    /// code passes through unchanged.
    /// </summary>
    private static string AggregateFrenchCountryCode(string countryCode)
        => countryCode == "ZW" ? DefaultCountry : countryCode;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (!_isLoaded)
            return;

        builder.OpenComponent<EditForm>(0);
        builder.AddAttribute(1, "Model", Model);
        // The EditContext argument is ignored; the fragment renders BuildFormContent on each
        // render.
        builder.AddAttribute(2, "ChildContent", (RenderFragment<EditContext>)(context => BuildFormContent));
        // Stores the EditForm that ValidateFormAsync and Reset rely on.
        builder.AddComponentReferenceCapture(3, value => _editForm = (EditForm)value);
        builder.CloseComponent();
    }

    private void BuildFormContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DataAnnotationsValidator>(0);
        builder.CloseComponent();

        // Receives the model, the PCF code and FolderFieldName, so its error follows whichever
        // folder field this mode renders.
        builder.OpenComponent<FolderAlreadyExistValidator>(1);
        builder.AddAttribute(2, "Model", Model);
        builder.AddAttribute(3, "PcfCode", PcfCode);
        builder.AddAttribute(4, "ErrorMessage", (string)Loc["FolderAlreadyExist"]);
        builder.AddAttribute(5, "FolderFieldName", FolderFieldName);
        builder.AddAttribute(6, "ParentView", this);
        builder.AddAttribute(7, "IsViewModel", false);
        builder.CloseComponent();

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "modal-page");
        AddVerticalSpacer<Spacer3>(builder, 10);

        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "text");

        builder.OpenElement(13, "span");
        builder.AddAttribute(14, "class", "description");
        builder.AddContent(15, new MarkupString(Loc["HowToUsePart1"]));
        AddInlineIcon(builder, 16, Icons.Copy);
        builder.AddContent(17, new MarkupString(Loc["HowToUsePart2"]));
        AddInlineIcon(builder, 18, Icons.OpenInNew);
        builder.CloseElement();

        AddVerticalSpacer<Spacer4>(builder, 19);

        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "radio-button");
        builder.OpenComponent<InputRadioGroup<string>>(22);
        builder.AddAttribute(23, "Value", Country);
        // Writes through the Country setter, so picking another edition clears the selected
        // article and folder.
        builder.AddAttribute(24, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Country = value));
        builder.AddAttribute(25, "ValueExpression", (Expression<Func<string>>)(() => Country));
        builder.AddAttribute(26, "ChildContent", (RenderFragment)(radios =>
        {
            // The radio values must match the country codes that articles carry after
            // AggregateFrenchCountryCode, or the select stays empty.
            AddCountryRadio(radios, 0, DefaultCountry, "Radio_Country_FR", "EditionFrance");
            AddCountryRadio(radios, 1, "ES", "Radio_Country_ES", "EditionSpain");
            AddCountryRadio(radios, 2, "MA", "Radio_Country_MA", "EditionMorocco");
        }));
        builder.CloseComponent();
        builder.CloseElement();

        AddVerticalSpacer<Spacer3>(builder, 27);

        builder.OpenComponent<DiscoveryInputSelect>(28);
        builder.AddAttribute(29, "id", InputHelper.CreateId("ArticleCodeAndShortName", null));
        builder.AddAttribute(30, "class", "standard");
        builder.AddAttribute(31, "placeholder", $"{Loc["SoftwarePlaceholder"]} *");
        // Recomputed on every render, so the options follow the country just chosen.
        builder.AddAttribute(32, "Data", (IReadOnlyDictionary<string, string>)ArticlesForSelect());
        builder.AddAttribute(33, "SkipCssOverflow", true);
        builder.AddAttribute(34, "Value", Model.ArticleCodeAndShortName);
        builder.AddAttribute(35, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Model.ArticleCodeAndShortName = value));
        builder.AddAttribute(36, "ValueExpression", (Expression<Func<string>>)(() => Model.ArticleCodeAndShortName));
        builder.CloseComponent();

        AddVerticalSpacer<Spacer2>(builder, 37);
        AddValidationMessage(builder, 38, () => Model.ArticleCodeAndShortName);
        builder.CloseElement();

        AddVerticalSpacer<Spacer4>(builder, 39);

        builder.OpenElement(40, "div");
        builder.AddAttribute(41, "class", "text-input");
        // Same check as in ValidateFormAsync and FolderFieldName: one mode binds FolderName with
        // up to 60 characters, the other binds FolderNameOld with up to 20.
        if (DeliveryHelper.CanDisplayCode(BatchSets.AllowSalesDocDelivery, Configuration))
        {
            builder.OpenComponent<DiscoveryInputText>(42);
            builder.AddAttribute(43, "Id", InputHelper.CreateId("FolderFieldName", null));
            builder.AddAttribute(44, "Label", $"{Loc["FolderNamePlaceholder"]} *");
            builder.AddAttribute(45, "MaxLengthInput", (int?)60);
            builder.AddAttribute(46, "disabled", !IsArticleSelected);
            builder.AddAttribute(47, "Value", Model.FolderName);
            builder.AddAttribute(48, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Model.FolderName = value));
            builder.AddAttribute(49, "ValueExpression", (Expression<Func<string>>)(() => Model.FolderName));
            builder.CloseComponent();

            AddVerticalSpacer<Spacer2>(builder, 50);
            AddValidationMessage(builder, 51, () => Model.FolderName);
        }
        else
        {
            builder.OpenComponent<DiscoveryInputText>(52);
            builder.AddAttribute(53, "Id", InputHelper.CreateId("FolderFieldName", null));
            builder.AddAttribute(54, "Label", $"{Loc["FolderNamePlaceholder"]} *");
            builder.AddAttribute(55, "MaxLengthInput", (int?)20);
            builder.AddAttribute(56, "disabled", !IsArticleSelected);
            builder.AddAttribute(57, "Value", Model.FolderNameOld);
            builder.AddAttribute(58, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Model.FolderNameOld = value));
            builder.AddAttribute(59, "ValueExpression", (Expression<Func<string>>)(() => Model.FolderNameOld));
            builder.CloseComponent();

            AddVerticalSpacer<Spacer2>(builder, 60);
            AddValidationMessage(builder, 61, () => Model.FolderNameOld);
        }
        builder.CloseElement();

        // The explanation text follows the same mode as the folder input above.
        if (DeliveryHelper.CanDisplayCode(BatchSets.AllowSalesDocDelivery, Configuration))
        {
            builder.OpenElement(62, "h5");
            builder.AddContent(63, (string)Loc["FolderNameConditionExplanation"]);
            builder.CloseElement();

            builder.OpenElement(64, "h5");
            builder.AddMarkupContent(65, "• ");
            builder.AddContent(66, (string)Loc["FolderNameConditionOne"]);
            builder.CloseElement();

            builder.OpenElement(67, "h5");
            builder.AddMarkupContent(68, "• ");
            builder.AddContent(69, (string)Loc["FolderNameConditionTwo"]);
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(70, "h5");
            builder.AddContent(71, (string)Loc["FolderNameConditions"]);
            builder.CloseElement();
        }

        builder.OpenElement(72, "div");
        builder.AddAttribute(73, "class", "mandatory-field");
        builder.AddContent(74, (string)Loc["MandatoryFields"]);
        builder.CloseElement();

        builder.CloseElement();
    }

    private void AddCountryRadio(RenderTreeBuilder builder, int sequence, string country, string id, string labelKey)
    {
        // Opening a region lets this helper number its frames from 0 without clashing with the
        // caller's sequence numbers.
        builder.OpenRegion(sequence);
        builder.OpenComponent<DiscoveryInputRadio<string>>(0);
        builder.AddAttribute(1, "Value", country);
        builder.AddAttribute(2, "Id", id);
        builder.AddAttribute(3, "Label", (string)Loc[labelKey]);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private static void AddInlineIcon(RenderTreeBuilder builder, int sequence, Icons icon)
    {
        // Wrapped in a region for the same reason, so the caller passes just one sequence number
        // per icon.
        builder.OpenRegion(sequence);
        builder.OpenComponent<IconComponent>(0);
        builder.AddAttribute(1, "class", "display-icon-inline");
        builder.AddAttribute(2, "Icon", icon);
        builder.AddAttribute(3, "Size", IconSize.Small);
        builder.AddAttribute(4, "DisabledHoverStyle", true);
        builder.AddAttribute(5, "DisabledAtiveStyle", true);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private static void AddVerticalSpacer<TSpacer>(RenderTreeBuilder builder, int sequence)
        where TSpacer : IComponent
    {
        // Region keeps the spacer's inner sequence numbers apart from the caller's.
        builder.OpenRegion(sequence);
        builder.OpenComponent<TSpacer>(0);
        builder.AddAttribute(1, "Vertical", true);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private static void AddValidationMessage(RenderTreeBuilder builder, int sequence, Expression<Func<string>> field)
    {
        // Binds the message to the given model property expression, so it shows only that field's
        // errors.
        builder.OpenRegion(sequence);
        builder.OpenComponent<ValidationMessage<string>>(0);
        builder.AddAttribute(1, "For", field);
        builder.CloseComponent();
        builder.CloseRegion();
    }
}
