using Discovery.Client.Extensions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.Net;
using System.Net.Http;

namespace Discovery.Client.Components.Download;

public partial class FileDownloader
{
    [Inject]
    private HttpClient HttpClient { get; set; }

    [Inject]
    private IJSRuntime JSRuntime { get; set; }


    /// <summary>
    /// Composant a linterieur du composant (Normelemt un boutton)
    /// </summary>
    [Parameter]
    public RenderFragment ChildContent { get; set; }

    /// <summary>
    /// Url du fichier a télécharger
    /// </summary>
    [Parameter]
    public string Url { get; set; }

    /// <summary>
    /// Nom du fichier a télécharger
    /// </summary>
    [Parameter]
    public string FileName { get; set; }


    /// <summary>
    /// Permet de spécifier l'identifiant à utiliser pour les callbacks.
    /// </summary>
    [Parameter]
    public object Identifier { get; set; }

    /// <summary>
    /// Fonction qui va etre appellé lors du debut du telechargement
    /// </summary>
    [Parameter]
    public EventCallback<object> DownloadStarted { get; set; }

    /// <summary>
    /// Fonction qui va etre appellé lors de la fin du telechargement
    /// </summary>
    [Parameter]
    public EventCallback<object> DownloadFinished { get; set; }

    /// <summary>
    /// Fonction qui va etre appellé lors de l'echec d'un téléchargement
    /// </summary>
    [Parameter]
    public EventCallback<object> DownloadFailed { get; set; }


    /// <summary>
    /// Détermine si le fichier peut être téléchargé.
    /// </summary>
    [Parameter]
    public bool CanDownload { get; set; }

    public override Task SetParametersAsync(ParameterView parameters)
    {
        // Parameters are set and validated here. The base method then gets an empty view so its
        // lifecycle still runs. This throws on every parameter update while Identifier is null or
        // FileName is empty. Url is not checked.
        parameters.SetParameterProperties(this);

        if (Identifier == null)
        {
            throw new ArgumentException($"Vous devez fournir une valeur à la propriété '{nameof(Identifier)}'.");
        }

        if (string.IsNullOrEmpty(FileName))
        {
            throw new ArgumentException($"Vous devez fournir une valeur à la propriété '{nameof(FileName)}'.");
        }

        return base.SetParametersAsync(ParameterView.Empty);
    }


    private async Task DownloadAsync()
    {
        // When downloads are disabled, no callback fires at all.
        if (!CanDownload)
        {
            return;
        }

        if (DownloadStarted.HasDelegate)
        {
            await DownloadStarted.InvokeAsync(Identifier);
        }

        byte[] bytes;

        try
        {
            using var response = await HttpClient.GetAsync(Url);
            // Only 200 counts as success. Any other status, including other 2xx codes, is reported
            // as a failure.
            if (response.StatusCode != HttpStatusCode.OK)
            {
                if (DownloadFailed.HasDelegate)
                {
                    await DownloadFailed.InvokeAsync(Identifier);
                }

                return;
            }

            // The whole file is held in memory before it is handed to the browser.
            bytes = await response.Content.ReadAsByteArrayAsync();
        }
        catch
        {
            // Any exception from the request or the read is reported as a failure. The JavaScript
            // save and DownloadFinished run outside the try, so their exceptions propagate.
            if (DownloadFailed.HasDelegate)
            {
                await DownloadFailed.InvokeAsync(Identifier);
            }

            return;
        }

        (JSRuntime as IJSInProcessRuntime).InvokeVoid("downloadFileFast", FileName, FileName.GetMimeTypeFromFileName(), bytes);

        // This fires only after the synchronous downloadFileFast call returns. The cast needs the
        // in-process runtime, and the call throws if that runtime is absent.
        if (DownloadFinished.HasDelegate)
        {
            await DownloadFinished.InvokeAsync(Identifier);
        }
    }
}
