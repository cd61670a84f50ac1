/*
 * Prepares the SogeCommerce payment script by picking a modal language and passing it, with the
 * configured public key, to the JavaScript setupScript function; also checks whether the
 * configured key equals a fixed test value.
 */
using System.Globalization;
using Microsoft.Extensions.Configuration;
using Microsoft.JSInterop;

namespace Discovery.Client.Helpers;

public static class SogeCommerceHelper
{

    /// <summary>
    /// Method used to intalled the SogeCommerce script
    /// </summary>
    /// <param name="configuration"></param>
    /// <param name="jsRuntime"></param>
    /// <param name="languageIsoCode"></param>
    public static void SetupScripts(IConfiguration? configuration, IJSRuntime jsRuntime, string? languageIsoCode = null)
    {
        // Missing dependencies skip setup silently.
        if (configuration == null || jsRuntime == null)
        {
            return;
        }
        
        if (string.IsNullOrEmpty(languageIsoCode))
        {
            // Without an explicit code, the UI culture's two-letter name is used.
            languageIsoCode = CultureInfo.CurrentUICulture?.TwoLetterISOLanguageName;
        }

        // Specific json format for modal language :
        if (languageIsoCode!.ToLower() == "es")
        {
            languageIsoCode = "es-ES";
        }
        else
        {
            // Every language other than es, e.g. en, falls back to fr-FR.
            languageIsoCode = "fr-FR";
        }

        var publicKey = configuration["SogeCommercePublicKey"];
        (jsRuntime as IJSInProcessRuntime)!.InvokeVoid("setupScript", publicKey, languageIsoCode);
    }

    public static bool IsDebug(IConfiguration? configuration)
    {
        return configuration!["SogeCommercePublicKey"] == "<SOGECOMMERCE_TEST_PUBLIC_KEY>";
    }
}
