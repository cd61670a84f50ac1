/*
 * A Blazor modal dialog that shows supplied content and lets the caller await a result. Show sets
 * the options, marks the dialog visible, re-renders and awaits Options.FinishTask. Close stores
 * the result, clears Visible and calls Options.Finish, after which Show returns Options.Result.
 * When a ModalList is supplied, OnInitialized registers the modal with the list and subscribes to
 * ModalService events, which it handles only while it is the list's current modal, and Dispose
 * unsubscribes. Computed properties turn Visible, Options.ModalType and the supplied footer
 * fragments into CSS classes and an icon for the markup.
 */
using Privivan.Blazor.Components.Icon;
using Privivan.Blazor.Components;
using Microsoft.AspNetCore.Components;
using System;
using Microsoft.JSInterop;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using Discovery.BusinessLogic.Services;
using ZalnoMex.Blazor.MVVM;
using Discovery.BusinessLogic.Enumerations;

namespace Discovery.Client.Components.Modals
{
    public partial class Modal : ComponentBase, IModal, IDisposable
    {
        private IModalButton _closeButton;
        private bool _disposedValue;

        [Inject] private IModalService ModalService { get; set; }
        [Inject] private IMediaQueriesService MediaQueriesService { get; set; }
        [Parameter] public IModalOptions Options { get; set; }
        [Parameter] public RenderFragment SubHeaderContent { get; set; }
        [Parameter] public RenderFragment<IModalOptions> Content { get; set; }
        [Parameter] public ModalList ModalList { get; set; }
        [Parameter] public RenderFragment Buttons { get; set; }
        [Parameter] public RenderFragment CustomFooter { get; set; }

        public ComponentBase RenderedContent { get; set; }

        public bool Visible { get; set; }

        public MediaQueries MediaQueries { get; private set; }
        /// <summary>
        /// This is false until OnInitialized has fetched the media queries, or if the service
        /// returned null.
        /// </summary>
        public bool IsMobile => MediaQueries?.IsMobile ?? false;

        private string VisibleClass
        {
            get
            {
                if (!Visible)
                    return string.Empty;

                return "visible";
            }
        }

        /// <summary>
        /// This prefers the local field and otherwise falls back to the options' close button, so
        /// it is null when neither is set.
        /// </summary>
        private IModalButton CloseButton => _closeButton ?? Options?.CloseButton;

        private bool AddCloseButton => Options?.AddCloseButton ?? false;

        private bool FooterVisible
        {
            get
            {
                // A supplied CustomFooter or Buttons fragment always shows the footer. Without
                // them, the footer shows only if at least one option button is visible, and it
                // stays hidden when Options is null.
                if (CustomFooter is null && Buttons is null)
                    return Options?.Buttons.Any(a => a.Visible) ?? false;

                return true;
            }
        }
        private string FooterHiddenClass
        {
            get
            {
                if (!FooterVisible)
                    return "footer-hidden";

                return string.Empty;
            }
        }

        private string WithSubHeader
        {
            get
            {
                if (SubHeaderContent is not null)
                    return "with-subheader";

                return string.Empty;
            }
        }

        private MarkupString Icon
        {
            get
            {
                if (Options is null)
                    return new();

                // Warning and Error use the same Alert icon and differ only through IconClass.
                switch (Options.ModalType)
                {
                    case ModalType.Ok:
                        return IconsManager.GetSvg(Icons.Success);
                    case ModalType.Information:
                        return IconsManager.GetSvg(Icons.InformationCircle);
                    case ModalType.Warning:
                        return IconsManager.GetSvg(Icons.Alert);
                    case ModalType.Error:
                        return IconsManager.GetSvg(Icons.Alert);
                    case ModalType.Security:
                        return IconsManager.GetSvg(Icons.SecureLogin);
                    default:
                        return new();
                }
            }
        }

        private string IconClass
        {
            get
            {
                // Null Options gives an empty class, while a type not listed below gives "none".
                if (Options is null)
                    return string.Empty;

                switch (Options.ModalType)
                {
                    case ModalType.Ok:
                        return "ok";
                    case ModalType.Information:
                        return "information";
                    case ModalType.Warning:
                        return "warning";
                    case ModalType.Error:
                        return "error";
                    case ModalType.Security:
                        return "security";
                    default:
                        return "none";
                }
            }
        }


        public async Task<IModalResult> Show(IModalOptions options = null)
        {
            // A null argument keeps the previously set Options, which must already exist because
            // it is dereferenced next.
            if (options is not null)
                Options = options;

            // Linking the options back to this instance lets code holding only the options reach
            // the modal.
            Options.Modal = this;
            Visible = true;
            StateHasChanged();

            // Execution stays here until Close has called Options.Finish, so Show returns only
            // after the dialog is dismissed.
            await Options.FinishTask;

            // Cleanup runs only for a closed modal hosted in a list. It drops the content
            // fragment, disposes the rendered component if it is disposable, and asks the list to
            // hide the modal.
            if (Visible is false && ModalList is not null)
            {
                Content = null;

                if (RenderedContent is IDisposable disposableContent)
                    disposableContent.Dispose();

                ModalList.HideModal();
            }

            StateHasChanged();

            return Options.Result;
        }

        [JSInvokable]
        public Task Close(IModalResult result)
        {
            // The result is stored before Finish so that the resumed Show reads this result and
            // not an older one.
            Options.Result = result;
            Visible = false;
            Options.Finish();
            StateHasChanged();
            return Task.CompletedTask;
        }

        public void ShowFooter()
        {
            // Each option button is toggled first, then the component renders once for all the
            // changes.
            foreach (var button in Options.Buttons)
                button.Show();

            StateHasChanged();
        }

        public void HideFooter()
        {
            foreach (var button in Options.Buttons)
                button.Hide();

            StateHasChanged();
        }

        public void Refresh() => StateHasChanged();


        protected override void OnInitialized()
        {
            MediaQueries = MediaQueriesService.GetMediaQueries();

            // Only list-hosted modals take service requests. A standalone modal is driven by
            // direct calls to Show and Close.
            if (ModalList is not null)
            {
                ModalService.ModalRequested += ModalService_ModalRequested;
                ModalService.CloseModalRequested += ModalService_CloseModalRequested;
                ModalList.ModalCreated(this);
            }
        }

        private async Task ModalService_ModalRequested(RenderFragment<IModalOptions> arg, IModalOptions options, List<IModalResult> results)
        {
            // Every subscribed modal receives each request, so this check leaves the work to the
            // list's current modal.
            if (ModalList.IsCurrentModal(this) is false)
                return;

            Content = arg;
            var result = await Show(options);
            // The result is appended to the caller's list only after the modal has closed and Show
            // has returned.
            results.Add(result);
        }

        private async Task ModalService_CloseModalRequested(IModalResult result)
        {
            if (ModalList.IsCurrentModal(this) is false)
                return;

            await Close(result);
        }

        private async Task BackgroundClickAsync()
        {
            // A background click closes the dialog through the close button's own Execute, and
            // only when the options allow it.
            if (Options.ClickBackgroundCloseModal)
                await CloseButton.Execute();
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls harmless. Unsubscribing uses the same
            // ModalList condition as subscribing, so handlers are removed only if they were added.
            if (!_disposedValue)
            {
                if (disposing)
                {
                    if (ModalList is not null)
                    {
                        ModalService.ModalRequested -= ModalService_ModalRequested;
                        ModalService.CloseModalRequested -= ModalService_CloseModalRequested;
                    }
                }

                _disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Ne changez pas ce code. Placez le code de nettoyage dans la méthode 'Dispose(bool disposing)'
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
