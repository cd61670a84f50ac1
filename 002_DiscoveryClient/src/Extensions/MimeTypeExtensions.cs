using System.IO;

namespace Discovery.Client.Extensions;

public static class MimeTypeExtensions
{
    /// <summary>
    /// Determines the mime type corresponding to a given file null.
    /// </summary>
    /// <param name="fileName"></param>
    /// <returns></returns>
    public static string GetMimeTypeFromFileName(this string? fileName)
    {
        if (string.IsNullOrEmpty(fileName))
        {
            return string.Empty;
        }

        // The lookup is case-sensitive, so "PNG" falls to the default.
        string? extension = Path.GetExtension(fileName)?.TrimStart('.');
                        
        if (string.IsNullOrEmpty(extension))
        {
            // A missing or unknown extension gives text/plain, while a null or empty name gives an
            // empty string.
            return "text/plain";
        }

        return extension switch
        {
            "csv" => "text/csv",
            "gif" => "image/gif",
            "ico" => "image/x-icon",
            "jpeg" => "image/jpeg",
            "jpg" => "image/jpeg",
            "pdf" => "application/pdf",
            "png" => "image/png",
            "txt" => "text/plain",
            "xml" => "application/xml",
            _ => "text/plain"
        };
    }
}
