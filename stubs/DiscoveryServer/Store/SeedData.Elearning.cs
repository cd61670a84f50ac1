// Stand-in for the web API's data: the e-learning courses bought by the tiers, and the enrolments asked for.
using Discovery.Dto.Elearning;

namespace DiscoveryServer.Store;

public partial class SeedData
{
    public List<StoredTrainingCourse> TrainingCourses { get; set; } = new();
    public List<StoredEnrollment> ElearningEnrollments { get; set; } = new();
}

/// <summary>A course of a tier; Course.ContactId 0 until a user of the tier is assigned. AssignedThrough: "v1" or "v2".</summary>
public class StoredTrainingCourse
{
    public string PcfCode { get; set; } = "";
    public string? AssignedThrough { get; set; }
    public string? AssignedBy { get; set; }
    public TrainingCourseDto Course { get; set; } = new();
}

/// <summary>An enrolment the e-learning platform was asked for, and the link handed back.</summary>
public class StoredEnrollment
{
    public ElearningEnrollmentDto Enrollment { get; set; } = new();
    public string Link { get; set; } = "";
}
