/*
 * Holds a transfer's state and byte count and pushes each change to subscribers: setting State
 * raises StateChange, setting Uploaded raises UploadChange, and OnProgress sets both in that
 * order.
 */
namespace Discovery.BusinessLogic.Services;

public class Downloader
{
    private long _uploaded;
    public event Func<long, Task>? UploadChange;
    private DownloadState _state;

    public DownloadState State
    {
        get => _state; 
        set
        {
            _state = value;
            if (StateChange != null)
            {
                StateChange(_state);
            }
        }
    }

    public long Uploaded
    {
        get => _uploaded; 
        set
        {
            _uploaded = value;
            if (UploadChange != null)
            {
                UploadChange(_uploaded);
            }
        }
    }

    public event Func<DownloadState, Task> StateChange;
    public void ChangeState(DownloadState state)
    {
        State = state;
    }

    public Task OnProgress(ulong currentBytes, ulong a)
    {
        // Each progress report raises StateChange again, even when the state is already Uploading.
        ChangeState(DownloadState.Uploading);
        Uploaded = (long)currentBytes;
        return Task.CompletedTask;
    }
}
