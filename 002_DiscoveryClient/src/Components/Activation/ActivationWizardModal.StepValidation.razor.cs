/*
 * Runs a four-step licence activation wizard inside a modal: product reference, customer
 * information, computer activation, then a summary of activation codes, with the position held in
 * _currentStep. BuildRenderTree draws the step header and renders an EditForm only for the current
 * step, capturing it so the matching OnValidate handler can run DataAnnotations validation and
 * then cross-field checks that gather missing field labels into one bulleted message. The handlers
 * call ActivationService (and TechnicalSupportService at the end), write the results back into the
 * shared Model and set IsLoading around each await so the buttons are swapped for a loader. Each
 * handler advances _currentStep only after these steps, while OnPrevious steps back or hides the
 * modal from the first step.
 */
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Enumerations.TechnicalSupport;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Models.Activation;
using Discovery.BusinessLogic.Models.GeneralParameter;
using Discovery.BusinessLogic.Models.TechnicalSupport;
using Discovery.BusinessLogic.Parameters.General;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Modals;
using Discovery.Client.Shared;
using Privivan.Blazor.Components.Alert;
using Privivan.Blazor.Components.CallToAction;
using Privivan.Blazor.Components.Icon;
using Privivan.Blazor.Components.Modal;
using Privivan.WebApi.Si.Dto;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web.Extensions.Head;
using Microsoft.AspNetCore.Http;
using SubscriptionsDtos.Files;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Threading.Tasks;
using Privivan.Common.Paginate;
using Discovery.BusinessLogic.Helpers.Html;
using Privivan.Common.StringsUtils;
using Discovery.BusinessLogic.Common;
using Discovery.Dto.Common;
using Discovery.BusinessLogic.ViewModelFilters.Account;
using Privivan.Blazor.Components.Icon.Images;
using Discovery.BusinessLogic.Models.Account;
using Discovery.BusinessLogic.Enumerations.Country;
using Discovery.BusinessLogic.Services.Files;
using Discovery.BusinessLogic.Resources.Global.FileValidation;

namespace Discovery.Client.Components.Activation
{
    public partial class ActivationWizardModal : ComponentBase, IWithBreadcrumbPage
    {
        [Parameter]
        public EventCallback<bool> OnResult { get; set; }

        /// <summary>
        /// Starts the parent's callback without awaiting it, so this returns before the parent's
        /// handler has finished.
        /// </summary>
        public void CallOnResult(bool result)
        {
            OnResult.InvokeAsync(result);
        }


        /// <summary>
        /// Shared state for every step. Each step's EditForm binds to a part of it, and later
        /// handlers read what earlier ones wrote, such as CustomerReference from step one being
        /// used to build the files model at the end.
        /// </summary>
        private ActivationWizardModel Model { get; set; } = new ActivationWizardModel();

        /// <summary>
        /// Compared with &lt; and &gt; and decremented by OnPrevious, so the enum order must match
        /// the wizard order.
        /// </summary>
        private ActivationStep _currentStep = ActivationStep.ProductReference;


        /// <summary>
        /// Set by AddComponentReferenceCapture when the matching step renders and null before that,
        /// which is why each handler checks for null before calling Validate.
        /// </summary>
        private EditForm? _productReferenceEditForm;        
        private EditForm? _mailEditForm;
        private EditForm? _contactEditForm;
        private EditForm? _computerActivationEditForm;

        MediaQuery mediaQuery = new MediaQuery();

        /// <summary>
        /// Runs only on the first render: it subscribes to screen size changes and shows the
        /// in-progress toast once. Later renders do nothing here.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                await InitScreenSizeChangedEvent();
                await ModalService.Toast(Loc["ActivationInProgress"], "", Privivan.Blazor.Components.Toast.ToastIcon.Important);
            }
        }

        /// <summary>
        /// Each step gets "active" only while it is current and "wizardDone" once _currentStep has
        /// passed it. For example, at ComputersActivation steps one and two get wizardDone, step
        /// three gets active and step four gets neither.
        /// </summary>
        private string IsProductReferencesActiveClass => _currentStep == ActivationStep.ProductReference ? "active" : "";
        private string IsProductReferencesDoneClass => _currentStep > ActivationStep.ProductReference ? "wizardDone" : "";

        private string IsCustomerInformationsActiveClass => _currentStep == ActivationStep.CustomerInformations ? "active" : "";
        private string IsCustomerInformationsDoneClass => _currentStep > ActivationStep.CustomerInformations ? "wizardDone" : "";

        private string IsComputersActivationActiveClass => _currentStep == ActivationStep.ComputersActivation ? "active" : "";
        private string IsComputersActivationDoneClass => _currentStep > ActivationStep.ComputersActivation ? "wizardDone" : "";

        private string IsSoftwareActivationActiveClass => _currentStep == ActivationStep.SoftwareActivation ? "active" : "";
        private string IsSoftwareActivationDoneClass => _currentStep > ActivationStep.SoftwareActivation ? "wizardDone" : "";


        /// <summary>
        /// While true, BuildRenderTree replaces every button row with the Loader, so no second
        /// handler can start during a service call.
        /// </summary>
        private bool IsLoading { get; set; } = false;

        /// <summary>
        /// Validates the first step and loads customer data for the chosen licence before moving to
        /// customer information.
        /// </summary>
        private async Task OnValidateProductReference()
        {
            // The captured form's DataAnnotations must pass first. If the form has not rendered
            // yet or is invalid, the generic error in the else branch is shown instead.
            if (_productReferenceEditForm != null && _productReferenceEditForm.EditContext.Validate())
            {
                // Perform cross context validation

                StringBuilder sb = new StringBuilder();
                // A user name is only required when the application name is not used instead.
                if (!Model.ProductReference.UseApplicationName && string.IsNullOrEmpty(Model.ProductReference.UserName))
                {
                    sb.AppendLine($" • {Loc[nameof(ActivationProductReferenceModel.UserName)]}");
                }
                // Exactly one licence identifier is required: the serial number when serial
                // numbers drive computer activation, otherwise the code.
                if (Model.ProductReference.UseSerialNumberForComputersActivation)
                {
                   if(string.IsNullOrEmpty(Model.ProductReference.SelectedLicence.SerialNumber))               
                        sb.AppendLine($" • {Loc[nameof(Model.ProductReference.SelectedLicence.SerialNumber)]}");
                }
                else
                {
                    if (string.IsNullOrEmpty(Model.ProductReference.SelectedLicence.Code))
                        sb.AppendLine($" • {Loc[nameof(Model.ProductReference.SelectedLicence.Code)]}");
                }                

                // Any appended line means a field is missing. The list is shown and the wizard
                // stays on this step.
                if (!string.IsNullOrEmpty(sb.ToString()))
                {
                    var result = await ModalService.OkResult(Loc["InformationMissingToContinueWizard"], sb.ToString());
                    return;
                }

                // Re-rendering here shows the loader before the await, because the service call
                // can take a while.
                IsLoading = true;
                StateHasChanged();

                var loadInformationResult = await ActivationService.GetActivationInformationsFromPurchaseReferenceNumber(Model.ProductReference);

                // On failure the error is shown, but the flow below still advances to customer
                // information with Model.Contact left as it was.
                if (!loadInformationResult.IsSuccess)
                {
                    await ModalService.ErrorResult(AlertType.Error, Loc["InformationCannotBeLoaded"], loadInformationResult.ErrorMessage ?? "");
                }
                else
                {
                    Model.ProductReference.CustomerReference = loadInformationResult.Data?.CustomerReference ?? "";
                    // A null result becomes an empty model so the contact form and OnValidateEmail
                    // never read from a null Contact.
                    Model.Contact = loadInformationResult.Data?.CustomerInformations ?? new CustomerInformationsModel();
                }

                IsLoading = false;
                StateHasChanged();

                // Set after the loader is cleared. The event callback re-renders the component
                // when the handler returns, and that shows the new step.
                _currentStep = ActivationStep.CustomerInformations;
            }
            else
            {
                await ModalService.ErrorResult(AlertType.Error, Loc["Error"], Loc["InformationMissingToContinueWizard"]);
            }
        }


        /// <summary>
        /// Validates the mail form, checks the required contact fields by hand, then advances
        /// without any service call.
        /// </summary>
        private async Task OnValidateEmail()
        {
            if (_mailEditForm != null && _mailEditForm.EditContext.Validate())
            {
                // Perform cross context validation


                StringBuilder sb = new StringBuilder();
                if (string.IsNullOrEmpty(Model.Email))
                {
                    sb.AppendLine($" • {Loc[nameof(ActivationWizardModel.Email)]}");
                }
                if (string.IsNullOrEmpty(Model.Contact.RaisonSociale))
                {
                    sb.AppendLine($" • {Loc[nameof(CustomerInformationsModel.RaisonSociale)]}");
                }
                // Assumes Model.Contact.Adresse is not null; reading Country would throw
                // otherwise.
                if (string.IsNullOrEmpty(Model.Contact.Adresse.Country))
                {
                    sb.AppendLine($" • {Loc[nameof(AddressModel.Country)]}");
                }
                if (string.IsNullOrEmpty(Model.Contact.Phone))
                {
                    sb.AppendLine($" • {Loc[nameof(CustomerInformationsModel.Phone)]}");
                }

                if (!string.IsNullOrEmpty(sb.ToString()))
                {
                    var result = await ModalService.OkResult(Loc["InformationMissingToContinueWizard"], sb.ToString());
                    return;
                }

                _currentStep = ActivationStep.ComputersActivation;
            }
        }



        /// <summary>
        /// The SQL Server instance whose licence name, server name, authentication flag and
        /// database name are used in OnValidateSoftwareActivationCodes when an existing server is
        /// used. It is also handed to the activation process when the instance changed.
        /// </summary>
        private MicroSoftSqlDefaultPathModel InstalledInstance { get; set; } = new MicroSoftSqlDefaultPathModel();
        /// <summary>
        /// Set to true when the chosen instance and mode pair is not among InstalledInstances.
        /// Nothing in this file sets it back to false.
        /// </summary>
        private bool HasChangeInstance { get; set; } = false;


        /// <summary>
        /// Checks the computer activation settings, then detects the computer keys and their codes
        /// for the licence and moves on to the summary step.
        /// </summary>
        private async Task OnValidateComputerKeys()
        {
            if (_computerActivationEditForm != null && _computerActivationEditForm.EditContext.Validate())
            {
                // Perform cross context validation

                StringBuilder sb = new StringBuilder();
                // Demo mode skips every mail and SQL Server check below.
                if (!Model.ComputersActivation.UseDemoMode)
                {
                    // An address for the activation code is only needed when the computer cannot
                    // reach the internet.
                    if (!Model.ComputersActivation.YourComputerHasInternetAccess)
                    {
                        if (string.IsNullOrEmpty(Model.ComputersActivation.SendActivationCodeByMailTo))
                        {
                            sb.AppendLine($" • {Loc[nameof(ActivationComputersActivationModel.SendActivationCodeByMailTo)]}");
                        }
                    }

                    if (string.IsNullOrEmpty(Model.ComputersActivation.UseMicrosoftSqlServer))
                    {
                        sb.AppendLine($" • {Loc[nameof(ActivationComputersActivationModel.UseMicrosoftSqlServer)]}");
                    }

                    if (string.IsNullOrEmpty(Model.ComputersActivation.InstanceName))
                    {
                        sb.AppendLine($" • {Loc[nameof(ActivationComputersActivationModel.InstanceName)]}");
                    }

                    // InstalledInstances values join the instance name and the mode with '#'. For
                    // example, instance A with mode M looks for the value "A#M", and when no entry
                    // matches, the selection counts as a changed instance.
                    var result = InstalledInstances.FirstOrDefault(x => x.Value == Model.ComputersActivation.InstanceName + "#" + Model.ComputersActivation.UseMicrosoftSqlServer);
                    if (result == null)
                    {
                        HasChangeInstance = true;
                    }

                    // Credentials and a database name are only required when using an existing
                    // server whose instance matches a known entry.
                    if (Model.ComputersActivation.UseMicrosoftSqlServer == SelectInstall.Use && HasChangeInstance == false)
                    {
                        if (string.IsNullOrEmpty(Model.ComputersActivation.SqlServerUserId))
                        {
                            sb.AppendLine($" • {Loc[nameof(ActivationComputersActivationModel.SqlServerUserId)]}");
                        }

                        if (string.IsNullOrEmpty(Model.ComputersActivation.SqlServerPassword))
                        {
                            sb.AppendLine($" • {Loc[nameof(ActivationComputersActivationModel.SqlServerPassword)]}");
                        }

                        if (string.IsNullOrEmpty(Model.ComputersActivation.DatabaseName))
                        {
                            sb.AppendLine($" • {Loc[nameof(ActivationComputersActivationModel.DatabaseName)]}");
                        }
                    }
                    else
                    {
                        // A changed instance is applied through OnSelectedInstance and passed to
                        // the activation process as a reinstallation along with InstalledInstance.
                        if(HasChangeInstance == true)
                        {
                            OnSelectedInstance();
                            Model.SoftwareActivation.ActivationProcess.IsReinstallationInstance = true;
                            Model.SoftwareActivation.ActivationProcess.InstalledInstances = InstalledInstance;
                        }                        
                    }




                    // For a fresh install, a password is required only if the user id is "sa". No
                    // other user id is checked here.
                    if (Model.ComputersActivation.UseMicrosoftSqlServer == SelectInstall.Install)
                    {
                        if (Model.ComputersActivation.SqlServerUserId == "sa")
                        {
                            if (string.IsNullOrEmpty(Model.ComputersActivation.SqlServerPassword))
                            {
                                sb.AppendLine($" • {Loc[nameof(ActivationComputersActivationModel.SqlServerPassword)]}");
                            }
                        }
                    }
                }

                if (!string.IsNullOrEmpty(sb.ToString()))
                {
                    var result = await ModalService.OkResult(Loc["InformationMissingToContinueWizard"], sb.ToString());
                    return;
                }

                IsLoading = true;
                StateHasChanged();

                // The demo call sends only the product reference, while the normal call also sends
                // the email.
                ActivationResultResult detectComputersKeyResult;
                if (Model.ComputersActivation.UseDemoMode)
                {
                    detectComputersKeyResult = await ActivationService.DetectComputersKey(Model.ProductReference);
                }
                else
                {
                    detectComputersKeyResult = await ActivationService.DetectComputersKey(Model.ProductReference, Model.Email);
                }

                // On failure the loader is cleared and the wizard stays on this step, so the user
                // can correct the input and retry.
                if (!detectComputersKeyResult.IsSuccess)
                {
                    await ModalService.ErrorResult(AlertType.Error, Loc["ComputerKeyCannotBeFound"], detectComputersKeyResult.ErrorMessage ?? "");
                    IsLoading = false;
                    StateHasChanged();
                    return;
                }


                // If no key list comes back, the previous ComputerKeys are kept.
                if (detectComputersKeyResult != null && detectComputersKeyResult.ComputerKeys != null)
                {
                    // Each detected computer and code becomes a wizard key model tagged with the
                    // current demo flag, which the summary step lists.
                    Model.SoftwareActivation.ComputerKeys = detectComputersKeyResult.ComputerKeys.Select(e => new ActivationWizardComputerKeyModel()
                    {
                        Key = e.Computer,
                        ActivationCode = e.Code,
                        IsInDemoMode = Model.ComputersActivation.UseDemoMode
                        
                    }).ToList();
                }

                Model.SoftwareActivation.LicenceName = detectComputersKeyResult != null ? detectComputersKeyResult.LicenceName : "";

                IsLoading = false;
                StateHasChanged();

                _currentStep = ActivationStep.SoftwareActivation;
            }
        }



        /// <summary>
        /// Applies the activation codes, either as demo codes or together with SQL Server
        /// connection settings, and then shows the full-screen progress modal.
        /// </summary>
        private async Task OnValidateSoftwareActivationCodes()
        {
            IsLoading = true;
            StateHasChanged();

            // The demo branch only applies demo codes and leaves the wizard on SoftwareActivation.
            if (Model.ComputersActivation.UseDemoMode)
            {
                await ActivationService.ApplyActivationCodesForDemo(Model.ProductReference, Model.SoftwareActivation.ComputerKeys);

                {
                    _currentStep = ActivationStep.SoftwareActivation;
                }

                IsLoading = false;
                StateHasChanged();

            }
            else
            {
                SqlServerInformation? sqlServerInformation = new SqlServerInformation();

                // When using an existing server, the mode sent to the service is derived from
                // InstalledInstance.LicenceName: PurgeLoupBackOffice maps to Use, DiscoveryClient
                // or DiscoveryLocalServer map to DiscoveryServer, and any other value maps to
                // DataDroneServer.
                if (Model.ComputersActivation.UseMicrosoftSqlServer == SelectInstall.Use)
                {
                    if (InstalledInstance.LicenceName == Setup.PurgeLoupBackOffice)
                    {
                        sqlServerInformation.UseMicrosoftSqlServer = SelectInstall.Use;
                    }
                    else if ((InstalledInstance.LicenceName == Setup.DiscoveryClient) || (InstalledInstance.LicenceName == Setup.DiscoveryLocalServer))
                    {
                        sqlServerInformation.UseMicrosoftSqlServer = SelectInstall.DiscoveryServer;
                    }
                    else
                    {
                        sqlServerInformation.UseMicrosoftSqlServer = SelectInstall.DataDroneServer;
                    }
                    // The server and database come from the stored instance rather than the form,
                    // and no database is installed.
                    sqlServerInformation.Server = InstalledInstance.Name;
                    // Provider is "0" when the stored instance uses SQL authentication and "1"
                    // otherwise.
                    if (InstalledInstance.SqlAuthentification == true)
                    {
                        sqlServerInformation.Provider = "0";
                    }
                    else
                    {
                        sqlServerInformation.Provider = "1";
                    }
                    // Empty credentials are sent as empty strings rather than null.
                    sqlServerInformation.UserId = !string.IsNullOrEmpty(Model.ComputersActivation.SqlServerUserId) ? Model.ComputersActivation.SqlServerUserId : "";
                    sqlServerInformation.Password = !string.IsNullOrEmpty(Model.ComputersActivation.SqlServerPassword) ? Model.ComputersActivation.SqlServerPassword : "";
                    sqlServerInformation.DatabaseName = InstalledInstance.DatabaseName;
                    sqlServerInformation.CreateDeveloperDb = true;
                    sqlServerInformation.InstallDatabase = false;
                }
                else
                {
                    // For the other modes, the connection is built from the form values with
                    // fallbacks.
                    sqlServerInformation.UseMicrosoftSqlServer = Model.ComputersActivation.UseMicrosoftSqlServer;
                    // With a non-empty name, Install replaces its last character with "1" (for
                    // example "PC\SQLA" becomes "PC\SQL1"), and other modes keep the name as
                    // typed. With an empty name, Install uses the machine name plus a fixed
                    // instance suffix, and other modes use the bare machine name.
                    sqlServerInformation.Server = !string.IsNullOrEmpty(Model.ComputersActivation.InstanceName) ? (Model.ComputersActivation.UseMicrosoftSqlServer == SelectInstall.Install ? Model.ComputersActivation.InstanceName.Remove(Model.ComputersActivation.InstanceName.Length - 1) + "1" : Model.ComputersActivation.InstanceName) : (Model.ComputersActivation.UseMicrosoftSqlServer == SelectInstall.Install ? Environment.MachineName + "\\SQL2017_automatisé" : Environment.MachineName);
                    // A typed user id wins. Otherwise Install falls back to "sa", and the
                    // remaining modes in this branch fall back to Models.SQLServer.Windows.
                    sqlServerInformation.UserId = !string.IsNullOrEmpty(Model.ComputersActivation.SqlServerUserId) ? Model.ComputersActivation.SqlServerUserId : (Model.ComputersActivation.UseMicrosoftSqlServer == SelectInstall.Install ? "sa" : (Model.ComputersActivation.UseMicrosoftSqlServer == SelectInstall.Use ? Model.ComputersActivation.SqlServerUserId : Models.SQLServer.Windows));
                    sqlServerInformation.Password = !string.IsNullOrEmpty(Model.ComputersActivation.SqlServerPassword) ? Model.ComputersActivation.SqlServerPassword : "";
                    // Only Install gets a default database name. Other modes keep whatever was
                    // entered, possibly empty.
                    sqlServerInformation.DatabaseName = !string.IsNullOrEmpty(Model.ComputersActivation.DatabaseName) ? Model.ComputersActivation.DatabaseName : (Model.ComputersActivation.UseMicrosoftSqlServer == SelectInstall.Install ? "ClientDataBase" : Model.ComputersActivation.DatabaseName);
                    // This branch never has the Use mode, so the value is true here.
                    sqlServerInformation.CreateDeveloperDb = Model.ComputersActivation.UseMicrosoftSqlServer == SelectInstall.Use ? (Model.ComputersActivation.CreateDeveloperDb) : true;
                    sqlServerInformation.InstallDatabase = true;
                    sqlServerInformation.Provider = "1";
                }

                // The result pair carries a value in Item1 that is forwarded to the activation
                // mail, and a message in Item2 that is shown when Item1 is empty.
                var applyCodesResult = await ActivationService.ApplyActivationCodes(Model.ProductReference, Model.Email, Model.SoftwareActivation.ComputerKeys, sqlServerInformation);

                // An empty Item1 counts as failure: Item2 is shown and the progress modal still
                // opens, but _currentStep does not change.
                if (string.IsNullOrEmpty(applyCodesResult.Item1))
                {
                    await ModalService.OkResult(Loc["Error"], applyCodesResult.Item2);

                    IsLoading = false;
                    StateHasChanged();

                    FilesInformationModel filesInformations = new FilesInformationModel()
                    {
                        CustomerReference = Model.ProductReference.CustomerReference,
                        LicenceName = Model.SoftwareActivation.LicenceName
                    };

                    // Awaited, so execution resumes only after the full-screen progress modal,
                    // which gets the customer reference and licence name, is closed.
                    await ModalService.Show<ActivationWizardActivationProgress, FilesInformationModel?>(new FilesInformationModel(), filesInformations, null, new ModalConfiguration() { FullScreen = true });
                }
                else
                {
                    // Sends Item1 to the address typed at the computer activation step. The
                    // returned result is not checked here.
                    SentActivationMailResult email = await TechnicalSupportService.SentActivationMail(Model.ProductReference, applyCodesResult.Item1, Model.ComputersActivation.SendActivationCodeByMailTo);

                    IsLoading = false;
                    StateHasChanged();

                    FilesInformationModel filesInformations = new FilesInformationModel()
                    {
                        CustomerReference = Model.ProductReference.CustomerReference,
                        LicenceName = Model.SoftwareActivation.LicenceName
                    };

                    await ModalService.Show<ActivationWizardActivationProgress, FilesInformationModel?>(new FilesInformationModel(), filesInformations, null, new ModalConfiguration() { FullScreen = true });

                    StateHasChanged();

                    // Done comes after SoftwareActivation, so every step header shows as
                    // wizardDone and no step form is rendered.
                    _currentStep = ActivationStep.Done;
                }
            }

        }


        /// <summary>
        /// Goes back one step by decrementing the enum, or closes the modal when already on the
        /// first step.
        /// </summary>
        private async Task OnPrevious()
        {
            if (_currentStep > ActivationStep.ProductReference)
            {
                _currentStep--;
            }
            else
            {
                await ModalService.Hide();
            }
        }

        /// <summary>
        /// Joins the non-empty parts with " / " after the localized "Licence" text. For example,
        /// number 42, application "App" and an empty company name give "Licence 42 / App".
        /// </summary>
        private string GetLicenceLabel(CompletionLicenceModel licence)
        {
            var parts = new[] { licence.LicenceNumber.ToString(), licence.ApplicationName, licence.CompanyName }
                .Where(c => !string.IsNullOrEmpty(c))
                .Aggregate((f, n) => f + " / " + n);

            return $"{Loc["Licence"]} {parts}";
        }

        /// <summary>
        /// Builds the render tree by hand. The sequence numbers are fixed literals tied to source
        /// position so Blazor's diff can match frames between renders, and each must stay unique
        /// and increasing when elements are added.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Title>(0);
            builder.AddAttribute(1, "Value", Loc["TitlePage"]);
            builder.CloseComponent();

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "activation-wizard");
            builder.AddMarkupContent(4, "<div class=\"lineBox\"><div class=\"line\"></div></div>");

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "steps");
            // Each RenderStep call opens its own region, so the sequence numbers inside can repeat
            // across the four calls.
            RenderStep(builder, 7, "1", IsProductReferencesActiveClass, IsProductReferencesDoneClass, Loc["ProductReferences"]);
            RenderStep(builder, 8, "2", IsCustomerInformationsActiveClass, IsCustomerInformationsDoneClass, Loc["CustomerInformations"]);
            RenderStep(builder, 9, "3", IsComputersActivationActiveClass, IsComputersActivationDoneClass, Loc["ComputersActivation"]);
            RenderStep(builder, 10, "4", IsSoftwareActivationActiveClass, IsSoftwareActivationDoneClass, Loc["SoftwareActivation"]);
            builder.CloseElement();

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "activation-wizard-content");

            // The container for each step is always emitted, and its form exists only for the
            // current step. Leaving a step removes that EditForm and its validation state.
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", $"form {IsProductReferencesActiveClass}");
            if (_currentStep == ActivationStep.ProductReference)
            {
                builder.OpenComponent<EditForm>(15);
                builder.AddAttribute(16, "Model", Model.ProductReference);
                // The lambda ignores the EditContext argument and returns the step's form
                // fragment.
                builder.AddAttribute(17, "ChildContent", (RenderFragment<EditContext>)(context => RenderProductReferenceForm));
                // This capture is what OnValidateProductReference validates. Without it the
                // handler never gets past its null check.
                builder.AddComponentReferenceCapture(18, value => _productReferenceEditForm = (EditForm)value);
                builder.CloseComponent();
            }
            builder.CloseElement();

            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", $"form {IsCustomerInformationsActiveClass}");
            if (_currentStep == ActivationStep.CustomerInformations)
            {
                builder.OpenComponent<EditForm>(21);
                // The mail form binds to the whole Model and the contact form to Model.Contact, so
                // they have separate EditContexts.
                builder.AddAttribute(22, "Model", Model);
                builder.AddAttribute(23, "ChildContent", (RenderFragment<EditContext>)(context => RenderMailForm));
                builder.AddComponentReferenceCapture(24, value => _mailEditForm = (EditForm)value);
                builder.CloseComponent();

                builder.OpenComponent<EditForm>(25);
                builder.AddAttribute(26, "Model", Model.Contact);
                builder.AddAttribute(27, "ChildContent", (RenderFragment<EditContext>)(context => RenderContactForm));
                builder.AddComponentReferenceCapture(28, value => _contactEditForm = (EditForm)value);
                builder.CloseComponent();
            }
            builder.CloseElement();

            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", $"form {IsComputersActivationActiveClass}");
            if (_currentStep == ActivationStep.ComputersActivation)
            {
                builder.OpenComponent<EditForm>(31);
                builder.AddAttribute(32, "Model", Model.ComputersActivation);
                builder.AddAttribute(33, "ChildContent", (RenderFragment<EditContext>)(context => RenderComputersActivationForm));
                builder.AddComponentReferenceCapture(34, value => _computerActivationEditForm = (EditForm)value);
                builder.CloseComponent();
            }
            builder.CloseElement();

            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", $"form {IsSoftwareActivationActiveClass}");
            if (_currentStep == ActivationStep.SoftwareActivation)
            {
                builder.OpenElement(37, "div");
                builder.AddAttribute(38, "class", $"software-activation {IsSoftwareActivationActiveClass}");

                builder.OpenElement(39, "div");
                builder.AddAttribute(40, "class", "part-title text-center");
                builder.OpenElement(41, "h2");
                builder.AddContent(42, Loc["ComputersActivationDoneCodesTitle"]);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(43, "div");
                builder.AddAttribute(44, "class", "text flex-row pt-0");
                builder.OpenComponent<IconComponent>(45);
                builder.AddAttribute(46, "class", "mr-4");
                builder.AddAttribute(47, "Icon", Icons.CheckCircle);
                builder.AddAttribute(48, "IconStyle", IconStyle.Success);
                builder.AddAttribute(49, "Size", IconSize.XLarge);
                builder.AddAttribute(50, "DisabledAtiveStyle", true);
                builder.CloseComponent();
                builder.OpenElement(51, "h2");
                builder.AddAttribute(52, "class", "inline-block mt-0 mb-0");
                builder.AddContent(53, new MarkupString(Loc["ComputersActivationDoneTitle"]));
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(54, "div");
                builder.AddAttribute(55, "class", "text");

                builder.OpenElement(56, "h3");
                builder.AddAttribute(57, "class", "pb-0 mb-0 mt-0");
                builder.AddContent(58, Loc["ClientInfoReminderTitle"]);
                builder.CloseElement();

                builder.OpenElement(59, "div");
                builder.AddAttribute(60, "class", "text");
                builder.OpenElement(61, "div");
                builder.AddContent(62, Model.Contact.RaisonSociale);
                builder.CloseElement();
                builder.OpenElement(63, "div");
                builder.OpenElement(64, "span");
                builder.AddContent(65, Model.Contact.Nom);
                builder.CloseElement();
                builder.AddContent(66, " ");
                builder.OpenElement(67, "span");
                builder.AddContent(68, Model.Contact.Prenom);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(69, "h3");
                builder.AddAttribute(70, "class", "pb-0 mb-0");
                builder.AddContent(71, Loc["ComputersActivationDoneCodesTitle"]);
                builder.CloseElement();

                builder.OpenElement(72, "div");
                builder.AddContent(73, Loc["ComputersActivationDoneComputers"]);
                builder.AddMarkupContent(74, "<br>");
                builder.OpenElement(75, "b");
                builder.AddContent(76, Model.ProductReference.SelectedLicence.ApplicationName);
                builder.CloseElement();
                builder.OpenElement(77, "ul");
                // Every item reuses sequence numbers 78 to 86, which Blazor allows for frames
                // emitted in a loop.
                foreach (var computerKey in Model.SoftwareActivation.ComputerKeys)
                {
                    builder.OpenElement(78, "li");
                    builder.AddContent(79, Loc["ComputersActivationDoneComputerKey"]);
                    builder.AddContent(80, " ");
                    builder.OpenElement(81, "b");
                    builder.AddContent(82, computerKey.Key);
                    builder.CloseElement();
                    builder.AddContent(83, " ");
                    builder.AddContent(84, Loc["ComputersActivationDoneComputerCode"]);
                    builder.OpenElement(85, "b");
                    builder.AddContent(86, computerKey.ActivationCode);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();

                // The null-conditional chain shows the mail notice only when a signed-in user with
                // a non-empty email exists.
                if (!string.IsNullOrEmpty(UserService?.AuthentifiedUser?.Email))
                {
                    builder.OpenElement(87, "div");
                    builder.AddAttribute(88, "class", "text");
                    builder.OpenElement(89, "div");
                    builder.OpenElement(90, "span");
                    // Wrapping the text in MarkupString renders the localized string as raw HTML
                    // rather than escaped text.
                    builder.AddContent(91, new MarkupString(Loc["ComputersActivationDoneMailSent"]));
                    builder.CloseElement();
                    builder.AddContent(92, " ");
                    builder.OpenElement(93, "span");
                    builder.AddContent(94, UserService.AuthentifiedUser.Email);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }

                builder.OpenElement(95, "div");
                builder.AddAttribute(96, "class", "text icon-align");
                builder.OpenComponent<IconComponent>(97);
                builder.AddAttribute(98, "class", "m-0 p-0");
                builder.AddAttribute(99, "Icon", Icons.Info);
                builder.AddAttribute(100, "IconStyle", IconStyle.Info);
                builder.AddAttribute(101, "DisabledAtiveStyle", true);
                builder.CloseComponent();
                builder.OpenElement(102, "div");
                builder.AddAttribute(103, "class", "ml-1");
                builder.AddContent(104, new MarkupString(Loc["ComputersActivationDoneFinalize"]));
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            // All four button rows are emitted, and only the row whose class includes "active"
            // belongs to the current step. The first two rows have no Previous button.
            if (!IsLoading)
            {
                builder.OpenElement(105, "div");
                builder.AddAttribute(106, "class", $"buttons {IsProductReferencesActiveClass}");
                RenderCallToAction(builder, 107, Loc["Validate"], CtaStyle.Primary, OnValidateProductReference);
                builder.CloseElement();

                builder.OpenElement(108, "div");
                builder.AddAttribute(109, "class", $"buttons {IsCustomerInformationsActiveClass}");
                RenderCallToAction(builder, 110, Loc["Validate"], CtaStyle.Primary, OnValidateEmail);
                builder.CloseElement();

                builder.OpenElement(111, "div");
                builder.AddAttribute(112, "class", $"buttons {IsComputersActivationActiveClass}");
                RenderCallToAction(builder, 113, Loc["Previous"], CtaStyle.Secondary, OnPrevious);
                RenderCallToAction(builder, 114, Loc["Validate"], CtaStyle.Primary, OnValidateComputerKeys);
                builder.CloseElement();

                builder.OpenElement(115, "div");
                builder.AddAttribute(116, "class", $"buttons {IsSoftwareActivationActiveClass}");
                builder.OpenComponent<ModalSecondaryButton>(117);
                builder.AddAttribute(118, "Text", Loc["Finish"]);
                // The Finish button passes ModalButton.BoolResult(false) as its callback instead
                // of a handler in this class.
                builder.AddAttribute(119, "Callback", ModalButton.BoolResult(false));
                builder.CloseComponent();
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(120, "div");
                builder.AddAttribute(121, "class", "loader");
                builder.OpenComponent<Loader>(122);
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// The region scopes the inner sequence numbers 0 to 7 to this call, so the caller only has
        /// to give each step a distinct outer number.
        /// </summary>
        private static void RenderStep(RenderTreeBuilder builder, int sequence, string number, string activeClass, string doneClass, string label)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "step");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", $"number {activeClass} {doneClass}");
            builder.AddContent(4, number);
            builder.CloseElement();
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", $"label {activeClass} {doneClass}");
            builder.AddContent(7, label);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// EventCallback.Factory.Create with this as receiver makes Blazor re-render this component
        /// after the awaited handler finishes, which is what shows the step changes the handlers
        /// make.
        /// </summary>
        private void RenderCallToAction(RenderTreeBuilder builder, int sequence, string text, CtaStyle style, Func<Task> onClick)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<CallToAction>(0);
            builder.AddAttribute(1, "CtaText", text);
            builder.AddAttribute(2, "CtaSize", CtaSize.Large);
            builder.AddAttribute(3, "CtaStyle", style);
            builder.AddAttribute(4, "OnClick", EventCallback.Factory.Create(this, onClick));
            builder.CloseComponent();
            builder.CloseRegion();
        }
    }
}
