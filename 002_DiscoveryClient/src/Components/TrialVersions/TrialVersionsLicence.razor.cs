using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.ViewModels.ViewModel;
using ZalnoMex.Blazor.MVVM;


namespace Discovery.Client.Components.TrialVersions
{
    public partial class TrialVersionsLicence : ViewBase<ITrialVersionsLicenceViewModel, TrialVersionsLicenceModel>
    {

    }
}
