namespace Discovery.BusinessLogic.Services;

/// <summary>
/// An error reported through IErrorsService; ErrorReturn adds a title.
/// </summary>
public interface IErrorReturn
{
    bool HasErrors { get; set; }

    string ErrorMessage { get; set; }
}
