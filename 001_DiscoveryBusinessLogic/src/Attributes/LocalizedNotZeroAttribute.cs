/*
 * Accepts only a boxed int that is not zero, and reports failure with a localized message that
 * ignores the field name.
 */
using Discovery.BusinessLogic.Helper;
using System.ComponentModel.DataAnnotations;

namespace Discovery.BusinessLogic.Attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class LocalizedNotZeroAttribute : ValidationAttribute
    {
        private readonly string _errorMessageKey;
        private readonly string _resourceQualifiedName;

        public LocalizedNotZeroAttribute(string errorMessageKey, string resourceQualifiedName)
        {
            LocalizedAttributeHelper.HandleInParameters(errorMessageKey, resourceQualifiedName, out _errorMessageKey, out _resourceQualifiedName);
        }

        public override string FormatErrorMessage(string name)
        {
            return StringLocalizerProvider.GetTranslation(_errorMessageKey, _resourceQualifiedName);
        }

        public override bool IsValid(object value)
        {
            int unboxedValue;
            // Only an exact boxed int passes this type test, so null, long, short and numeric
            // strings all fail. A nullable int that has a value boxes as an int and is checked
            // normally.
            if (value is int)
            {
                unboxedValue = (int)value;
            }
            else
            {
                return false;
            }
            // For example, 5 and -3 pass while 0 fails.
            return unboxedValue != 0;
        }
    }
}
