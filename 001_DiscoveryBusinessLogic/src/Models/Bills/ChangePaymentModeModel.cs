/*
 * Form data for changing a payment mode, combining the current user's identity with a phone number
 * that must be present and in international format.
 */
using Discovery.BusinessLogic.Attributes;

namespace Discovery.BusinessLogic.Models.Bills;

public class ChangePaymentModeModel
{
    private const string ResourceQualifiedName = "Discovery.Client.Components.PaymentModes.ChangePaymentModeModule";

    public bool IsAdmin { get; set; }
    public string? PcfCode { get; set; }

    [LocalizedRequired("FieldPhoneRequired", ResourceQualifiedName)]
    [LocalizedInternationalPhone("FieldPhoneInvalid", ResourceQualifiedName)]
    public string? Phone { get; set; }

    public string? UserEmail { get; set; }
    public string? UserFirstName { get; set; }
    public string? UserLastName { get; set; }
}
