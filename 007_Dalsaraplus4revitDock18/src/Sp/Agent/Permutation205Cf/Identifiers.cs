/*
 * Holds one string constant, ShortCode, for code in this namespace.
 */
namespace Sp.Agent.Permutation205Cf
{
    internal static class Identifiers
    {
        public const string ShortCode = "205cf";
    }
}
