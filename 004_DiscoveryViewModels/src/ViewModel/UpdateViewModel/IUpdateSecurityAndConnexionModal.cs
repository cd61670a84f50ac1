namespace Discovery.ViewModels.ViewModel.UpdateViewModel;

/// <summary>The content of a sign-in detail modal, saved by the modal's validate button.</summary>
public interface IUpdateSecurityAndConnexionModal
{
    /// <summary>True when the change was saved.</summary>
    Task<bool> SaveViewAsync();
}
