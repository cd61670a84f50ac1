/*
 * Holds a collaborator's name; FullName joins both parts with one space.
 */
namespace Discovery.BusinessLogic.Models.ConsoleSaas.CollabDetails
{
    public class CollabDetailsModel
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string FullName { get { return FirstName + " " + LastName; } }
    }
}
