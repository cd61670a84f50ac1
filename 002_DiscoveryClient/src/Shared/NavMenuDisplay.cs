namespace Discovery.Client.Shared
{
    /// <summary>
    /// How a NavMenuMobile panel is shown: the slide-in menu, or a full-screen page.
    /// </summary>
    public enum NavMenuDisplay
    {
        Default,
        Fullscreen
    }
}
