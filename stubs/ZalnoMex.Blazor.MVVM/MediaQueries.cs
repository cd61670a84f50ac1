// Replaces MediaQueries of the maker's MVVM library.
namespace ZalnoMex.Blazor.MVVM;

/// <summary>
/// Layout breakpoints of the browser's viewport: mobile under 768px, desktop from 1024px, the width
/// in between (tablet) is neither. An unknown width (0, e.g. no browser) counts as desktop.
/// </summary>
public sealed class MediaQueries
{
    private const double MobileMaxWidth = 767;
    private const double DesktopMinWidth = 1024;

    private readonly double _width;

    public MediaQueries(double width)
    {
        _width = width;
    }

    public bool IsMobile => _width > 0 && _width <= MobileMaxWidth;

    public bool IsDesktop => _width <= 0 || _width >= DesktopMinWidth;

    /// <summary>True when both give the same layout, whatever their exact widths.</summary>
    internal bool SameLayoutAs(MediaQueries other) => IsMobile == other.IsMobile && IsDesktop == other.IsDesktop;
}
