/*
 * Builds the header by hand: a round user icon, then a block holding the full name and the company
 * name taken from ICurrentUserViewModel, with no model of its own.
 */
using Discovery.ViewModels.ViewModel;
using Microsoft.AspNetCore.Components.Rendering;
using Privivan.Blazor.Components.Icon;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.Client.Components.RightPanels
{
    /// <summary>
    /// Header of the mobile user menu: the signed-in user's name and company.
    /// </summary>
    public class UserRightPanelDetailMobileHeader : ViewBase<ICurrentUserViewModel, object>
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "labeled-cta");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "btn-round m cta-2 material-icons");
            builder.AddContent(4, IconsManager.GetSvg(Icons.USER));
            builder.CloseElement();

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "user-infos center-v");

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "user-name");
            // Both names are read from ViewModel on each render, so they show whatever the view
            // model holds at the time this component re-renders.
            builder.AddContent(9, ViewModel.FullName);
            builder.CloseElement();

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "company-name");
            builder.AddContent(12, ViewModel.CompanyName);
            builder.CloseElement();

            // Closes user-infos first, then the outer labeled-cta div; sequence numbers 0 to 12
            // must stay fixed so Blazor can diff the tree.
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
