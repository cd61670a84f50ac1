/*
 * Keeps the base maximum-length check, which lets null pass, and replaces its message with a
 * localized one that ignores the field name.
 */
using Discovery.BusinessLogic.Helper;
using System.ComponentModel.DataAnnotations;

namespace Discovery.BusinessLogic.Attributes
{
    public class LocalizedMaxLengthAttribute : MaxLengthAttribute
    {
        private readonly string _errorMessageKey;
        private readonly string _resourceQualifiedName;

        public LocalizedMaxLengthAttribute(string errorMessageKey, string resourceQualifiedName, int maxLength)
            : base(maxLength)
        {
            LocalizedAttributeHelper.HandleInParameters(errorMessageKey, resourceQualifiedName, out _errorMessageKey, out _resourceQualifiedName);
            // Zero and negative limits are refused, including -1, which the base class would
            // otherwise read as the largest allowed length.
            if (maxLength <= 0)
                throw new ArgumentException("La taille du champ doit être supérieur à 0");
        }

        public override string FormatErrorMessage(string name)
        {
            return StringLocalizerProvider.GetTranslation(_errorMessageKey, _resourceQualifiedName);
        }
    }
}
