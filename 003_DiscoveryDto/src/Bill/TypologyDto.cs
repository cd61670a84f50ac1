namespace Discovery.Dto.Bill;

/// <summary>
/// What a bill or a credit is about.
/// </summary>
public enum TypologyDto
{
    Subscription,
    Licence,
    Service,
    Training,
    Other
}
