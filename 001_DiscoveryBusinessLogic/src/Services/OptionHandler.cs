/*
 * Shared settings for both handler kinds: by default a matching handler raises the generic error
 * with no message parameters, so a handler that sets no keys still shows a message.
 */
using System;

namespace Discovery.BusinessLogic.Services;

public abstract class OptionHandler
{
    public bool RaiseErrorMessage { get; set; } = true;

    public string ErrorTitleResourceKey { get; set; } = "UndefinedErrorTitle";

    public string ErrorMessageResourceKey { get; set; } = "UndefinedError";

    public string[] ErrorMessageResourceParams { get; set; } = Array.Empty<string>();
}
