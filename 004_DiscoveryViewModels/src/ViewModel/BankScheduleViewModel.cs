using Discovery.BusinessLogic.Models;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.ViewModels.ViewModel;

/// <summary>
/// The instalments of a bill paid by bank schedule. They come with the bill (BillSchedules), which
/// the view receives as its parameter: nothing to load.
/// </summary>
public interface IBankScheduleViewModel : IViewModel<BillModel>
{
}

public class BankScheduleViewModel : ViewModelBase<BillModel>, IBankScheduleViewModel
{
}
