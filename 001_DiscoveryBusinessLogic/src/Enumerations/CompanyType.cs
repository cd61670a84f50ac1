namespace Discovery.BusinessLogic.Enumerations;

/// <summary>
/// NoSet is 0, so it is the default value of an unset field.
/// </summary>
public enum CompanyType
{
    NoSet,
    Enterprise,
    Association
}
