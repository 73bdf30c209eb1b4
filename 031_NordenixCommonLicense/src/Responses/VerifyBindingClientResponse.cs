/*
 * Wraps an AutoBindResultDto together with a success flag for the client.
 */
using Nordenix.Common.License.Models.Dtos;

namespace Nordenix.Common.License.Responses
{
    public class VerifyBindingClientResponse
    {
        public bool IsSuccessful { get; set; }

        public AutoBindResultDto BindResult { get; set; }
    }
}
