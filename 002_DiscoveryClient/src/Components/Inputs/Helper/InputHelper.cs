/*
 * Builds element ids: the name alone, or name_suffix, e.g. "Email_2".
 */
namespace Discovery.Client.Components.Inputs.Helper;

public static class InputHelper
{
    public static string CreateId(string name,string? suffix = null)
    {
        return string.IsNullOrEmpty(suffix) ? name : $"{name}_{suffix}";
    }
}
