/*
 * Logger contract with a single awaitable exception-logging method.
 */
using System;
using System.Threading.Tasks;

namespace Nordenix.CoreUtils.NFFile
{
    public interface INordenixLogger
    {
        Task LogException(Exception ex);
    }
}
