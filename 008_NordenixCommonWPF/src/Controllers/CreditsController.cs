/*
 * Exposes the fixed web address where AI report credits are bought.
 */
namespace Nordenix.Common.WPF.Controllers;

public class CreditsController
{
    public static string PurchaseCreditsUrl => "https://vendor.example/shop/ai-profiler-and-protocol-generator-credits";
}
