/*
 * Relays modal requests to subscribed UI handlers. Showing a modal first awaits the modal list,
 * then raises an event whose handlers add results to a shared list. Closing raises a second event
 * and can also be called from JavaScript.
 */
using Discovery.BusinessLogic.Extensions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Discovery.BusinessLogic.Services
{
    public class ModalService : IModalService
    {
        #region Events

        public event Func<RenderFragment<IModalOptions>, IModalOptions, List<IModalResult>, Task>? ModalRequested;
        public event Func<IModalResult, Task>? CloseModalRequested;

        #endregion

        #region Properties

        public Modals.IModalList? ModalList { get; set; }

        #endregion

        public async Task<IModalResult> ShowModal(RenderFragment<IModalOptions> content, IModalOptions options)
        {
            // Without a modal list to show in, or without content or options, nothing is shown.
            if (ModalList == null || content == null || options == null)
                return null;

            await ModalList.ShowModal();

            var results = new List<IModalResult>();
            await ModalRequested.InvokeAsync(content, options, results);
            // Result on the options is cleared after the handlers run, and the first result they
            // added, or null, is returned.
            options.Result = default!;

            return results.FirstOrDefault()!;
        }

        [JSInvokable]
        public async Task CloseModal(IModalResult result, bool skipResult = false)
        {
            if (CloseModalRequested == null)
                return;

            // A null result is allowed only with skipResult; with no subscribers, the call returns
            // before this check.
            if (!skipResult && result == null)
                throw new ArgumentNullException(nameof(result), "Vous devez fournir une valeur à l'argument result.");

            await CloseModalRequested.InvokeAsync(result);
        }
    }
}
