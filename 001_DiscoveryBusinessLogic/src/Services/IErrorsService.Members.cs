/*
 * Part of the partial error service: an event that carries IErrorReturn values and an entry point
 * for view-model errors.
 */
using ZalnoMex.Blazor.MVVM;

namespace Discovery.BusinessLogic.Services;

public partial interface IErrorsService
{
    event Func<IErrorReturn, Task> ErrorHappened;
    
    Task OnViewModelError(IErrorReturn error);
}
