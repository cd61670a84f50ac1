/*
 * Drives the activation wizard forward from the product reference step to the end. Next validates
 * the product reference form and stops when a licence's active seats already reach its seat count.
 * Otherwise it checks the licence number and web key with the licence service before moving to
 * computer activation. SubmitEmail sends the activation request and copies the returned
 * per-machine codes into the software activation model. It emails support when contact and user
 * details are complete, then marks the earlier steps done; on failure it shows the joined errors
 * and resets the modal. Both methods share Model, _currentStep and _doneStep with the rest of the
 * partial class.
 */
using System.Collections;
using System.Linq;
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Models.TechnicalSupport;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Extensions;
using Discovery.ViewModels.Forms;
using Discovery.Dto.Licences;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using ZalnoMex.Blazor.MVVM;
using DiscoveryLicencesDto = Discovery.Dto.Licences.DiscoveryLicencesDto;
using Discovery.BusinessLogic.Models.Activation;
using System.ComponentModel.DataAnnotations;
using Discovery.Dto.Activation;

namespace Discovery.Client.Components.Activation;

public partial class ActivationWizardModal : ComponentBase, IWithBreadcrumbPage
{
    public async Task Next()
    {
        IsLoading = true;
        // The flag is set back to true before validating because a 204 below sets it false and
        // revalidates to flag the web key; without this reset, an earlier bad key would keep
        // failing every later attempt.
        Model.ProductReference.IsValidWebKey = true;

        // Check if there is any unselected licence number from the list
        await CheckUnselectedLicenceNumber();

        bool isValid = await _productReferenceEditForm.EditContext.ValidateAsync();
        // Seat limit check: with LicNbPoste 3 and three entries where IsActive is true, the error
        // modal shows and the step does not change. A null or zero LicNbPoste skips the check.
        if (Model.ProductReference.SelectedLicence != null
            && Model.ProductReference.SelectedLicence.ActiveLicences != null
            && Model.ProductReference.SelectedLicence.ActiveLicences.Any()
            && (Model.ProductReference.SelectedLicence.LicNbPoste ?? 0) > 0
            && Model.ProductReference.SelectedLicence.ActiveLicences.Count(la => la.IsActive) >= Model.ProductReference.SelectedLicence.LicNbPoste)
        {
            // Loading is turned off before the modal is awaited, so the busy state is not shown
            // while the error is open.
            IsLoading = false;
            await ModalService.ShowErrorModal(Loc["ComputerActivationErrorTitle"], Loc["ComputerActivationMaximumReachError"]);
        }
        else
        {
            if (isValid && Model.ProductReference.SelectedLicence != null)
            {
                // The first tuple item is an HTTP-like status code. Only 200 with a licence moves
                // forward, and 204 marks the web key invalid; any other status leaves the wizard
                // where it is with no message.
                var (licenceResponse, licence) = await LicenceService.GetLicence(Model.ProductReference.SelectedLicenceNumber, Model.ProductReference.WebKey);

                if (licenceResponse == 200 && licence != null)
                {

                    _currentStep = ActivationStep.ComputersActivation;
                    StateHasChanged();
                }
                else if (licenceResponse == 204)
                {
                    Model.ProductReference.IsValidWebKey = false;
                    // Revalidating here makes the form show the web key error now that
                    // IsValidWebKey is false.
                    isValid = await _productReferenceEditForm.EditContext.ValidateAsync();
                }
            }
        }
        IsLoading = false;
    }

    public async Task<bool> SubmitEmail()
    {
        // Returns true only on a 200 response. Machine keys are sent only when the selected
        // licence is explicitly not SaaS, with empty keys dropped; SaaS, or a missing model or
        // licence, sends null.
        bool isHandled = false;
        (int response, List<ActivationReturnDtoError> errors, ActivationReturnDtoRetour returnDto) =
        await ActivationService.Activate(new()
        {
            PcfCode = Model.Contact!.PcfCode,
            LicNumero = Model.ProductReference.SelectedLicenceNumber,
            CleWeb = Model.ProductReference.WebKey,
            MachineKeys = Model?.ProductReference?.SelectedLicence?.IsSaas == false ? Model.ComputersActivation.ComputerKeys.Select(k => k.Key).Where(k => !string.IsNullOrEmpty(k)).ToList() : null
        });

        if (response == 200)
        {
            if (returnDto == null)
            {
                // A 200 with no body gets a placeholder that has an empty activation code and no
                // machines, so the lines below do not throw and ComputerKeys ends up empty.
                returnDto = new()
                {
                    CleWeb = Model.ProductReference.WebKey,
                    CodeActivation = string.Empty,
                    LicenceId = Model.ProductReference.SelectedLicenceNumber,
                    MachCoRsDtos = new(),
                    RaisonSociale = string.Empty
                };
            }

            Model.SoftwareActivation.ActivationCode = returnDto.CodeActivation;
            // Machines whose unlock code is blank are dropped, so only computers that actually got
            // a code are shown and emailed.
            Model.SoftwareActivation.ComputerKeys = returnDto.MachCoRsDtos
                .Select(m => new ActivationWizardComputerKeyModel
                {
                    ActivationCode = m.DebridageCode,
                    Key = m.MachineKey
                })
                .Where(ck => !string.IsNullOrWhiteSpace(ck.ActivationCode))
                .ToArray();

            //  Envoi le mail d'activation à l'assistance

            if (Model.Contact != null
                && !string.IsNullOrEmpty(Model.Contact.Prenom)
                && !string.IsNullOrEmpty(Model.Contact.Nom)
                && Model.ProductReference != null
                && Model.ProductReference.SelectedLicenceNumber != 0
                && !string.IsNullOrEmpty(Model.ProductReference.WebKey)
                && UserService.AuthentifiedUser != null
                && !string.IsNullOrEmpty(UserService.AuthentifiedUser.Email))
            {
                // The counter is captured by the Select below and increments per emitted item.
                // Since ToArray runs at once, two valid keys get NumeroPoste 1 and 2.
                int nbPoste = 1;

                await ActivationService.SendActivationEmailAsync(new()
                {
                    Contact = UserService.AuthentifiedUser.CompleteName,
                    Email = UserService.AuthentifiedUser.Email,
                    FirstName = Model.Contact.Prenom,
                    LastName = Model.Contact.Nom,
                    EmailActivationHorsZcdeAide = Model.Email,
                    NumeroLicense = Model.ProductReference.SelectedLicenceNumber.ToString(),
                    CleWeb = Model.ProductReference.WebKey,
                    CodesActivation = Model.SoftwareActivation.ComputerKeys.Any(ck => !string.IsNullOrEmpty(ck.Key) && !string.IsNullOrEmpty(ck.ActivationCode))
                        ? Model.SoftwareActivation.ComputerKeys.Where(ck => !string.IsNullOrEmpty(ck.Key) && !string.IsNullOrEmpty(ck.ActivationCode)).Select(ck => new ActivationSendEmailCodeActivationDto
                        {
                            ClePc = ck.Key,
                            CodeActivation = ck.ActivationCode,
                            NumeroPoste = nbPoste++
                        }).ToArray()
                        : Array.Empty<ActivationSendEmailCodeActivationDto>(),
                    CodeArticle = Model.ProductReference.SelectedLicence?.ArtCode,
                    CodeClient = Model.Contact?.PcfCode,
                    NomArticle = Model.ProductReference.SelectedLicence?.ApplicationName,
                    NombrePostes = Model.SoftwareActivation.ComputerKeys.Count(ck => !string.IsNullOrEmpty(ck.Key) && !string.IsNullOrEmpty(ck.ActivationCode)),
                    RaisonSociale = Model.Contact?.RaisonSociale
                });
            }

            _currentStep = ActivationStep.SoftwareActivation;
            // All three earlier steps are marked done together, because reaching software
            // activation implies they were completed.
            _doneStep = new() { ActivationStep.CustomerInformations, ActivationStep.ComputersActivation, ActivationStep.ProductReferences };
            isHandled = true;
        }
        else
        {
            // Each error is appended on a new line, and the newlines become <br/> for the modal.
            // For example, errors A and B give the details text, then <br/>A<br/>B.
            string msg = Loc["ComputerActivationErrorDetails"];
            if (errors != null)
            {
                foreach (var error in errors)
                    msg += Environment.NewLine + error.Error;
            }

            await ModalService.ShowErrorModal(Loc["ComputerActivationErrorTitle"],
                                                msg.Replace(Environment.NewLine, "<br/>"));
            // After a failed activation the wizard is reset, so the user starts over rather than
            // resubmitting the same data.
            ResetModal();
            isHandled = false;
        }
        return isHandled;
    }

    public IEnumerable<string> GetBreadcrumbPages()
    {
        // The breadcrumb trail has just one entry, the home page.
        yield return PageUrls.Home;
    }
}
