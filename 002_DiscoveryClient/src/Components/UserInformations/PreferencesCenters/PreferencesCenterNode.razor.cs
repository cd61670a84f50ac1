/*
 * Code-behind for a single preferences node view built on ViewBase. Its own code only adds a
 * read-only parameter.
 */
using System.Linq.Expressions;
using Discovery.BusinessLogic.Models;
using Discovery.ViewModels.ViewModel;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.Client.Components.UserInformations.PreferencesCenters;

// ReSharper disable once PartialTypeWithSinglePart
public partial class PreferencesCenterNode : ViewBase<IPreferencesCenterNodeViewModel, PreferencesCenterNodeModel>
{
    [Parameter]
    public bool Readonly { get; set; }
}
