/*
 * Declares a debug sheet page titled "Weather" that adds no cells of its own.
 */
using Moonfrost.Services;
using UnityEngine;

namespace Moonfrost.Debugging
{
    public class WeatherDebuggingPage : UnityDebugSheet.Runtime.Core.Scripts.DefaultDebugPageBase
    {
        protected override string Title => "Weather";
        private const int kAvailableWeatherCount = 4;
    }
}
