/*
 * Sends mail built from MailSettings asynchronously, returning a RestSharp RestResponse.
 */
using Zalbezo.CoreUtils.Services.Models;
using RestSharp;
using System.Threading.Tasks;

namespace Zalbezo.CoreUtils.Services.Interfaces
{
    public interface IMailService
    {
        Task<RestResponse> SendAsync(MailSettings settings);
    }
}
