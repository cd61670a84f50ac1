/*
 * Four steps valued 0 to 3: licence, reason, time limit and key.
 */
namespace Discovery.BusinessLogic.Enumerations
{
	public enum CodeOfTheDayStep
	{
		Licence,
		Reason,
		TimeLimit,
		Key
	}
}
