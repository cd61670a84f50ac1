// Replaces the maker's UI kit: gives the inline svg markup of an icon.
using Microsoft.AspNetCore.Components;

namespace Privivan.Blazor.Components.Icon;

/// <summary>
/// Draws each icon as a small svg holding one glyph (arrows, check, cross, plus…, else the
/// first letter of its name), with the class "icon-svg icon-{name}" so that a style sheet can
/// replace it.
/// </summary>
public static class IconsManager
{
    private static readonly (string Key, string Glyph)[] Glyphs =
    {
        ("Close", "✕"), ("Cancel", "✕"), ("Delete", "✕"), ("Check", "✓"), ("Success", "✓"), ("done", "✓"),
        ("Add", "+"), ("CreateNewFolder", "+"), ("UploadFile", "↑"), ("Download", "↓"), ("ArrowUpward", "↑"),
        ("Up", "˄"), ("ArrowDown", "↓"), ("Down", "˅"), ("ExpandMore", "˅"), ("Left", "‹"), ("Right", "›"),
        ("Forward", "›"), ("NEXT", "›"), ("External", "↗"), ("EXTERNAL", "↗"), ("OpenInNew", "↗"), ("Link", "↗"),
        ("Search", "⌕"), ("Filter", "⏷"), ("Info", "i"), ("Warning", "!"), ("Alert", "!"), ("Exclamation", "!"),
        ("Error", "!"), ("Question", "?"), ("Help", "?"), ("StarOutline", "☆"), ("Star", "★"), ("Edit", "✎"),
        ("Pen", "✎"), ("Mail", "✉"), ("Email", "✉"), ("Envelope", "✉"), ("Phone", "☏"), ("Settings", "⚙"),
        ("Gear", "⚙"), ("Menu", "☰"), ("Refresh", "↻"), ("Renew", "↻"), ("Copy", "⧉"), ("Eye", "◉"),
        ("Visibility", "◉"), ("Calendar", "▦"), ("Hourglass", "⧗"), ("Clock", "◷"), ("Lock", "⚿"), ("Logout", "⎋"),
    };

    public static MarkupString GetSvg(Icons icon)
    {
        var name = icon.ToString();
        var glyph = Glyphs.FirstOrDefault(g => name.Contains(g.Key, StringComparison.Ordinal)).Glyph
            ?? name[..1].ToUpperInvariant();
        return new MarkupString(
            $"<svg class=\"icon-svg icon-{name.ToLowerInvariant()}\" xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 24 24\" width=\"1em\" height=\"1em\" role=\"img\" aria-label=\"{name}\">" +
            $"<text x=\"12\" y=\"17\" text-anchor=\"middle\" font-size=\"16\" fill=\"currentColor\">{glyph}</text></svg>");
    }
}
