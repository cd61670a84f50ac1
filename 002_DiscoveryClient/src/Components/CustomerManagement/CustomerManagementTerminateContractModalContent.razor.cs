/*
 * Renders a modal body where the user picks software licenses, grouped by company, for
 * termination, then supplies a reason and a comment. Each time parameters are set, the parameter
 * list is copied into Model.CompaniesLicenses. The checkbox callbacks then change the Checked
 * flags on those licenses, and two private flags decide whether the reason inputs and the
 * none-selected error appear. A parent is expected to call ValidateFormAsync before acting and
 * Reset to clear the inputs. Validation depends on the EditForm reference captured during
 * rendering, which BuildFormContent and BuildLicenseList fill with child content.
 */
using System.Linq.Expressions;
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Models.CustomerManagement;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Inputs;
using Discovery.Client.Components.Modals;
using Discovery.Client.Components.Spacers;
using Discovery.Client.Helpers;
using Discovery.ViewModels.Forms;
using Privivan.Blazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;

namespace Discovery.Client.Components.CustomerManagement;

public class CustomerManagementTerminateContractModalContent : ComponentBase
{
    /// <summary>
    /// Added as a bare attribute to each rendered element so that scoped CSS rules can target them.
    /// </summary>
    private const string CssScope = "b-qw4r4gug71";

    /// <summary>
    /// Set only by the component reference capture in BuildRenderTree, so it is null until the
    /// first render; Reset and the callbacks use null-conditional access, while ValidateFormAsync
    /// assumes a render has happened.
    /// </summary>
    private EditForm _editForm;
    /// <summary>
    /// True while at least one license is checked; gates the reason select and the comment text
    /// area.
    /// </summary>
    private bool _showTerminateContractReason;
    /// <summary>
    /// Shows the validation message below the license list when no license is checked.
    /// </summary>
    private bool _displayErrorNoneItemsSelected;
    /// <summary>
    /// Rebuilt from the TerminateContractReason enum on every parameter set and passed to the
    /// select as its options.
    /// </summary>
    private Dictionary<string, string> _terminateContractReasons;

    [Inject]
    private IStringLocalizer<CustomerManagementTerminateContractModalContent> Loc { get; set; }

    [Inject]
    private ICustomerManagementService CustomerManagementService { get; set; }

    [Parameter]
    public List<CompanySoftwareLicenseModel> CompanyNamesAndLicenses { get; set; }

    [CascadingParameter]
    private Modal Modal { get; set; }
    public CustomerTerminateLicenseModel Model { get; } = new();

    protected override void OnInitialized()
    {
        // Runs before the first render, so only the model fields and flags are cleared here; the
        // form reference does not exist yet.
        Reset();
    }

    protected override void OnParametersSet()
    {
        // The working list is replaced on every parameter update, so CompanyNamesAndLicenses must
        // be non-null here or ToList throws.
        Model.CompaniesLicenses = CompanyNamesAndLicenses.ToList();
        _terminateContractReasons = FilterHelper.EnumToFilterDictionary<TerminateContractReason>(this);
        base.OnParametersSet();
    }

    public async Task<bool> ValidateFormAsync()
    {
        var isExtencedCustomerInfo = false;
        // Runs the data annotation rules registered by the DataAnnotationsValidator in
        // BuildFormContent.
        var isValid = _editForm.EditContext.Validate();
        //this is necessary for errors in custom fields
        StateHasChanged();
        // Counts checked licenses across all companies; for example, three licenses with one
        // checked give a count of 1, so the error flag stays false.
        _displayErrorNoneItemsSelected = Model.CompaniesLicenses.SelectMany(l => l.SoftwareLicenses)?.Where(p => p.Checked == true).Count() == 0;

        // The service call happens only when the annotations pass, so an invalid form never
        // reaches the service.
        if (isValid)
            isExtencedCustomerInfo = await Model.CompaniesLicenses.ExtendsCustomerInfos(CustomerManagementService);

        // All three must hold; a valid form with zero checked licenses returns false even if the
        // service call returned true.
        return isValid && isExtencedCustomerInfo && !_displayErrorNoneItemsSelected;
    }

    /// <summary>
    /// Clears reason, comment, flags and validation messages; the Checked flags on licenses are
    /// left unchanged.
    /// </summary>
    public void Reset()
    {
        Model.TerminateContractComment = default;
        Model.TerminateContractReason = default;
        _showTerminateContractReason = false;
        _displayErrorNoneItemsSelected = false;
        _editForm?.EditContext.ResetValidation();
    }

    /// <summary>
    /// Builds a new callback per license on each render, capturing its number; using this as the
    /// receiver makes the component re-render after the callback runs.
    /// </summary>
    private EventCallback<bool> LicenseChanged(int licenseNumber) => EventCallback.Factory.Create<bool>(
            this, (selected) =>
            {
                // Looks up the first license with that number across all companies, so when
                // numbers repeat only the first match changes.
                Model.CompaniesLicenses.SelectMany(l => l.SoftwareLicenses).FirstOrDefault(l => l.LicenseNumber == licenseNumber).Checked = selected;
                // Checking a box always shows the reason inputs; unchecking rescans so they stay
                // visible while any other license is still checked.
                if (selected)
                    _showTerminateContractReason = true;
                else
                    _showTerminateContractReason = Model.CompaniesLicenses.SelectMany(l => l.SoftwareLicenses).Any(l => l.Checked == true);

                _displayErrorNoneItemsSelected = !_showTerminateContractReason;
                // Clears earlier messages so the form does not keep showing errors from before the
                // selection changed.
                _editForm?.EditContext.ResetValidation();
            });

    /// <summary>
    /// Uses the same first-match lookup as LicenseChanged; the box shows checked only when Checked
    /// equals true.
    /// </summary>
    private bool SoftwarelicenseCheckboxValue(int licenseNumber)
        => Model.CompaniesLicenses.SelectMany(l => l.SoftwareLicenses).FirstOrDefault(l => l.LicenseNumber == licenseNumber).Checked == true;

    /// <summary>
    /// Applies the check-all state to every license of every company and sets the reason visibility
    /// and the error flag straight from it.
    /// </summary>
    private EventCallback<bool> CheckAllChanged() => EventCallback.Factory.Create<bool>(this,
                                                                                        (selected) =>
                                                                                        {
                                                                                            foreach (var license in Model.CompaniesLicenses.SelectMany(l => l.SoftwareLicenses))
                                                                                            {
                                                                                                license.Checked = selected;
                                                                                            }

                                                                                            _showTerminateContractReason = selected;
                                                                                            _displayErrorNoneItemsSelected = !_showTerminateContractReason;
                                                                                            _editForm?.EditContext.ResetValidation();
                                                                                        });


    private bool CheckAllValue()
    {
        var softwareList = Model.CompaniesLicenses.SelectMany(l => l.SoftwareLicenses);
        // Without this guard, All on an empty sequence would return true and show the check-all
        // box ticked with nothing to select.
        if (softwareList.Count() == 0) return false;
        return softwareList.All(l => l.Checked == true);
    }

    /// <summary>
    /// Each sequence number marks a fixed position in the render tree for diffing, so numbers stay
    /// the same per call site, including inside loops.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "manage-softwareLicense-customer-modal");
        builder.AddAttribute(2, CssScope);
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, CssScope);
        builder.AddContent(5, new MarkupString((string)Loc["ManageLicenseModalTitle"]));
        builder.CloseElement();
        builder.AddMarkupContent(6, "\n    ");
        builder.OpenComponent<EditForm>(7);
        builder.AddAttribute(8, "Model", Model);
        // The child content ignores the EditContext argument and delegates to BuildFormContent.
        builder.AddAttribute(9, "ChildContent", (RenderFragment<EditContext>)(context => BuildFormContent));
        // Stores the EditForm instance that ValidateFormAsync, Reset and the callbacks use.
        builder.AddComponentReferenceCapture(82, reference => _editForm = (EditForm)reference);
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void BuildFormContent(RenderTreeBuilder builder)
    {
        // Enables the annotation rules that EditContext.Validate checks in ValidateFormAsync.
        builder.OpenComponent<DataAnnotationsValidator>(10);
        builder.CloseComponent();

        if (Model.CompaniesLicenses != null)
        {
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "titleClientCompany");
            builder.AddAttribute(13, CssScope);
            builder.OpenComponent<DiscoveryInputCheckbox>(14);
            builder.AddAttribute(15, "Id", "licenseCustomerCheckAll");
            builder.AddAttribute(16, "Label", (string)Loc["CheckAll"]);
            builder.AddAttribute(17, "ValueChanged", CheckAllChanged());
            builder.AddAttribute(18, "Value", CheckAllValue());
            // The checkbox gets false here and no ValueExpression, so license selection is checked
            // through _displayErrorNoneItemsSelected rather than the annotations.
            builder.AddAttribute(19, "UseEditContext", false);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(20, "div");
            builder.AddAttribute(21, CssScope);
            builder.OpenElement(22, "ul");
            builder.AddAttribute(23, CssScope);
            foreach (var company in Model.CompaniesLicenses)
            {
                builder.OpenElement(24, "li");
                builder.AddAttribute(25, CssScope);
                builder.OpenComponent<Collapsible>(26);
                builder.AddAttribute(27, "BtnSizeclass", "s");
                // Every company group starts collapsed.
                builder.AddAttribute(28, "Collapsed", true);
                builder.AddAttribute(29, "Underlined", false);
                builder.AddAttribute(30, "HeaderTemplate", (RenderFragment)(header =>
                {
                    header.OpenElement(31, "b");
                    header.AddAttribute(32, CssScope);
                    // The header joins code and name; for example, code X1 and name Y give "X1 -
                    // Y".
                    header.AddContent(33, company.PcfCode + " - " + company.CompanyName);
                    header.CloseElement();
                }));
                builder.AddAttribute(34, "ChildContent", (RenderFragment)(content => BuildLicenseList(content, company)));
                builder.CloseComponent();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        if (_displayErrorNoneItemsSelected)
        {
            builder.OpenElement(45, "div");
            builder.AddAttribute(46, "class", "validation-message");
            builder.AddAttribute(47, CssScope);
            builder.AddContent(48, (string)Loc["NoneItemsSelectedMessageError"]);
            builder.CloseElement();
        }

        builder.OpenComponent<Spacer2>(49);
        builder.AddAttribute(50, "Vertical", true);
        builder.CloseComponent();

        // The reason and comment inputs exist in the tree only while at least one license is
        // checked.
        if (_showTerminateContractReason)
        {
            builder.OpenElement(51, "div");
            builder.AddAttribute(52, CssScope);
            builder.OpenComponent<DiscoveryInputSelect>(53);
            builder.AddAttribute(54, "Data", (IReadOnlyDictionary<string, string>)_terminateContractReasons);
            builder.AddAttribute(55, "placeholder", (string)Loc["TerminateContractReason"]);
            builder.AddAttribute(56, "SkipCssOverflow", true);
            builder.AddAttribute(57, "class", "standard");
            builder.AddAttribute(58, "Value", Model.TerminateContractReason);
            builder.AddAttribute(59, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Model.TerminateContractReason = value));
            // The expression tells the select and the ValidationMessage below which model field
            // they belong to, so errors on TerminateContractReason show beside it.
            builder.AddAttribute(60, "ValueExpression", (Expression<Func<string>>)(() => Model.TerminateContractReason));
            builder.CloseComponent();
            builder.AddMarkupContent(61, "\n                ");
            builder.OpenComponent<ValidationMessage<string>>(62);
            builder.AddAttribute(63, "For", (Expression<Func<string>>)(() => Model.TerminateContractReason));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(64, "\n            ");
            builder.OpenComponent<Spacer2>(65);
            builder.AddAttribute(66, "Vertical", true);
            builder.CloseComponent();
            builder.AddMarkupContent(67, "\n            ");
            builder.OpenComponent<DiscoveryInputTextArea>(68);
            builder.AddAttribute(69, "Height", "10rem");
            builder.AddAttribute(70, "Label", (string)Loc["Comments"]);
            builder.AddAttribute(71, "Resizable", false);
            builder.AddAttribute(72, "Value", Model.TerminateContractComment);
            builder.AddAttribute(73, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Model.TerminateContractComment = value));
            builder.AddAttribute(74, "ValueExpression", (Expression<Func<string>>)(() => Model.TerminateContractComment));
            builder.CloseComponent();
        }

        // The footer with the mandatory-fields note is always rendered, whatever is selected.
        builder.OpenElement(75, "div");
        builder.AddAttribute(76, "class", "mobile-footer");
        builder.AddAttribute(77, CssScope);
        builder.OpenElement(78, "div");
        builder.AddAttribute(79, "class", "mandatory-field");
        builder.AddAttribute(80, CssScope);
        builder.AddContent(81, (string)Loc["MandatoryFields"]);
        builder.CloseElement();
        builder.CloseElement();
    }

    private void BuildLicenseList(RenderTreeBuilder builder, CompanySoftwareLicenseModel company)
    {
        builder.OpenElement(35, "ul");
        builder.AddAttribute(36, CssScope);
        foreach (var license in company.SoftwareLicenses)
        {
            builder.OpenElement(37, "li");
            builder.AddAttribute(38, CssScope);
            builder.OpenComponent<DiscoveryInputCheckbox>(39);
            // The license number serves as both the checkbox id and the label prefix; for example,
            // 42 with software Z gives the label "42 - Z".
            builder.AddAttribute(40, "Id", Convert.ToString(license.LicenseNumber));
            builder.AddAttribute(41, "Label", Convert.ToString(license.LicenseNumber) + " - " + license.SoftwareName);
            builder.AddAttribute(42, "ValueChanged", LicenseChanged(license.LicenseNumber));
            // The state is read from the model on every render, so changes made by the check-all
            // box appear here.
            builder.AddAttribute(43, "Value", SoftwarelicenseCheckboxValue(license.LicenseNumber));
            builder.AddAttribute(44, "UseEditContext", false);
            builder.CloseComponent();
            builder.CloseElement();
        }
        builder.CloseElement();
    }
}
