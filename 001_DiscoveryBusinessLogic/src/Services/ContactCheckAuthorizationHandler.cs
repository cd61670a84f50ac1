/*
 * Authorizes access to a contact by taking the contact id from the last URL segment, or the
 * signed-in user's own id when none is usable. It then requires that the user is that contact or
 * an admin, and that the contact's PCF code matches the user service's. Any failure or exception
 * fails the requirement.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace Discovery.BusinessLogic.Services;

public class ContactCheckAuthorizationHandler : AuthorizationHandler<ContactCheckAuthorizationRequirement>
{
    private readonly NavigationManager _navigationManager;
    private readonly IUserService _userService;
    private readonly ILoginService _loginService;
    private readonly IAuthenticationService _authenticationService;

    public ContactCheckAuthorizationHandler(NavigationManager navigationManager, IUserService userService,
        ILoginService loginService, IAuthenticationService authenticationService)
    {
        _navigationManager = navigationManager;
        _userService = userService;
        _loginService = loginService;
        _authenticationService = authenticationService;
    }

    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context,
        ContactCheckAuthorizationRequirement requirement)
    {
        try
        {
            // Both waits finish before AuthentifiedUser and PcfCode are read.
            await _authenticationService.WaitUserTokenInfo;
            await _userService.WaitTiersLoadedTask;
            // For example, ".../contacts/42" yields 42, while a trailing slash yields an empty
            // segment, so non-numeric, empty or zero segments fall back to the user's own contact
            // id.
            var workingUriStr = _navigationManager.Uri.Split('/').LastOrDefault();
            if (string.IsNullOrWhiteSpace(workingUriStr) || !int.TryParse(workingUriStr, out int contactId) ||
                contactId == 0)
            {
                contactId = _userService.AuthentifiedUser.ContactId;
            }

            if (!_userService.IsAuthentifiedUser(contactId) &&
                !_userService.IsAdminAuthentifiedUser(_userService.AuthentifiedUser.ContactId))
            {
                context.Fail();
                return;
            }

            // An empty or missing code fails, so two empty codes never count as a match.
            var adhUserPcfCode = await _loginService.GetUserPcfCodeByContactId(contactId);
            if (string.IsNullOrEmpty(adhUserPcfCode))
            {
                context.Fail();
                return;
            }

            if (adhUserPcfCode != _userService.PcfCode)
            {
                context.Fail();
                return;
            }

            context.Succeed(requirement);
        }
        catch
        {
            context.Fail();
        }
    }
}
