/*
 * Sends one email through the Mailgun HTTP API using RestSharp. SendAsync builds a client with
 * basic authentication, where the user is "api" and the password is the key constant. The base
 * address comes from the app setting or the default. GetRequest turns the MailSettings fields into
 * form parameters of a POST to the domain's messages resource.
 */
using System.Configuration;
using System.Net.Mime;
using Zalbezo.CoreUtils.Services.Interfaces;
using Zalbezo.CoreUtils.Services.Models;
using RestSharp;
using RestSharp.Authenticators;

namespace Zalbezo.CoreUtils.Services.Implementation;

public class MailService : IMailService
{
    private const string ApiKey = "YOUR_MAILGUN_API_KEY";
    private const string BaseUrl = "https://api.mailgun.net/v3";

    public MailService()
    {
    }

    /// <summary>
    /// Builds a new client on every call and returns the raw response without checking it, so the
    /// caller has to inspect the status and any error.
    /// </summary>
    public async Task<RestResponse> SendAsync(MailSettings settings)
    {
        var options = new RestClientOptions
        {
            // The MailgunBaseUrl setting (App.config) points the service at another server, such as the stand-in.
            BaseUrl = new Uri(ConfigurationManager.AppSettings["MailgunBaseUrl"] ?? BaseUrl),
            Authenticator = new HttpBasicAuthenticator(username: "api", password: ApiKey)
        };
        var client = new RestClient(options);
        var request = GetRequest(settings);
        
        return await client.ExecuteAsync(request);
    }

    private RestRequest GetRequest(MailSettings settings)
    {
        var request = new RestRequest
        {
            Method = Method.Post
        };

        request.AddParameter("domain", settings.Domain!, ParameterType.UrlSegment);
        // The interpolation produces the literal "{domain}/messages", and RestSharp fills the
        // placeholder from the UrlSegment parameter added above.
        request.Resource = $"{"{domain}"}/messages";
        request.AddParameter("from", settings.From);
        request.AddParameter("to", settings.To);
        request.AddParameter("subject", settings.Subject);
        request.AddParameter("text", settings.Body);
        // The html part is sent only when HtmlBody has text, so a plain-text message carries only
        // "text".
        if (!string.IsNullOrEmpty(settings.HtmlBody))
        {
            request.AddParameter("html", settings.HtmlBody!);
        }

        // Each path becomes a separate file part named "attachment". A null list adds none.
        settings.AttachmentFilePaths?.ForEach(filePath => request.AddFile("attachment", filePath));

        return request;
    }
}
