/*
 * Static checks that decide whether a user's stored data allows subscribing through postal mail,
 * phone or SMS. A null input always gives false.
 */
using Discovery.BusinessLogic.Models;
using SubscriptionsDtos;

namespace Discovery.BusinessLogic.Services;

public static class SubscriptionRules
{ 
    public static bool CanSubscribeToMailContact(AddressModel? address)
    {
        if (address is null)
        {
            return false;
        }

        // All four fields are required: street, postcode, city and country code.
        return !string.IsNullOrEmpty(address.AdrRue) &&
               !string.IsNullOrEmpty(address.AdrCp) &&
               !string.IsNullOrEmpty(address.AdrVille) &&
               !string.IsNullOrEmpty(address.PayCode);
    }

    public static bool CanSubscribeToPhoneContact(UserModel userModel)
    {
        if (userModel is null)
        {
            return false;
        }

        // Either number is enough for phone contact.
        return !string.IsNullOrEmpty(userModel.ProfessionalPhoneNumber) ||
               !string.IsNullOrEmpty(userModel.CellPhoneNumber);
    }

    public static bool CanSubscribeToSmsContact(UserModel userModel)
    {
        if(userModel is null)
        {
            return false;
        }
       
        // Only the cell phone number qualifies for SMS. A professional number alone gives false.
        return !string.IsNullOrEmpty(userModel.CellPhoneNumber);
    }
}
