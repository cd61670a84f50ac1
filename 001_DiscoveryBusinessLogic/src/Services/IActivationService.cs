/*
 * Activation contract: get a code for a licence number, activate from a DTO, and send an
 * activation email. Activate and the email send both return tuples led by an int.
 */
using Discovery.Dto.Activation;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Discovery.BusinessLogic.Services;

public interface IActivationService
{
    Task<string> GetActivationCode(int licence);

    Task<(int, List<ActivationReturnDtoError>, ActivationReturnDtoRetour)> Activate(ActivationDto dto);

    Task<(int, bool)> SendActivationEmailAsync(ActivationSendEmailDto dto);
}
