/*
 * Declares one asynchronous call that updates a company name and returns an integer status.
 */
using Discovery.BusinessLogic.Models;

namespace Discovery.BusinessLogic.Services
{
    public interface ICompanyService
    {
        Task<int> UpdateCompanyName(CompanyNameModel companyNameModel);
    }
}
