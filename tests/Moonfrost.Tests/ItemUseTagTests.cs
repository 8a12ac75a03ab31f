using Moonfrost.Items.Data;
using Moonfrost.Tags;
using Moonfrost.Tags.Data;
using Xunit;

namespace Moonfrost.Tests
{
    public class ItemUseTagTests
    {
        [Fact]
        public void ToolTagsAndDamageTypesLoadThroughTheGameLoaders()
        {
            var tags = new TagSODataLoader();
            var wet = Assert.IsType<PhysicalStateTag>(tags.Get("Wet"));
            var tilled = Assert.IsType<PhysicalStateTag>(tags.Get("Tilled"));
            Assert.True(wet.Wet && !wet.Tilled);
            Assert.True(tilled.Tilled && !tilled.Wet);
            Assert.True(Assert.IsType<MaterialTag>(tags.Get("Soil")).CanBeTilled);

            Assert.Equal("Blunt", new DamageTypeSODataLoader().Get("Blunt").Id);
        }
    }
}
