/*
 * Lets a Blazor input take part in asynchronous validation. When it sits in an edit form, it
 * builds its field identifiers on initialisation and registers itself with the cascaded
 * EditContext. Disposing it unregisters it through EditContextExtensions.
 */
using Discovery.ViewModels;
using Discovery.ViewModels.Forms;
using Privivan.Blazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Localization;
using ZalnoMex.Blazor.MVVM;
using System.Linq.Expressions;

namespace Discovery.Client.Components.Inputs
{
    public abstract class AsyncValidatedInputBase : ComponentBase, IAsyncValidatedInput, IDisposable
    {
        private bool _isLoading;
        private bool _disposedValue;

        [CascadingParameter]
        protected EditContext? CurrentEditContext { get; set; }

        protected abstract FieldIdentifier[] CreateFieldIdentifiers();

        public FieldIdentifier[] FieldIdentifiers { get; private set; }

        /// <summary>
        /// Every assignment triggers a re-render, even when the value is unchanged.
        /// </summary>
        public bool IsLoading
        {
            get => _isLoading; 
            set
            {
                _isLoading = value;
                StateHasChanged();
            }
        }

        protected override void OnInitialized()
        {
            // With UseEditForm false, no EditContext is required, nothing is registered and
            // FieldIdentifiers stays null.
            if(UseEditForm)
            {
                if (CurrentEditContext is null)
                {
                    throw new InvalidOperationException(
                        $"Le composant '{GetType()}' doit avoir un CascadingParameter de type '{nameof(EditContext)}'. " +
                        $"Vous pouvez inclure '{GetType()}' dans un '{nameof(EditForm)}'.");
                }

                // The identifiers are computed once, before the component registers itself.
                FieldIdentifiers = CreateFieldIdentifiers();

                CurrentEditContext.RegisterAsyncValidatedInput(this);
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // This guard makes repeated Dispose calls do nothing after the first.
            if (!_disposedValue)
            {
                if (disposing)
                {
                    // Supprimer l'état managé (objets managés)
                    EditContextExtensions.DisposeAsyncValidatedInput(this);
                }

                _disposedValue = true;
            }
        }
        /// <summary>
        /// Defaults to true, so the component needs an enclosing EditForm unless this is turned
        /// off.
        /// </summary>
        [Parameter]
        public bool UseEditForm { get; set; } = true;
        public void Dispose()
        {
            // Ne changez pas ce code. Placez le code de nettoyage dans la méthode 'Dispose(bool disposing)'
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
