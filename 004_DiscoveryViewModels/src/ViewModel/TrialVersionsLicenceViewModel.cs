using Discovery.BusinessLogic.Models;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.ViewModels.ViewModel;

/// <summary>The desktop trial licences block; its view shows nothing from it yet.</summary>
public interface ITrialVersionsLicenceViewModel : IViewModel<TrialVersionsLicenceModel>
{
}

public class TrialVersionsLicenceViewModel : ViewModelBase<TrialVersionsLicenceModel>, ITrialVersionsLicenceViewModel
{
    public TrialVersionsLicenceViewModel()
    {
        Model = new TrialVersionsLicenceModel();
    }
}
