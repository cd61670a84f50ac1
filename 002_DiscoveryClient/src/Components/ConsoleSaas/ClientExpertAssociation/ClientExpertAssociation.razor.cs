/*
 * Code-behind for a form that associates an expert, relaying view model events to the parent
 * component. On initialization it subscribes to the view model's save, association and cancel
 * events and registers with the loading button manager, which the class attribute ties to
 * AssociateExpert and the SaveStart/SaveEnd events. After the first render it gives the form's
 * edit context to the view model. A completed association or a cancel is forwarded to the parent
 * callbacks, after which the view model is reset.
 */
using Discovery.ViewModels.Forms;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Buttons;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Discovery.BusinessLogic.Models;
using ZalnoMex.Blazor.MVVM;
using Discovery.ViewModels.ViewModel;
using Discovery.Client.Components.Inputs.Helper;
using Microsoft.Extensions.Localization;

namespace Discovery.Client.Components.ConsoleSaas.ClientExpertAssociation
{
    [LoadingButtonEvents(SaveLoadingButtonId, nameof(AssociateExpert), nameof(SaveStart), nameof(SaveEnd))]
    public partial class ClientExpertAssociation : ViewBase<IClientExpertAssociationViewModel, ExpertModel>
    {
        /// <summary>
        /// Identifier the class attribute uses to link the save loading button to AssociateExpert
        /// and the start/end events.
        /// </summary>
        public const string SaveLoadingButtonId = "5586e774-1ec9-4be0-8b2e-1007b0c006e8";

        [Inject]
        private IStringLocalizer<ClientExpertAssociation> Loc { get; set; }

        [Parameter]
        public EventCallback<ExpertModel> ExpertAssociationSent { get; set; }

        [Parameter]
        public EventCallback<bool> CancelSent { get; set; } // bool only for trigger callback

        [CascadingParameter] public IModalOptions ModalOptions { get; set; } = null;

        private EditForm _AssociateExpertEditForm;

        public event Action SaveStart;
        public event Action SaveEnd;

        private void ViewModel_SaveStart()
        {
            SaveStart?.Invoke();
        }

        private void ViewModel_SaveEnd()
        {
            SaveEnd?.Invoke();
        }
        protected override void OnInitialized()
        {
            ViewModel.SaveStart += ViewModel_SaveStart;
            ViewModel.SaveEnd += ViewModel_SaveEnd;
            ViewModel.ExpertAssociationSent += OnClientAssociationSent;
            ViewModel.CancelAssociation += OnCancel;

            LoadingButtonManager.SetupComponent(this);

            base.OnInitialized();

            if (ModalOptions != null)
            {
                // Exposes the view model to the hosting modal through its shared property bag.
                ModalOptions.Properties[nameof(ViewModel)] = ViewModel;
            }
        }

        protected override void OnAfterRender(bool firstRender)
        {
            if (firstRender)
            {
                ((IWithFormViewModel)ViewModel).EditContext = _AssociateExpertEditForm?.EditContext;
            }

            base.OnAfterRender(firstRender);
        }
        protected override void DisposeManagedResources()
        {
            // Undoes the SetupComponent registration made in OnInitialized.
            LoadingButtonManager.DisposeComponent(this);
        }

        private async Task AssociateExpert()
        {
            var isValid = await ((IWithFormViewModel)ViewModel).ValidateForm();
            if (!isValid)
            {
                // Re-renders so validation messages appear; nothing is saved while the form is
                // invalid.
                StateHasChanged();
                return;
            }
            await ViewModel.SaveAsync();

        }

        private async Task OnClientAssociationSent(ExpertModel expert)
        {
            // Reset runs only when a parent has subscribed; without a delegate the form keeps its
            // entries.
            if (ExpertAssociationSent.HasDelegate)
            {
                await ExpertAssociationSent.InvokeAsync(expert);
                Reset();

            }
        }
        private async Task OnCancel()
        {
            if (CancelSent.HasDelegate)
            {
                await CancelSent.InvokeAsync();
                Reset();
            }
        }
        private async Task ClickCancel()
        {
            // Cancelling goes through the view model, whose CancelAssociation event then reaches
            // OnCancel.
            await ViewModel.OnCancel();
        }

        public void Reset()
        {
            ViewModel.Reset();
        }
    }
}
