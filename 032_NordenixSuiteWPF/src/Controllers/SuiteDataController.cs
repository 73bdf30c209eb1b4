/*
 * Declares a data controller with no state beyond a parameterless constructor.
 */
namespace Nordenix.Suite.WPF.Controllers
{
    public class SuiteDataController
    {
        public SuiteDataController()
        {
        }
    }
}
