/*
 * Extends the modal options given to the base constructor with one read-only flag,
 * MultipleSelection, fixed at construction.
 */
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Modals;

namespace Discovery.Client.Components.Users
{
    public class DeleteUserModalOptions : ModalOptions
    {
        /// <summary>
        /// Every argument except multipleSelection goes unchanged to the base constructor; buttons
        /// may be empty.
        /// </summary>
        public DeleteUserModalOptions(bool multipleSelection, ModalType modalType, string title, IModalButton closeButton, params IModalButton[] buttons) 
            : base(modalType, title, closeButton, buttons)
        {
            this.MultipleSelection = multipleSelection;
        }

        public bool MultipleSelection { get; }
    }
}
