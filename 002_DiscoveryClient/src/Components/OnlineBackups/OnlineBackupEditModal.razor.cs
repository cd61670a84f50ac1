/*
 * Edits an online backup's custom name in a modal: the cascaded backup goes to the view model and
 * sets a local input value, input events update that value and refresh the modal, and saving is
 * handed to the view model.
 */
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Modals;
using Discovery.ViewModels.ViewModel;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.Client.Components.OnlineBackups;

public partial class OnlineBackupEditModal : ViewBase<IOnlineBackupEditViewModel, OnlineBackupModel>
{
    /// <summary>
    /// String localizer instance.
    /// </summary>
    [Inject]
    private IStringLocalizer<OnlineBackupList> Loc { get; set; } = null!;

    [CascadingParameter(Name = "Backup")]
    private OnlineBackupModel? Backup { get; set; }

    [CascadingParameter]
    private Modal Modal { get; set; } = null!;

    private string? _inputValue;

    public async Task<IModalResult> SaveBackupAsync()
    {
        var success = await ViewModel.SaveAsync();
        return new ModalBoolResult(success);
    }

    public bool CanSave()
    {
        // True only when the typed text differs from the stored name; with no backup, any non-null
        // input counts as a change.
        return _inputValue != Backup?.CustomName;
    }

    protected override void OnParametersSet()
    {
        // Runs only for a cascaded backup that differs from the view model's model, resetting the
        // input to that backup's stored name.
        if (Backup != null && Backup != ViewModel.Model)
        {
            ViewModel.Backup = Backup;
            _inputValue = Backup.CustomName;
        }

        base.OnParametersSet();
    }

    private void OnInput(ChangeEventArgs args)
    {
        _inputValue = args.Value?.ToString();
        Modal.Refresh();
    }
}
