/*
 * Largest convection delta the preferences picker offers; its choices run from 1 to this value.
 */
namespace Cyrivia.Utility
{
    internal static class Constants
    {
        public static int ConvectionDeltaMax = 5;

    }
}
