/*
 * Shows a bank schedule through an IBankScheduleViewModel bound to a BillModel. It turns
 * view-model loading state and payment statuses into CSS class names for the markup. It scrolls an
 * expanded collapsible into view through JavaScript, and it disposes the view model when the
 * component's managed resources are released.
 */
using Discovery.BusinessLogic.Helper;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Extensions;
using Discovery.Dto.Bill;
using Discovery.ViewModels.ViewModel;
using Privivan.Blazor.Components.Icon;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.Client.Components.BillInformations;

public partial class BankScheduleList : ViewBase<IBankScheduleViewModel, BillModel>
{
    [Inject]
    private IJSRuntime JSRuntime { get; set; } = null!;

    [Inject]
    private IStringLocalizer<BillsList> Loc { get; set; } = null!;

    [Inject]
    private IModalService ModalService { get; set; } = null!;

    [Inject]
    public IConfiguration Configuration { get; set; } = null!;

    [Parameter]
    public BillModel Model { get; set; } = null!;

    /// <summary>
    /// While the view model is loading this is empty; once loading ends it becomes "loaded".
    /// </summary>
    private string LoadedClass => !ViewModel.IsLoading ? "loaded" : string.Empty;

    /// <summary>
    /// Only an expanded collapsible is scrolled to. A collapsed one returns early, so closing a
    /// section never moves the page.
    /// </summary>
    private void ScrollToMobileBill(Collapsible self)
    {
        if (self.Collapsed)
        {
            return;
        }

        (JSRuntime as IJSInProcessRuntime)!.InvokeVoid(
            "scrollToY",
            self.Id,
            null,
            50);
    }

    /// <summary>
    /// The object is cast to PaymentStatusDto. Payed maps to "paid", ToCome to "tocome" and
    /// ToBePaid to "unpaid"; any other status gets an empty class.
    /// </summary>
    private string GetPaymentModeStatusColor(object status) => (PaymentStatusDto)status switch
    {
        PaymentStatusDto.Payed => "paid",
        PaymentStatusDto.ToCome => "tocome",
        PaymentStatusDto.ToBePaid => "unpaid",
        _ => string.Empty,
    };

    private async Task OnPaymentModeAsync(BillModel model) =>
        await UnImplementedMessage().ConfigureAwait(false);

    private async Task OnTerminatePaymentAsync(BillModel model) =>
        await UnImplementedMessage().ConfigureAwait(false);

    private async Task OnDownloadAsync(BillModel model) =>
       await UnImplementedMessage().ConfigureAwait(false);

    private async Task UnImplementedMessage() =>
        await ModalService.ShowWarningModal(Loc["Title"], "Cette fonction n'est pas encore implémentée.");

    /// <summary>
    /// The view model is disposed here because this component owns its lifetime.
    /// </summary>
    protected override void DisposeManagedResources()
    {
        ViewModel.Dispose();
    }
}
