/*
 * Requests the cookie modal by raising CookieShowEvent through the InvokeAsync extension and
 * awaiting it.
 */
using Discovery.BusinessLogic.Extensions;
namespace Discovery.BusinessLogic.Services.CookieService;

public class CookieService : ICookieService
{
    public event Func<Task> CookieShowEvent;

    public async Task ShowModal()
    {
        await CookieShowEvent.InvokeAsync();


    }

    public void CloseModal()
    {
        
    }


}
