/*
 * Validates a phone string by letting PhoneService derive a country code from the number and then
 * checking the number against that code. Failures show a localized message that ignores the field
 * name.
 */
using Discovery.BusinessLogic.Services.PhoneService;
using System.ComponentModel.DataAnnotations;
using Discovery.BusinessLogic.Helper;

namespace Discovery.BusinessLogic.Attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class LocalizedInternationalPhoneAttribute : DataTypeAttribute
    {
        private readonly string _errorMessageKey;
        private readonly string _resourceQualifiedName;

        public LocalizedInternationalPhoneAttribute(string errorMessageKey, string resourceQualifiedName)
            : base(DataType.PhoneNumber)
        {
            LocalizedAttributeHelper.HandleInParameters(errorMessageKey, resourceQualifiedName, out _errorMessageKey, out _resourceQualifiedName);
        }

        public override bool IsValid(object value)
        {
            // Null and non-string values fail without reaching the service.
            if (value is not string phone)
            {
                return false;
            }

            // A new service instance is created on each call. The attribute holds only its
            // readonly message fields between validations.
            var phoneService = new PhoneService();

            var countryCode = phoneService.GetCountryCode(phone);

            return phoneService.IsValid(phone, countryCode);
        }

        public override string FormatErrorMessage(string name)
        {
            return StringLocalizerProvider.GetTranslation(_errorMessageKey, _resourceQualifiedName);
        }
    }
}
