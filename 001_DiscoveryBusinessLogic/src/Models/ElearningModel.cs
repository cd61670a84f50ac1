namespace Discovery.BusinessLogic.Models;

/// <summary>
/// One page of the account's e-learning courses; TotalItems counts them all.
/// AvailablePremiumCourse counts the premium courses still available and WithoutContact the
/// courses not assigned to a contact yet.
/// </summary>
public class ElearningModel
{
    public int TotalItems { get; set; }
    public int AvailablePremiumCourse { get; set; }
    public int WithoutContact { get; set; }
    public List<TrainingCourseModel> TrainingCourses { get; set; } = new();
}
