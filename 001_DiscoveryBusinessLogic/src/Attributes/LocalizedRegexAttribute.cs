/*
 * Wraps the standard regular-expression attribute with a localized message that ignores the field
 * name.
 */
using Discovery.BusinessLogic.Helper;
using System.ComponentModel.DataAnnotations;

namespace Discovery.BusinessLogic.Attributes
{
    public class LocalizedRegexAttribute : RegularExpressionAttribute
    {
        private readonly string _errorMessageKey;
        private readonly string _resourceQualifiedName;

        public LocalizedRegexAttribute(string pattern, string errorMessageKey, string resourceQualifiedName)
            : base(pattern)
        {
            LocalizedAttributeHelper.HandleInParameters(errorMessageKey, resourceQualifiedName, out _errorMessageKey, out _resourceQualifiedName);

        }

        public override string FormatErrorMessage(string name)
        {
            return StringLocalizerProvider.GetTranslation(_errorMessageKey, _resourceQualifiedName);
        }

        public override bool IsValid(object value)
        {
             // Base behaviour is kept: null and empty strings pass, and the pattern must match the
             // whole value rather than just part of it.
             return  base.IsValid(value);
        }
    }
}
