namespace Discovery.Client.Components.Youtube;

/// <summary>
/// Player states as the YouTube IFrame player reports them to OnPlayerEvent.
/// </summary>
public enum YoutubePlayerState
{
    Unstarted = -1,
    Ended = 0,
    Playing = 1,
    Paused = 2,
    Buffering = 3,
    VideoCued = 5
}
