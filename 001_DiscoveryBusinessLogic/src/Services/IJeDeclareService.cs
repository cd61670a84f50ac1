/*
 * Declares the JeDeclare account calls: checking for the service, reading the account, creating
 * one, which returns an integer and a string, and sending the account-created email.
 */
using Discovery.BusinessLogic.Models;

namespace Discovery.BusinessLogic.Services;

public interface IJeDeclareService
{
    Task<bool> HasServiceAsync();
    Task<JeDeclareAccountModel> GetAccountAsync();
    Task<(int, string)> CreateAccountAsync(JeDeclareCreateAccountModel model);
    Task SendAccountCreatedEmailAsync();
}
