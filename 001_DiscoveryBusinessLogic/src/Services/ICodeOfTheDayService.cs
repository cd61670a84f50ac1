using Discovery.BusinessLogic.Models;
using Privivan.Common.Paginate;

namespace Discovery.BusinessLogic.Services;

/// <summary>
/// Contract for the code-of-the-day screens: searching licences, listing reasons and producing the
/// code.
/// </summary>
public interface ICodeOfTheDayService
{
    /// <summary>
    /// Paged by skip and take rather than by PaginateQuery, so callers pass offsets directly.
    /// </summary>
    Task<PaginatedResponse<CodeOfTheDayLicenseModel>> GetLicencesAsync(string search, int skip, int take);

    /// <summary>
    /// Retourne la liste des albleaux pour un logiciel
    /// </summary>
    /// <param name="artProduct"></param>
    /// <param name="functionalLevelCode"></param>
    /// <param name="majorVersion"></param>
    /// <returns></returns>
    Task<List<CodeOfTheDayActionModel>> GetReasonsAsync(string artProduct, string? functionalLevelCode, int? majorVersion);
    
    /// <summary>
    /// Retourne le code pour un daymode
    /// </summary>
    /// <param name="codeOfTheDayRequestModel"></param>
    /// <returns></returns>
    Task<string> GetCodeAsync(CodeOfTheDayRequestModel codeOfTheDayRequestModel);
}
