/*
 * Decides whether a feature tagged with a BatchSets value may be shown, from configuration and,
 * optionally, the current user's roles. GetBatchNumber reads the "Delivery" setting and turns it
 * into the enabled batch set, falling back to StandBy whenever the setting is missing or
 * malformed. CanDisplayCode lets users holding a configured release-candidate role through first.
 * Otherwise the feature's value must cover at least one AllowedBatches entry and share at least
 * one bit with the configured set.
 */
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Configuration;

namespace Discovery.BusinessLogic.Helper;

public static class DeliveryHelper
{
    /// <summary>
    /// When the second part of the Delivery setting equals this exact string, GetBatchNumber
    /// returns BatchSets.All instead of parsing a number.
    /// </summary>
    public const string DevelopmentBatchNumber = "78363B3F-E30C-491A-9DC4-1CBD114F801B";
    public const BatchSets DefaultBatchNumber = BatchSets.StandBy;

    /// <summary>
    /// CanDisplayCode rejects a batch unless it contains every bit of at least one of these
    /// entries; the loop stops at the first match, so order does not change the result.
    /// </summary>
    private static readonly BatchSets[] AllowedBatches =
    {
        BatchSets.DO_NOT_USE_01,
        BatchSets.DO_NOT_USE_02,
        BatchSets.DO_NOT_USE_03,
        BatchSets.DO_NOT_USE_04,
        BatchSets.DO_NOT_USE_05,
        BatchSets.DO_NOT_USE_06,
        BatchSets.DO_NOT_USE_07,
        BatchSets.DO_NOT_USE_08,
        BatchSets.CustomerManagement,
        BatchSets.CustomerManagement2,
        BatchSets.MyStatistics,
        BatchSets.InternationalSaasDemo,
        BatchSets.JeDeclare,
        BatchSets.CodeOfTheDay,
        BatchSets.HelpCenter,
        BatchSets.Activation,
        BatchSets.CustomerTags,
        BatchSets.ProspectLeadsPrivivan,
        BatchSets.ProspectTrialVersion,
        BatchSets.Quotation,
        BatchSets.QuotationRequest,
        BatchSets.Orders,
        BatchSets.SoftwaresUpload,
        BatchSets.PaymentMode,
        BatchSets.DoceboElearning,
        BatchSets.RetailerWebinars,
        BatchSets.TicketsRequest,
        BatchSets.PrescriberAssistance,
        BatchSets.Digicompta,
        BatchSets.FREE_TO_USE_15,
        BatchSets.SoftwareDatas,
        BatchSets.ProfileNextGen,
        BatchSets.ActivationWizard,
        BatchSets.FREE_TO_USE_16,
        BatchSets.FREE_TO_USE_17,
        BatchSets.Challenges,
        BatchSets.TrainingCatalog,
        BatchSets.FREE_TO_USE_18,
        BatchSets.ClientQuotation,
        BatchSets.MigrationTools,
        BatchSets.ClientDigitalTraining,
        BatchSets.ClientWebinars,
        BatchSets.FREE_TO_USE_19,
        BatchSets.ClientNews,
        BatchSets.FREE_TO_USE_20,
        BatchSets.SaasFolderNameUpdate,
        BatchSets.RessourcesContact,
        BatchSets.CmsArticles,
        BatchSets.Amplify,
        BatchSets.FREE_TO_USE_03,
        BatchSets.FREE_TO_USE_04,
        BatchSets.FREE_TO_USE_05,
        BatchSets.FREE_TO_USE_11,
        BatchSets.FREE_TO_USE_06,
        BatchSets.FREE_TO_USE_07,
        BatchSets.FREE_TO_USE_08,
        BatchSets.PrivivanCatalog,
        BatchSets.BlogLink,
        BatchSets.ExpertSolutions


    };

    /// <summary>
    /// Expects the setting as two parts joined by one underscore and ignores the first part; for
    /// example "X_6" gives (BatchSets)6, while "a_b_c", an empty value or a missing key all give
    /// StandBy.
    /// </summary>
    public static BatchSets GetBatchNumber(IConfiguration configuration)
    {
        var batch = configuration["Delivery"];
        if (string.IsNullOrEmpty(batch))
            return BatchSets.StandBy;

        // Exactly two parts are required, so a second underscore anywhere in the value makes the
        // whole setting fall back to StandBy.
        var splittedBatch = batch.Split('_');
        if (splittedBatch.Length != 2)
            return BatchSets.StandBy;

        if (splittedBatch[1] == DevelopmentBatchNumber)
            return BatchSets.All;

        // TryParse fails on letters, a minus sign or anything above ulong's maximum, and each of
        // these falls back to StandBy.
        if (!ulong.TryParse(splittedBatch[1], out var parsedValue))
            return BatchSets.StandBy;

        // The cast is not checked against named members, so any combination of bits in the number
        // passes through as an enabled set.
        return (BatchSets)parsedValue;
    }

    /// <summary>
    /// Role holders skip both later checks; everyone else passes only if the batch is listed in
    /// AllowedBatches and overlaps the configured Delivery set.
    /// </summary>
    public static bool CanDisplayCode(BatchSets batchNumber, IConfiguration configuration, AuthenticationState? releaseCandidateAuthorization = null)
    {
        // if Release Candidate : return true if the current user have the correct role
        if (releaseCandidateAuthorization is not null)
        {
            // The setting is a comma-separated role list; empty entries are dropped and each name
            // is trimmed before IsInRole, so a missing setting grants nobody and control falls
            // through.
            var authorizedRoles = (configuration["ReleaseCandidateRoles"] ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries);
            if (authorizedRoles.Any(rcRole => releaseCandidateAuthorization.User.IsInRole(rcRole.Trim())))
            {
                return true;
            }
        }

        var allowedFlag = false;
        foreach (var allowedValue in AllowedBatches)
        {
            if (CheckAllowedBatch(allowedValue, batchNumber))
            {
                allowedFlag = true;
                break;
            }
        }

        if (!allowedFlag)
            return false;

        // Overlap is enough: with a configured value of 6 and batchNumber 4, 6 & 4 = 4 and the
        // code is shown, while batchNumber 1 gives 0 and is hidden.
        var authorizedBatch = GetBatchNumber(configuration);
        return CheckMultipleBatch(authorizedBatch, batchNumber);
    }

    /// <summary>
    /// True only when flag holds every bit of allowedValue: allowedValue 4 with flag 6 gives 6
    /// &amp; 4 = 4 (true), and flag 2 gives 0 (false).
    /// </summary>
    private static bool CheckAllowedBatch(BatchSets allowedValue, BatchSets flag)
    {
        return (flag & allowedValue) == allowedValue;
    }

    private static bool CheckMultipleBatch(BatchSets authorizedBatch, BatchSets currentBatch)
    {
        return (authorizedBatch & currentBatch) != 0;
    }
}
