using Discovery.BusinessLogic.Models;
using Privivan.Authentification.Dtos;

namespace Discovery.BusinessLogic.Extensions.MapperExtensions;

/// <summary>
/// Builds the password change body from the password form.
/// </summary>
public static class PasswordMapperExtension
{
    /// <summary>
    /// The confirmation is only checked by the form and is not sent.
    /// </summary>
    public static UpdatePasswordDto? ConvertToPasswordDto(this PasswordModel? model)
    {
        return model is null
            ? null
            : new UpdatePasswordDto
            {
                ActualPassword = model.ActualPassword,
                Password = model.Password
            };
    }
}
