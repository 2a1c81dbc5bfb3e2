/*
 * Holds three fixed fan speed levels as doubles: 1, 7 and 15.
 */
using Cyrivia.Models;
using Prism.Mvvm;

namespace Cyrivia.ViewModels
{
    internal static class DefaultFanSpeedLevel
    {
        public const double Low = 1.0;
        public const double Medium = 7.0;
        public const double High = 15.0;
    }
}
