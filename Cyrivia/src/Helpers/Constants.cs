/*
 * Holds one shared string constant naming the effects namespace.
 */
namespace Cyrivia.Helpers
{
    public static class Constants
    {
        public const string EffectNamespace = "Effects";
    }
}
