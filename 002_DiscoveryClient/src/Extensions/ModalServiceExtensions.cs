/*
 * Extension methods on IModalService that build modal options and Blazor render fragments for two
 * kinds of dialog: short message dialogs of a chosen ModalType, and a full-width dialog hosting a
 * YoutubePlayer component. Each public method awaits ShowModal, passing a function from modal
 * options to the content fragment together with the options it built.
 */
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Modals;
using Discovery.Client.Components.Youtube;
using Microsoft.AspNetCore.Components;

namespace Discovery.Client.Extensions;

public static class ModalServiceExtensions
{
    /// <summary>
    /// The five message wrappers differ only in the ModalType forwarded to ShowHandyModal.
    /// </summary>
    public static async Task ShowSuccessModal(this IModalService modalService, string title, string message)
        => await ShowHandyModal(modalService, title, message, ModalType.Success);

    public static async Task ShowInformationModal(this IModalService modalService, string title, string message)
        => await ShowHandyModal(modalService, title, message, ModalType.Information);

    public static async Task ShowWarningModal(this IModalService modalService, string title, string message)
        => await ShowHandyModal(modalService, title, message, ModalType.Warning);

    public static async Task ShowErrorModal(this IModalService modalService, string title, string message)
        => await ShowHandyModal(modalService, title, message, ModalType.Error);

    public static async Task ShowNoStateModal(this IModalService modalService, string title, string message)
        => await ShowHandyModal(modalService, title, message, ModalType.NoState);

    public static async Task ShowYoutubeModal(
        this IModalService modalService,
        string title,
        string youtubeLink,
        bool autoPlay = true,
        object? callbackReceiver = null,
        Func<YoutubePlayer, Task>? playerEventCallback = null)
    {
        // The dialog has only a close button, no action buttons, and carries the full-width CSS
        // class.
        var options = new ModalOptions(ModalType.NoState, title, new ModalCloseButton(), Array.Empty<IModalButton>())
        {
            CssClass = "full-width"
        };
        
        await modalService.ShowModal(
            options =>
            {
                return builder =>
                {
                    // Sequence numbers stay fixed per attribute so Blazor's diffing can match them
                    // across renders.
                    builder.OpenComponent(0, typeof(YoutubePlayer));
                    builder.AddAttribute(1, nameof(YoutubePlayer.VideoId), youtubeLink);
                    // The element id embeds the link, e.g. abc gives modal-youtube-player-abc.
                    builder.AddAttribute(2, "id", $"modal-youtube-player-{youtubeLink}");
                    builder.AddAttribute(3, nameof(YoutubePlayer.AutoPlay), autoPlay);
                    
                    // The player event is wired only when both receiver and callback are given;
                    // supplying just one drops it silently.
                    if (callbackReceiver is not null && playerEventCallback is not null)
                    {
                        // Creating the callback against the receiver lets Blazor dispatch the
                        // event through it, re-rendering it when it is a component.
                        builder.AddAttribute(4, nameof(YoutubePlayer.PlayerEvent),
                            EventCallback.Factory.Create(callbackReceiver, playerEventCallback));
                    }
                    
                    builder.CloseComponent();
                };
            },
            options
        );
    }

    /// <summary>
    /// Builds options from the given type with just a close button, then shows the message
    /// fragment.
    /// </summary>
    private static async Task ShowHandyModal(IModalService modalService, string title, string message, ModalType modalType)
    {
        var options = new ModalOptions(modalType, title, new ModalCloseButton(), Array.Empty<IModalButton>());
        await modalService.ShowModal(CreateSuccessModalContentFragment(message), options);
    }

    private static RenderFragment<IModalOptions> CreateSuccessModalContentFragment(string message)
    {
        static RenderFragment CreateSuccessModalContentFragmentInner(IModalOptions options, string message)
        {
            #region RenderFragment
            return builder =>
            {
                builder.OpenElement(0, "span");
                builder.AddAttribute(1, "class", "modal-min-width with-list");
                // The message is inserted as markup, so HTML tags in it are rendered rather than
                // escaped.
                builder.AddMarkupContent(2, message);
                builder.CloseElement();
            };
            #endregion
        }

        // A closure over message gives ShowModal the options-to-fragment form it takes.
        return options => CreateSuccessModalContentFragmentInner(options, message);
    }
}
