/*
 * Lets the user download an account extract as a file. LaunchExportBills asks the extract service
 * for the current user's PcfCode extract and, when data comes back, passes the file name, a MIME
 * type derived from that name and the bytes to the JavaScript function "downloadFileFast".
 */
using Discovery.BusinessLogic.Services;
using Discovery.Client.Extensions;
using Privivan.Blazor.Components.Icon;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;

namespace Discovery.Client.Components.BillInformations;

public partial class AccountExtractButton
{
    [Inject]
    private IAccountExtractService AccountExtractService { get; set; } = null!;

    [Inject]
    private IUserService UserService { get; set; } = null!;

    [Inject]
    private IJSRuntime JSRuntime { get; set; } = null!;

    [Inject]
    private IStringLocalizer<AccountExtractButton> Loc { get; set; } = null!;

    private async Task LaunchExportBills()
    {
        var bills = await AccountExtractService.ExportAccountExtractAsync(UserService.PcfCode);
        // A null result or null Datas skips the download. The cast requires an in-process runtime
        // so the call runs synchronously; any other runtime yields null here.
        if (bills?.Datas != null)
        {
            (JSRuntime as IJSInProcessRuntime)!.InvokeVoid(
                "downloadFileFast",
                bills.FileName,
                bills.FileName.GetMimeTypeFromFileName(),
                bills.Datas);
        }
    }
}
