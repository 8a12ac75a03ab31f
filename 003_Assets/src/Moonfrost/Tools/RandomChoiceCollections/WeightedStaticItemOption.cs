/*
 * Serializable concrete form of WeightedIntOption for ItemDefinition values.
 */
using System;
using CALVAREN.Items.Data;
using CALVAREN.RandomChoice.Data;

namespace Moonfrost.Tools.RandomChoiceCollections
{
    [Serializable]
    public class WeightedStaticItemOption : WeightedIntOption<ItemDefinition> { }
}
