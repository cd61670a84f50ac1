using Discovery.BusinessLogic.Models;

namespace Discovery.BusinessLogic.Services;

/// <summary>
/// Contract for reading the software and services of an account.
/// </summary>
public interface ISoftwaresAndServicesService
{
    /// <summary>
    /// Retourne les informations des services et des logiciels
    /// </summary>
    /// <param name="customerPcfCode"></param>
    /// <returns></returns>
    Task<IEnumerable<SoftwaresAndServicesModel>> GetAsync(string customerPcfCode = null);
}
