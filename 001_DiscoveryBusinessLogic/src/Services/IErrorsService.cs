/*
 * Defines the error payload and a service that forwards view-model errors to whoever subscribes to
 * ErrorHappened; with no subscriber, OnViewModelError does nothing.
 */
using ZalnoMex.Blazor.MVVM;
using System;
using System.Threading.Tasks;

namespace Discovery.BusinessLogic.Services;

// The members of IErrorsService are declared once, in IErrorsService.Members.cs.
public partial interface IErrorsService
{
}

public class ErrorReturn : IErrorReturn
{
	public bool HasErrors { get; set; }
	public string ErrorTitle{ get; set; }
	public string ErrorMessage { get; set; }
}

public class ErrorsService : IErrorsService
{
	public event Func<IErrorReturn, Task> ErrorHappened;

	public async Task OnViewModelError(IErrorReturn error)
	{
		if(ErrorHappened is null)
		{
			return;
		}

		// With several subscribers, the multicast delegate runs each in order but returns only the
		// last one's Task, so only that Task is awaited.
		await ErrorHappened(error);
	}

}
