/*
 * Builds ItemDataStorage against a replaced ApplicationContext that reports play mode and serves
 * test payloads through getPayload, recording each name asked for. Classes in the same xUnit
 * collection never run in parallel, which keeps the static instance from being swapped mid-test.
 */
using System.Collections.Generic;
using CALVAREN;
using CALVAREN.Items.Data;
using Xunit;

namespace Moonfrost.Tests
{
    [Collection("CALVAREN statics")]
    public class CalvarenCatalogueTests
    {
        private readonly List<string> _requested = new List<string>();

        public CalvarenCatalogueTests()
        {
            ApplicationContext.instance = new ApplicationContext
            {
                getIsPlaying = () => true,
                getPayload = name =>
                {
                    // Records the request before answering it.
                    _requested.Add(name);
                    return CalvarenTestCatalogue.Payload(name);
                }
            };
        }

        [Fact]
        public void LoadsCatalogueFromPayloadsAndFindsItemsById()
        {
            var loaded = false;
            var storage = new ItemDataStorage(() => loaded = true);

            // The completion callback has already run by the time the constructor returns.
            Assert.True(loaded);
            // One payload per category, requested in this order.
            Assert.Equal(new[] { "Resource", "Consumable", "Tool", "Gear", "Cosmetics", "Furniture", "Misc" }, _requested);
            var wood = new ItemAccessor(storage.GetItem("wood"));
            Assert.Equal("Wood", wood.Definition.Name);
            Assert.Equal(10, wood.MaxStackSize);
            Assert.Equal(3u, wood.ItemSellValue);
            Assert.Equal(ItemDataStorage.StorageType.Tool, storage.GetItem("axe").StorageType);
            Assert.Null(storage.GetItem("unknown"));
        }

        [Fact]
        public void WhilePlayingEachLookupIsAFreshCopy()
        {
            var storage = new ItemDataStorage();

            storage.GetItem("wood").Name = "Changed";

            // Renaming the returned item leaves the next lookup untouched.
            Assert.Equal("Wood", storage.GetItem("wood").Name);
            Assert.NotNull(storage.GetItem("wood").AdditionalData.GetProperty("EconomicsDefinitionComponent"));
        }
    }
}
