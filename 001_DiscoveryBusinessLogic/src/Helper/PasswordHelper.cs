namespace Discovery.BusinessLogic.Helper;

/// <summary>
/// Password rules: at least MinimumSize characters, one upper-case letter, one digit and one
/// special character (anything that is neither a letter nor a digit).
/// </summary>
public static class PasswordHelper
{
    public const int MinimumSize = 8;

    public static bool HasMinimumSize(string password) => password is not null && password.Length >= MinimumSize;

    public static bool ContainsUpperCase(string password) => password is not null && password.Any(char.IsUpper);

    public static bool ContainsNumber(string password) => password is not null && password.Any(char.IsDigit);

    public static bool ContainsSpecialChar(string password) => password is not null && password.Any(c => !char.IsLetterOrDigit(c) && !char.IsWhiteSpace(c));

    public static bool IsValid(string password)
        => HasMinimumSize(password) && ContainsUpperCase(password) && ContainsNumber(password) && ContainsSpecialChar(password);
}
