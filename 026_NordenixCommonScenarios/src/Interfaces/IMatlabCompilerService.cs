/*
 * Contract for a single yes-or-no query about whether the compiler runtime is available.
 */
namespace Nordenix.Common.Scenarios.Interfaces;

public interface IMatlabCompilerService
{
    bool IsMatlabCompilerInstalled();
}
