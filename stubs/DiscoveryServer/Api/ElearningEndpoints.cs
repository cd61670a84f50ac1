// Stand-in for the web API and the e-learning platform: a tier's courses, the assignment of a course to one of
// its users (api/v1/Elearning, and api/v2/Elearning when the client's batch holds DoceboElearning) and the
// enrolment that hands back the course's link, read by ElearningService.
using Discovery.Dto.Elearning;
using DiscoveryServer.Store;
using Microsoft.AspNetCore.Authentication.JwtBearer;

namespace DiscoveryServer.Api;

public static class ElearningEndpoints
{
    public static void MapElearning(this RouteGroupBuilder api, IEndpointRouteBuilder app)
    {
        // The tier's own users only; the counts are of the courses still valid.
        api.MapGet("/Elearning/{pcfCode}", (string pcfCode, HttpRequest request, DataStore store) =>
        {
            lock (store.Sync)
            {
                if (!string.Equals(store.CurrentUser(request.HttpContext)?.User.PcfCode, pcfCode, StringComparison.OrdinalIgnoreCase))
                {
                    return Results.Forbid();
                }

                var courses = store.CoursesOf(pcfCode);
                var valid = courses.Where(c => c.ValidityEndDate.Date >= DateTime.Today).ToList();
                var page = request.Paginate(courses);
                return Results.Ok(new ElearningDto
                {
                    TotalItems = page.TotalItems,
                    AvailablePremiumCourse = valid.Count,
                    WithoutContact = valid.Count(c => c.ContactId == 0),
                    TrainingCourses = page.Datas.ToList(),
                });
            }
        });

        // The platform's link for a course assigned to the signed-in user; 404 for any other.
        api.MapPost("/Elearning/enrollment", (ElearningEnrollmentDto dto, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                var user = store.CurrentUser(context);
                var course = user is null ? null : store.CoursesOf(user.User.PcfCode!).FirstOrDefault(c =>
                    c.ArtFormParcoursId == dto.LearningPlanId.ToString() && c.ContactId == user.User.ContactId && c.ValidityEndDate.Date >= DateTime.Today);
                if (course is null || dto.ReferenceId != user!.User.ContactId.ToString())
                {
                    return Results.NotFound();
                }

                var link = $"https://learning.example.com/learningplan/{dto.LearningPlanId}?user={Uri.EscapeDataString(user.User.Email!)}";
                store.Data.ElearningEnrollments.Add(new StoredEnrollment { Enrollment = dto, Link = link });
                return Results.Ok(link);
            }
        });

        api.MapPost("/Elearning", (ElearningAssignementDto dto, HttpContext context, DataStore store) => Assign(dto, "v1", context, store));
        app.MapGroup("/api/v2")
            .RequireAuthorization(policy => policy.AddAuthenticationSchemes(JwtBearerDefaults.AuthenticationScheme).RequireAuthenticatedUser())
            .MapPost("/Elearning", (ElearningAssignementDto dto, HttpContext context, DataStore store) => Assign(dto, "v2", context, store));
    }

    /// <summary>A user of the tier assigns one of its courses (403 for another tier).</summary>
    private static IResult Assign(ElearningAssignementDto dto, string variant, HttpContext context, DataStore store)
    {
        lock (store.Sync)
        {
            var user = store.CurrentUser(context);
            if (user is null || !string.Equals(user.User.PcfCode, dto.PcfCode, StringComparison.OrdinalIgnoreCase))
            {
                return Results.Forbid();
            }

            return Results.StatusCode(store.AssignCourse(dto, variant, user.User.Email));
        }
    }
}
