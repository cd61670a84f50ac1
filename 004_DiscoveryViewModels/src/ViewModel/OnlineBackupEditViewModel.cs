using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.ViewModels.ViewModel;

/// <summary>Renames one online backup (its custom name).</summary>
public interface IOnlineBackupEditViewModel : IViewModel<OnlineBackupModel>
{
    /// <summary>The backup to rename; it becomes the model and its name the one edited.</summary>
    OnlineBackupModel? Backup { get; set; }

    /// <summary>The name typed; the backup takes it only once saved.</summary>
    string? CustomName { get; set; }
}

public class OnlineBackupEditViewModel : ViewModelBase<OnlineBackupModel>, IOnlineBackupEditViewModel
{
    private readonly IOnlineBackupService _onlineBackupService;

    public OnlineBackupEditViewModel(IOnlineBackupService onlineBackupService)
    {
        _onlineBackupService = onlineBackupService;
        Model = new OnlineBackupModel();
    }

    public OnlineBackupModel? Backup
    {
        get => Model;
        set
        {
            Model = value ?? new OnlineBackupModel();
            CustomName = Model.CustomName;
        }
    }

    public string? CustomName { get; set; }

    /// <summary>A refused save leaves the backup, and the name edited, with its former name.</summary>
    protected override async Task<bool> SaveCoreAsync()
    {
        var savedName = Model.CustomName;
        Model.CustomName = CustomName;
        if (await _onlineBackupService.SaveOnlineBackupAsync(Model))
        {
            return true;
        }

        Model.CustomName = CustomName = savedName;
        return false;
    }
}
