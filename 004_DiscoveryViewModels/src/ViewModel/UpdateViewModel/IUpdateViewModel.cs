namespace Discovery.ViewModels.ViewModel.UpdateViewModel;

/// <summary>
/// A change of a sign-in detail (e-mail, mobile phone, password) typed in a modal: the modal asks
/// before closing when something was typed, and empties the form when it closes.
/// </summary>
public interface IUpdateViewModel
{
    bool IsAnyDataInForm();

    /// <summary>Empties the form and clears its messages.</summary>
    void Reset();
}
