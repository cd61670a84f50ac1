// Stand-in for the web API's database: a tier's e-learning courses and their assignment to its users.
using Discovery.Dto.Elearning;

namespace DiscoveryServer.Store;

public partial class DataStore
{
    /// <summary>Copies of the tier's courses, each with the name of its assigned user (call under Sync).</summary>
    public List<TrainingCourseDto> CoursesOf(string pcfCode) => Data.TrainingCourses
        .Where(c => string.Equals(c.PcfCode, pcfCode, StringComparison.OrdinalIgnoreCase))
        .Select(c => Copy(c.Course))
        .Select(c => { c.ContactFullName = FindUserByContactId(c.ContactId) is { } user ? $"{user.User.FirstName} {user.User.LastName}" : null; return c; })
        .ToList();

    /// <summary>
    /// Assigns the tier's course to one of its contacts (call under Sync): 404 for an unknown course,
    /// 400 for a contact who is no user of the tier, 410 for an expired course, 409 when it is already assigned.
    /// </summary>
    public int AssignCourse(ElearningAssignementDto dto, string variant, string? by)
    {
        var course = Data.TrainingCourses.FirstOrDefault(c => string.Equals(c.PcfCode, dto.PcfCode, StringComparison.OrdinalIgnoreCase)
            && c.Course.TierServiceId == dto.TierServiceId && c.Course.ArtFormParcoursId == dto.ArtFormParcoursId);
        if (course is null)
        {
            return StatusCodes.Status404NotFound;
        }

        if (!string.Equals(FindUserByContactId(dto.ContactId)?.User.PcfCode, dto.PcfCode, StringComparison.OrdinalIgnoreCase))
        {
            return StatusCodes.Status400BadRequest;
        }

        if (course.Course.ValidityEndDate.Date < DateTime.Today)
        {
            return StatusCodes.Status410Gone;
        }

        if (course.Course.ContactId != 0)
        {
            return StatusCodes.Status409Conflict;
        }

        course.Course.ContactId = dto.ContactId;
        (course.AssignedThrough, course.AssignedBy) = (variant, by);
        return StatusCodes.Status200OK;
    }
}
