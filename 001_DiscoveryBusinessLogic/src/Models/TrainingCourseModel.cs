namespace Discovery.BusinessLogic.Models;

/// <summary>
/// An e-learning course bought by the account, with its validity and the contact it is assigned
/// to (ContactId 0 when nobody is assigned yet).
/// </summary>
public class TrainingCourseModel
{
    public int TierServiceId { get; set; }
    public string? ArtFormParcoursId { get; set; }
    public string? ArticleLabel { get; set; }
    public DateTime ValidityStartDate { get; set; }
    public DateTime ValidityEndDate { get; set; }
    public int ContactId { get; set; }
    public string? ContactFullName { get; set; }
}
