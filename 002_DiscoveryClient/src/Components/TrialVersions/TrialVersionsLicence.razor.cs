using Discovery.BusinessLogic.Dtos.AppTrialVersionLicence;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.UserSpace;
using Discovery.Client.ComponentsServices;
using Discovery.ViewModels.ViewModel;
using ZalnoMex.Blazor.MVVM;

using Discovery.Dto.BaseDiscoveryDbContext.Dtos;

namespace Discovery.Client.Components.TrialVersions
{
    public partial class TrialVersionsLicence : ViewBase<ITrialVersionsLicenceViewModel, TrialVersionsLicenceModel>
    {

    }
}
