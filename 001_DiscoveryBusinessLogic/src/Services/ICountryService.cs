/*
 * Declares one asynchronous call that returns the list of countries as PaysModel items.
 */
using Discovery.BusinessLogic.Models;

namespace Discovery.BusinessLogic.Services;

public interface ICountryService
{
    Task<IEnumerable<PaysModel>> Get();
}
