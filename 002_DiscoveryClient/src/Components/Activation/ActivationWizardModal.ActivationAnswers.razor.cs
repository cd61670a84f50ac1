/*
 * Handles the activation-method answers and the licence drop-down of the activation wizard. Each
 * answer handler records the chosen ActivationAnwser on Model.ComputersActivation and sets the
 * three Is...Active flags so that at most one is true. LicenceOnDropDown stores the picked value
 * and lets CheckUnselectedLicenceNumber resolve it. When a licence ends up selected, it rebuilds
 * the computer key models and _computerKeyInputs from that licence's LicNbPoste, which discards
 * any keys already entered.
 */
using System.Threading.Tasks;
using Discovery.BusinessLogic.Models.PhoneNumber;
using Blazored.SessionStorage;
using Discovery.BusinessLogic.Demo.Services;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Models.Pv;
using Discovery.BusinessLogic.Models.TechnicalSupport;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.ActiveActivesDevices;
using Discovery.Client.Components.Inputs;
using Discovery.Client.Components.Inputs.Helper;
using Discovery.Client.Resources.Localizations;
using Discovery.Dto.TechnicalSupport;
using Privivan.Blazor.Components.Loader;
using Privivan.Blazor.Components.Notification;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Localization;
using System;
using System.Linq;
using System.Net.Http;
using Discovery.Client.Components.Loader;
using Discovery.Client.Components.SearchSiret;
using Discovery.Client.Pages.Client;
using Microsoft.AspNetCore.WebUtilities;
using Privivan.Blazor.Components.DataGrid;
using Privivan.Blazor.Components.Icon;
using System.ComponentModel.DataAnnotations;
using Discovery.Dto.Activation;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Http.Extensions;
using Discovery.BusinessLogic.Models.Activation;

namespace Discovery.Client.Components.Activation
{
    public partial class ActivationWizardModal
    {
        /// <summary>
        /// No activation section applies to this answer, so all three flags are cleared.
        /// </summary>
        private void OnDontHaveLicenceAnswer()
        {
            Model.ComputersActivation.ActivationAnwser = ActivationWizardComputersActivationAnwser.DontHaveLicence;
            IsComputersActivationActive = false;
            IsOnlineActivationActive = false;
            IsMailActivationActive = false;
        }
        private void OnMailActivationAnswer()
        {
            Model.ComputersActivation.ActivationAnwser = ActivationWizardComputersActivationAnwser.Mail;
            IsComputersActivationActive = false;
            IsOnlineActivationActive = false;
            IsMailActivationActive = true;
        }
        private void OnComputersActivationAnswer()
        {
            Model.ComputersActivation.ActivationAnwser = ActivationWizardComputersActivationAnwser.ComputersCodes;
            IsComputersActivationActive = true;
            IsOnlineActivationActive = false;
            IsMailActivationActive = false;
        }
        private void OnOnlineActivationAnswer()
        {
            Model.ComputersActivation.ActivationAnwser = ActivationWizardComputersActivationAnwser.Online;
            IsComputersActivationActive = false;
            IsOnlineActivationActive = true;
            IsMailActivationActive = false;
        }
        protected async Task OnEmailInputAsync(EventArgs args)
        {

        }
        /// <summary>
        /// Only the first selected value is used. An empty or missing value skips the lookup but
        /// still rebuilds the key arrays if a licence is already selected.
        /// </summary>
        protected async Task LicenceOnDropDown(DataGridOnChangeArgs args)
        {
            var value = args.Values.FirstOrDefault();
            if (!string.IsNullOrEmpty(value))
            {
                Model.ProductReference.SelectedLicenceValue = value;
                await CheckUnselectedLicenceNumber();
            }

            // SelectedLicence is read after the lookup has run. With no licence selected, both
            // arrays keep their previous contents.
            if(Model.ProductReference?.SelectedLicence != null) 
            {
                Model.ProductReference.IsValidLicence = true;

                // A null seat count is stored as 0, so .Value below yields empty arrays instead of
                // failing.
                if (Model.ProductReference?.SelectedLicence?.LicNbPoste == null)
                {
                    Model.ProductReference.SelectedLicence.LicNbPoste = 0;
                }
                // Both arrays share one length so key model i lines up with input i. For example,
                // LicNbPoste 3 gives three key models and three input slots.
                Model.ComputersActivation.ComputerKeys = new ActivationWizardComputerKeyModel[Model.ProductReference.SelectedLicence.LicNbPoste.Value];
                _computerKeyInputs = new DiscoveryInputText[Model.ProductReference.SelectedLicence.LicNbPoste.Value];

                // Only the key models are created here; the _computerKeyInputs slots are left null
                // by this method.
                for (int i = 0; i < Model.ComputersActivation.ComputerKeys.Length; i++)
                {
                    Model.ComputersActivation.ComputerKeys[i] = new ActivationWizardComputerKeyModel();
                }
            }

            // Re-renders so the form shows the new licence state and number of key fields.
            StateHasChanged();
        }
    }
}
