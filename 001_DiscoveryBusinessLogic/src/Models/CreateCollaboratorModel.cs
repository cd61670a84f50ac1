namespace Discovery.BusinessLogic.Models;

/// <summary>
/// A collaborator created or assigned from the SaaS console. No caller reads its fields yet, so
/// it carries none.
/// </summary>
public class CreateCollaboratorModel
{
}
