namespace MimeType
{
    /// <summary>
    /// The MIME type of a file from its extension, as the framework's own table gives it.
    /// </summary>
    public static class MIMEAssistant
    {
        public static string GetMIMEType(string fileName)
        {
            return System.Web.MimeMapping.GetMimeMapping(fileName);
        }
    }
}
