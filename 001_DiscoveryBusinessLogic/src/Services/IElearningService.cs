/*
 * Declares the e-learning calls: reading a client's e-learning data by pcf code with pagination
 * and cancellation, saving an assignment, and enrolling in a learning plan by its id.
 */
using Discovery.BusinessLogic.Models;
using Privivan.Common.Paginate;

namespace Discovery.BusinessLogic.Services;

public interface IElearningService
{
    Task<ElearningModel> GetElearningAsync(string pcfCode, PaginateQuery paginateQuery,
        CancellationToken cancellationToken);

    Task<bool> SaveAssignementAsync(ElearningAssignementModel model);
    Task<string> SaveEnrollmentAsync(string learningPlanId);
}
