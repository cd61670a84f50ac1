/*
 * Marks a model that carries a readable and writable current email string.
 */
namespace Discovery.BusinessLogic.Models
{
    public interface IUpdateModel
    {
        string ActualEmail { get; set; }
    }
}
