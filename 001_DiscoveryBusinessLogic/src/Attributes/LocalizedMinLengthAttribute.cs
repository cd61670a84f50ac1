/*
 * Keeps the base minimum-length check, under which null passes, and replaces its message with a
 * localized one that ignores the field name.
 */
using Discovery.BusinessLogic.Helper;
using System.ComponentModel.DataAnnotations;

namespace Discovery.BusinessLogic.Attributes
{
    public class LocalizedMinLengthAttribute : MinLengthAttribute
    {
        private readonly string _errorMessageKey;
        private readonly string _resourceQualifiedName;

        public LocalizedMinLengthAttribute(string errorMessageKey, string resourceQualifiedName, int minLength)
            : base(minLength)
        {
            LocalizedAttributeHelper.HandleInParameters(errorMessageKey, resourceQualifiedName, out _errorMessageKey, out _resourceQualifiedName);
            // Zero and negative minimums are refused at construction, so every instance requires
            // at least one character or element whenever a value is present.
            if (minLength <= 0)
                throw new ArgumentException("La taille du champ doit être supérieur à 0");
        }

        public override string FormatErrorMessage(string name)
        {
            return StringLocalizerProvider.GetTranslation(_errorMessageKey, _resourceQualifiedName);
        }
    }
}
