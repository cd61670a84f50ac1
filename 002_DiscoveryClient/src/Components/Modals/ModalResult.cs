using Discovery.BusinessLogic.Services;

namespace Discovery.Client.Components.Modals;

/// <summary>
/// Represent the result that will be sent when a modal get closed.
/// </summary>
/// <typeparam name="T">Type of the result.</typeparam>
public class ModalResult<T> : IModalResult
{
    /// <summary>
    /// Returned state by the current modal.
    /// </summary>
    public object State => TypedState;

    /// <summary>
    /// Returned state by the current modal with it's type.
    /// </summary>
    public T TypedState { get; set; }
}

/// <summary>
/// Represents a modal result witch a <see cref="bool"/> state.
/// </summary>
public class ModalBoolResult : ModalResult<bool>
{
    /// <summary>
    /// Create a modal with boolean result.
    /// </summary>
    /// <param name="value">True if positive result, false otherwise.</param>
    public ModalBoolResult(bool value)
    {
        // The value is fixed at construction, but TypedState stays settable, so State reflects any
        // later change.
        TypedState = value;
    }

    /// <summary>
    /// Implicitly convert the <see cref="ModalBoolResult"/> to a boolean.
    /// </summary>
    /// <param name="result">Modal result to convert.</param>
    public static implicit operator bool(ModalBoolResult result) => result.TypedState;

    /// <summary>
    /// Boolean state of the result.
    /// </summary>
    public bool Value => TypedState;
}

/// <summary>
/// Represent a modal result with <see cref="DataResult"/> state.
/// </summary>
public class ModalDataResult : ModalResult<DataResult>
{
    /// <summary>
    /// Create a modal with a <see cref="DataResult"/> state.
    /// </summary>
    /// <param name="result">State of the result.</param>
    public ModalDataResult(DataResult result)
    {
        // The result is stored as given, so a null DataResult gives a null State.
        TypedState = result;
    }
}

/// <summary>
/// Represents the result of a file save operation.
/// </summary>
public class DataResult
{
    /// <summary>
    /// HTTP response from server when a file is sent.
    /// </summary>
    public int StatusCode { get; set; }
    
    /// <summary>
    /// Message from the server which contains useful information.
    /// </summary>
    public string MessageError { get; set; }

    /// <summary>
    /// Determine if the file is correctly sent to the server.
    /// <para>This value represents a calculated state based on the return of the sever.</para>
    /// </summary>
    public bool? IsSuccess { get; set; }
}
