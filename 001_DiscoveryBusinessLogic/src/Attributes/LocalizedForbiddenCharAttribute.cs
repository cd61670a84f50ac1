/*
 * Fails a string that contains any of the characters given to the constructor, with a localized
 * message whose form depends on how many characters are forbidden. With one forbidden character,
 * the single-character key is used and that character is inserted. With more than one, the
 * multiple-character key is used and a joined list is inserted.
 */
using Discovery.BusinessLogic.Helper;
using System.ComponentModel.DataAnnotations;

namespace Discovery.BusinessLogic.Attributes;

[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
public class LocalizedForbiddenCharAttribute : ValidationAttribute
{
    private readonly string _oneCharErrorMessageKey;
    private readonly string _oneCharResourceQualifiedName;
    private readonly string _multipleCharErrorMessageKey;
    private readonly string _multipleCharResourceQualifiedName;
    private readonly char[] _forbiddenChar;

    public LocalizedForbiddenCharAttribute(string oneCharErrorMessageKey, string oneCharResourceQualifiedName, string multipleCharErrorMessageKey, string multipleCharResourceQualifiedName, params char[] forbiddenChar)
    {
        if (forbiddenChar == null) throw new ArgumentNullException(nameof(forbiddenChar));
        // An empty list is refused here, which keeps the [0] and [^1] indexing below in range.
        if (forbiddenChar.Length == 0) throw new InvalidOperationException($"Vous devez fournir au moins un caractère au paramètre {nameof(forbiddenChar)}.");

        LocalizedAttributeHelper.HandleInParameters(oneCharErrorMessageKey, oneCharResourceQualifiedName, out _oneCharErrorMessageKey, out _oneCharResourceQualifiedName);
        LocalizedAttributeHelper.HandleInParameters(multipleCharErrorMessageKey, multipleCharResourceQualifiedName, out _multipleCharErrorMessageKey, out _multipleCharResourceQualifiedName);

        _forbiddenChar = forbiddenChar ?? Array.Empty<char>();
    }

    public override string FormatErrorMessage(string name)
    {
        if (_forbiddenChar.Length > 1)
        {
            return string.Format(StringLocalizerProvider.GetTranslation(_multipleCharErrorMessageKey, _multipleCharResourceQualifiedName), ConcatChars);
        }

        return string.Format(StringLocalizerProvider.GetTranslation(_oneCharErrorMessageKey, _oneCharResourceQualifiedName), _forbiddenChar[0]);
    }

    public override bool IsValid(object value)
    {
        // Null and non-string values fail.
        if (value is not string strValue)
        {
            return false;
        }

        // One occurrence of any forbidden character makes the value invalid, and an empty string
        // passes.
        return !strValue.Any(character => _forbiddenChar.Contains(character));
    }

    /// <summary>
    /// Joins all characters but the last with commas, then adds the last one after " et ". For
    /// '&lt;', '&gt;' and '&amp;' this gives "&lt;, &gt; et &amp;".
    /// </summary>
    private string ConcatChars => $"{string.Join(", ", _forbiddenChar[..^1])} et {_forbiddenChar[^1]}";
}
