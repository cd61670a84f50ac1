/*
 * A Blazor file input that takes the files a user picks or drops and checks each one against size,
 * MIME type and count limits. Accepted files go into a two-way bound dictionary keyed by file
 * name. SetParametersAsync must first bind the cascaded EditContext and build the field identifier
 * from SelectedFilesExpression, because the change, remove and validation handlers all report
 * through them. Per-file errors go into a ValidationMessageStore that is created on first use and
 * cleared before each new pick or removal. A form-wide validation request checks only the minimum
 * file count. The component re-renders on media-query changes and unsubscribes from both events on
 * dispose.
 */
using Discovery.BusinessLogic.Services;
using Privivan.Blazor.Components.Icon;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Localization;
using ZalnoMex.Blazor.MVVM;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;

namespace Discovery.Client.Components.Inputs;

public partial class DiscoveryInputFile : ComponentBase, IDisposable
{
    [Inject]
    IStringLocalizer<DiscoveryInputFile>? Loc { get; set; }
    [Inject]
    IMediaQueriesService MediaQueriesService { get; set; } = null!;
    [Parameter]
    public List<string> AcceptedFileTypes { get; set; } = new() { "application/pdf", "image/png", "image/jpeg" };
    [Parameter]
    public int MaxFileSizeMB { get; set; } = 5;
    [Parameter]
    public int MaxFileNumber { get; set; } = 5;

    [CascadingParameter]
    EditContext? CascadedEditContext { get; set; }
    /// <summary>
    /// Kept as a field so SetParametersAsync can pass it by ref to the helper; a property cannot be
    /// passed by ref.
    /// </summary>
    Dictionary<string, object>? _additionalAttributes;
    [Parameter(CaptureUnmatchedValues = true)]
    public Dictionary<string, object>? AdditionalAttributes { get => _additionalAttributes; set => _additionalAttributes = value; }
    [Parameter]
    public string Id { get; set; } = null!;
    [Parameter]
    public string Label { get; set; } = null!;
    [Parameter]
    public string ButtonLabel { get; set; } = null!;
    /// <summary>
    /// Filename, File, Downloader
    /// </summary>
    [Parameter]
    public Dictionary<string, (IBrowserFile file, Downloader downloader)> SelectedFiles { get; set; }
    [Parameter]
    public EventCallback<Dictionary<string, (IBrowserFile file, Downloader downloader)>> SelectedFilesChanged { get; set; }
    [Parameter]
    public Expression<Func<Dictionary<string, (IBrowserFile file, Downloader downloader)>>>? SelectedFilesExpression { get; set; }
    ValidationMessageStore? _validationMessages;
    [Parameter]
    public int MinFileNumber { get; set; }
    public FieldIdentifier FieldIdentifier
    {
        get; private set;
    }
    EditContext EditContext { get; set; } = null!;
    string FieldClass => EditContext.FieldCssClass(FieldIdentifier);
    string CssClass
    {
        get
        {
            // The user's class comes first and the validation class is appended, so "wide" with a
            // FieldClass of "invalid" yields "wide invalid".
            if (AdditionalAttributes != null && AdditionalAttributes.TryGetValue("class", out var val) && val is string cssClass)
            {
                return $"{cssClass} {FieldClass}";
            }
            return $"{FieldClass}";
        }
    }

    /// <summary>
    /// Converts megabytes to bytes for comparison with IBrowserFile.Size, so the default of 5 gives
    /// 5 * 1024 * 1024 = 5242880.
    /// </summary>
    private int MaxFileSize => MaxFileSizeMB * 1024 * 1024;

    private string InlineAcceptedFileTypes => String.Join(',', AcceptedFileTypes);

    // This method maps MIME types to more user-friendly representations.
    private static IEnumerable<string> FriendlyFileTypes(IEnumerable<string> fileTypes)
    {
        foreach (var fileType in fileTypes)
        {
            // Any type outside these three maps to an empty string, so it still gets a slot and
            // separator in the friendly list.
            yield return fileType switch
            {
                "application/pdf" => "pdf",
                "image/png" => "png",
                "image/jpeg" => "jpg",
                _ => String.Empty
            };
        }
    }

    private string FriendlyAcceptedFileTypes
    {
        get
        {
            var sb = new System.Text.StringBuilder();
            // The counter reaches 0 at the next-to-last item, which then gets the final joining
            // word instead of a comma. With three types it starts at 1, giving "pdf, png ou jpg".
            // With one type it starts at -1, so no separator is added.
            var index = AcceptedFileTypes.Count - 2;
            foreach (var fileType in FriendlyFileTypes(AcceptedFileTypes))
            {
                sb.Append(fileType);
                if (index > 0)
                {
                    sb.Append(", ");
                }
                else if (index == 0)
                {
                    sb.Append(" ou ");
                }
                index--;
            }
            return sb.ToString();
        }
    }
    /// <summary>
    /// The drop class to display if user drag a file on the drop zone
    /// </summary>
    string _dropClass = String.Empty;
    MediaQueries MediaQueries { get; set; } = null!;
    string MobileButtonClass => SelectedFiles?.Any() == true ? String.Empty : "btn-2 cta-2";
    string InputFileStyle => SelectedFiles?.Any() == true ? "display: none;" : String.Empty;

    public void ClearErrorMessages()
    {
        _validationMessages?.Clear();
    }

    public override Task SetParametersAsync(ParameterView parameters)
    {
        // Parameters are applied here, and base.SetParametersAsync later receives an empty view so
        // they are not assigned a second time.
        parameters.SetParameterProperties(this);

        // Binding happens only on the first call. The context, field identifier and event
        // subscription are then fixed for the component's lifetime.
        if (EditContext is null)
        {
            // Not using OwningComponentBase precisely because we can't give it
            // a parameter during DI and we want to pass the EditContext
            if (CascadedEditContext is null)
            {
                throw new InvalidOperationException($"{GetType()} requires a cascading " +
                    $"parameter of type {nameof(EditContext)}. For example, you can use {GetType().FullName} " +
                    $"inside an {nameof(EditForm)}.");
            }

            if (SelectedFilesExpression is null)
            {
                throw new InvalidOperationException($"{GetType()} requires a key for the 'SelectedFilesExpression' " +
                    $"parameter. Normally this is provided automatically when using 'bind-SelectedFiles'.");
            }
            EditContext = CascadedEditContext;
            FieldIdentifier = FieldIdentifier.Create(SelectedFilesExpression);
            // Lets a form-level Validate() run the minimum-count check; Dispose removes this
            // subscription.
            EditContext.OnValidationRequested += EditContext_OnValidationRequested;
        }
        else if (CascadedEditContext != EditContext)
        {
            throw new InvalidOperationException($"{GetType()} does not support changing the " +
                $"{nameof(EditContext)} dynamically.");
        }
        // Runs on every parameter set after binding. Passed by ref so the helper can reassign the
        // attribute dictionary.
        DiscoveryInputHelper.SetAdditionalAttributesIfValidationFailed(EditContext, FieldIdentifier, ref _additionalAttributes);
        return base.SetParametersAsync(ParameterView.Empty);
    }

    private void HandleDragEnter()
    {
        _dropClass = "dropzone-drag";
    }

    private void HandleDragLeave()
    {
        _dropClass = String.Empty;
    }
    protected override void OnInitialized()
    {
        base.OnInitialized();
        // Ensures the dictionary exists when the parent binds nothing, because validation and
        // add/remove use it without a null check.
        SelectedFiles ??= new();
        MediaQueries = MediaQueriesService.GetMediaQueries();
        MediaQueriesService.MediaQueriesChanged += MediaQueriesService_MediaQueriesChanged;
    }
    /// <summary>
    /// Declared async void as an event handler, so files are awaited one at a time and the
    /// notifications run after the last one is handled.
    /// </summary>
    private async void HandleFileInputChange(InputFileChangeEventArgs eventArgs)
    {
        _dropClass = String.Empty;
        if (eventArgs is null)
        {
            return;
        }
        SetupValidationMessages();
        ClearErrorMessages();
        
        IReadOnlyList<IBrowserFile> pickedFiles;
        try
        {
            // GetMultipleFiles throws InvalidOperationException when more than the given count is
            // picked. That case is reported as a single error and nothing is added.
            pickedFiles = eventArgs.GetMultipleFiles(10);
        }
        catch (InvalidOperationException)
        {
            _validationMessages.Add(FieldIdentifier, String.Format(Loc["MaxFileNumberErrorMessage"], 10));
            EditContext.NotifyFieldChanged(FieldIdentifier);
            EditContext.NotifyValidationStateChanged();
            return;
        }
        // Each file is judged on its own: valid ones are added while invalid ones add their
        // messages, so one bad file does not block the rest.
        foreach (var file in pickedFiles)
        {
            if (ValidateFile(file, out var errors))
            {
                await AddOrUpdateFile(file);
            }
            else
            {
                _validationMessages.Add(FieldIdentifier, errors);
            }
        }

        EditContext.NotifyFieldChanged(FieldIdentifier);
        EditContext.NotifyValidationStateChanged();
    }
    /// <summary>
    /// Validate a file.
    /// </summary>
    /// <param name="file"></param>
    /// <param name="errors"></param>
    /// <returns>true if valid</returns>
    private bool ValidateFile(IBrowserFile file, out List<string> errors)
    {
        errors = new();
        bool isValid = true;
        // All three checks run, so one file can collect several messages at once.
        if (file.Size > MaxFileSize)
        {
            isValid = false;
            errors.Add(String.Format(Loc["MaxSizeErrorMessage"], MaxFileSizeMB));
        }

        if (!AcceptedFileTypes.Contains(file.ContentType))
        {
            isValid = false;
            errors.Add(String.Format(Loc["FileTypeErrorMessage"], FriendlyAcceptedFileTypes));
        }
        // The count is taken before this file is added. Once MaxFileNumber entries exist, every
        // further file fails, including one whose name would replace an existing entry.
        if (SelectedFiles.Count >= MaxFileNumber)
        {
            isValid = false;
            errors.Add(String.Format(Loc["MaxFileNumberErrorMessage"], MaxFileNumber));
        }
        return isValid;
    }

    /// <summary>
    /// Validate for files count.
    /// </summary>
    private bool ValidateFileCount()
    {
        // A null dictionary counts as zero. With the default MinFileNumber of 0 this check always
        // passes.
        return (SelectedFiles?.Count ?? 0) >= MinFileNumber;
    }

    private async Task AddOrUpdateFile(IBrowserFile file)
    {
        // Entries are keyed by file name, so picking a file with an existing name replaces the old
        // entry and pairs it with a new Downloader.
        if (SelectedFiles.Any(f => f.Key.Equals(file.Name)))
        {
            SelectedFiles.Remove(file.Name);
        }
        SelectedFiles.Add(file.Name, (file, new Downloader()));
        if (SelectedFilesChanged.HasDelegate)
        {
            // The same dictionary instance is passed back, so the parent receives the mutated
            // object rather than a copy.
            await SelectedFilesChanged.InvokeAsync(SelectedFiles);
        }
    }

    private async Task RemoveFile(string filename)
    {
        SelectedFiles.Remove(filename);
        if (SelectedFilesChanged.HasDelegate)
        {
            await SelectedFilesChanged.InvokeAsync(SelectedFiles);
        }
        // Removing a file clears every message in the store, including errors from other files.
        ClearErrorMessages();
        EditContext.NotifyFieldChanged(FieldIdentifier);
    }

    private void SetupValidationMessages()
    {
        if (_validationMessages == null)
        {
            // Built on first use, after EditContext is bound; a store belongs to that one context.
            _validationMessages = new ValidationMessageStore(EditContext);
        }
    }
    private void EditContext_OnValidationRequested(object? sender, ValidationRequestedEventArgs e)
    {
        if (!ValidateFileCount())
        {
            SetupValidationMessages();
            ClearErrorMessages();
            // Earlier per-file errors are cleared first, so after a failed form validation only
            // this message is left.
            _validationMessages.Add(FieldIdentifier, Loc["MandatoryField"]);
            EditContext.NotifyFieldChanged(FieldIdentifier);
            EditContext.NotifyValidationStateChanged();
            // The handler runs outside the component's own events, so it must request a render to
            // show the message.
            StateHasChanged();
        }
    }

    private void MediaQueriesService_MediaQueriesChanged(MediaQueries mediaQueries)
    {
        MediaQueries = mediaQueries;
        StateHasChanged();
    }

    #region manage dispose
    private bool _disposedValue;
    /// <summary>
    /// The _disposedValue guard makes repeated calls unsubscribe only once.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!_disposedValue)
        {
            if (disposing)
            {
                EditContext.OnValidationRequested -= EditContext_OnValidationRequested;
                MediaQueriesService.MediaQueriesChanged -= MediaQueriesService_MediaQueriesChanged;
            }
            _disposedValue = true;
        }
    }
    public void Dispose()
    {
        // Ne changez pas ce code. Placez le code de nettoyage dans la méthode 'Dispose(bool disposing)'
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
    #endregion
}
