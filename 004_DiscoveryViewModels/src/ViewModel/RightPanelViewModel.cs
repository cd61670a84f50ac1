using Microsoft.AspNetCore.Components;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.ViewModels.ViewModel;

/// <summary>The content shown in the right panel (a detail template handed over by a header widget).</summary>
public interface IRightPanelViewModel : IViewModel<object>
{
    RenderFragment? Content { get; set; }
}

public class RightPanelViewModel : ViewModelBase<object>, IRightPanelViewModel
{
    private RenderFragment? _content;

    public RenderFragment? Content
    {
        get => _content;
        set
        {
            _content = value;
            StateHasChanged();
        }
    }
}
