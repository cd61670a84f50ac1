/*
 * Resolves a licence number typed into the licence field and exposes the countries list.
 * CheckUnselectedLicenceNumber is called from LicenceOnDropDown after SelectedLicenceValue is set.
 * It queries LicenceService, keeps the results as completion entries and marks the licence valid
 * when one matches the parsed number exactly. GenerateCountriesDictionaryAsync returns the
 * _countriesDataSource field without awaiting anything.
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
using System.Collections.Generic;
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
        /// Returns the dictionary of countries
        /// </summary>
        private async Task<IReadOnlyDictionary<string, string>> GenerateCountriesDictionaryAsync()
        {
            return _countriesDataSource;
        }

        /// <summary>
        /// Load the licences matching the entered value when no licence number is selected yet.
        /// Check the validity of the licence
        /// </summary>
        private async Task CheckUnselectedLicenceNumber()
        {
            // Once the number is stored below it is no longer default, so later calls do nothing.
            if (Model.ProductReference.SelectedLicenceNumber == default && !string.IsNullOrEmpty(Model.ProductReference.SelectedLicenceValue))
            {
                // Non-numeric text such as "AB12" is ignored, while "12345" parses to 12345 and
                // continues.
                if (int.TryParse(Model.ProductReference.SelectedLicenceValue, out var licenceNumber))
                {

                    // The raw text, not the parsed number, is the search term, paged by _skip and
                    // _take.
                    var result = await LicenceService.GetLicencesAsync(Model.ProductReference.SelectedLicenceValue, _skip, _take);
                    Model.ProductReference.CompletionLicences = result.Datas.ToList();


                    // This is stored before the match check, so it is set even when no returned
                    // licence matches.
                    Model.ProductReference.SelectedLicenceNumber = licenceNumber;
                    if (Model.ProductReference.CompletionLicences.Any(cl => cl.LicenceNumber == licenceNumber))
                    {
                        // The autocomplete's OnChange callback is raised before the licence is
                        // flagged valid. Without an exact match, IsValidLicence is left unchanged.
                        await _licenceAutocomplete.OnChange.InvokeAsync();
                        Model.ProductReference.IsValidLicence = true;
                    }
                }
            }
        }
    }
}
