namespace Discovery.BusinessLogic.Models;

/// <summary>
/// The article (software) a licence is for. No caller reads its fields yet, so it carries none.
/// </summary>
public class ArticleModel
{
}
