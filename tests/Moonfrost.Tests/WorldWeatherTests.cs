/*
 * Draws weather 400 times from a loaded climate and checks that the clear and rain tallies land
 * near their expected split.
 */
using System.Collections.Generic;
using Moonfrost.Climates;
using UnityEngine.AddressableAssets;
using Xunit;

namespace Moonfrost.Tests
{
    public class WorldWeatherTests
    {
        [Fact]
        public void ClimateChoosesItsWeatherByWeight()
        {
            var climate = Addressables.LoadAssetAsync<Climate>("Moonfrost/World/Climates/Temperate").WaitForCompletion();
            // Both keys are seeded because incrementing a missing key throws, so any other weather
            // name fails the test.
            var counts = new Dictionary<string, int> { ["Clear"] = 0, ["Rain"] = 0 };
            for (int i = 0; i < 400; i++)
            {
                counts[climate.ChooseWeather().Weather.name]++;
            }

            // Expected tallies are 300 and 100; each range allows 50 either way.
            Assert.InRange(counts["Clear"], 250, 350); // weights 3 : 1
            Assert.InRange(counts["Rain"], 50, 150);
        }
    }
}
