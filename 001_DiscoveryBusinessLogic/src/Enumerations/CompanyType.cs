namespace Discovery.BusinessLogic.Enumerations;

/// <summary>
/// NoSet is 0, so it is the default value of an unset field.
/// </summary>
public enum CompanyType
{
    NoSet,
    Enterprise,
    Association,

    // The company-name form reads the unset value under this name.
    NotDefined = NoSet
}
