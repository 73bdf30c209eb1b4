namespace Zalbezo.CoreUtils.Services.Models;

/// <summary>
/// A null AttachmentFilePaths means no attachments, and an empty HtmlBody sends no html part.
/// </summary>
public class MailSettings
{
    /// <summary>
    /// MailService puts this value in the URL segment of the messages resource.
    /// </summary>
    public string? Domain { get; set; }
    public string? From { get; set; } // Plain email address. This is used to send emails
    public string? To { get; set; } // Plain email address
    public string? Cc { get; set; } // Plain email address
    public string? Bcc { get; set; } // Plain email address
    public string? Subject { get; set; }
    public string? Body { get; set; } // Plain ascii text
    /// <summary>
    /// List of full path to the attachment files
    /// </summary>
    public List<string>? AttachmentFilePaths { get; set; }
    /// <summary>
    /// HTML from the body of the email
    /// </summary>
    public string? HtmlBody { get; set; }
}
