namespace Cyrivia.Utility
{
    internal static class Constants
    {
        public static int ConvenctionDeltaMax = 5;

    }
}
