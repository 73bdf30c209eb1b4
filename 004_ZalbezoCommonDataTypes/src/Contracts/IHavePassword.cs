/*
 * Exposes a read-only password held as a SecureString.
 */
using System.ComponentModel.DataAnnotations;
using System.Security;

namespace Zalbezo.Common.DataTypes.Contracts
{
    public interface IHavePassword
    {
        SecureString SecurePassword { get; }
    }
}
