/*
 * User identity contract: profile fields, an AuthenticationChanged event that returns a task, and
 * SetupAsync together with SetupTask and WaitUserTokenInfo, tasks that callers can await.
 */
using System.Security.Claims;
using System.Threading.Tasks;

namespace Discovery.BusinessLogic.Services;

public interface IAuthenticationService
{
    event Func<Task> AuthenticationChanged;
    Task SetupTask { get; }
    bool IsAuthenticated { get; }
    string PcfCode { get; }
    string Email { get; }
    string FirstName { get; }
    string LastName { get; }
    int ContactId { get; }
    string Profile { get; }
    string[] AllProfiles { get; }
    string UserId { get; }
    Task WaitUserTokenInfo { get; }

    Task SetupAsync();
}
