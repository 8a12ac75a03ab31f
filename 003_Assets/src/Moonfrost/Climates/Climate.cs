/*
 * Defines climate assets that choose weather by weighted random pick, and a tag-container
 * interface that splits tag operations between physical-state and weather-state collections. A
 * Climate holds weighted WeatherSelectionData entries, each pairing a Weather with a
 * WeightedWeatherListContainer asset of further weighted weather options. ChooseWeather returns
 * one entry's data, and the indexer reads an entry's Weather. Each default interface member tries
 * the physical-state container first and the weather-state one second.
 */
using System;
using System.Collections.Generic;
using Moonfrost.Data;
using Moonfrost.Tools.RandomChoiceCollections;
using CALVAREN.RandomChoice;
using Moonfrost.Items.Components;
using Moonfrost.Tags;
using UnityEngine;

namespace Moonfrost.Climates
{

    public interface IWeatherTagContainer : ITagContainer,
        ITagContainer<PhysicalStateTag, PhysicalStateCollection>,
        ITagContainer<WeatherStateTag, TagCollection<WeatherStateTag>>
    {
        bool ITagContainer.CompatibleWith(Tag tag) =>
            ((ITagContainer<PhysicalStateTag, PhysicalStateCollection>)this).ICompatibleWith(tag) ||
            ((ITagContainer<WeatherStateTag, TagCollection<WeatherStateTag>>)this).ICompatibleWith(tag);

        /// <summary>
        /// Short-circuit OR: when the physical-state collection accepts the tag, the weather-state
        /// collection is never tried, so one call adds the tag to at most one collection.
        /// </summary>
        bool ITagContainer.AddTag(Tag tag) =>
            ((ITagContainer<PhysicalStateTag, PhysicalStateCollection>)this).IAddTag(tag) ||
            ((ITagContainer<WeatherStateTag, TagCollection<WeatherStateTag>>)this).IAddTag(tag);

        bool ITagContainer.HasTag(Tag tag) =>
            ((ITagContainer<PhysicalStateTag, PhysicalStateCollection>)this).IHasTag(tag) ||
            ((ITagContainer<WeatherStateTag, TagCollection<WeatherStateTag>>)this).IHasTag(tag);

        bool ITagContainer.RemoveTag(Tag tag) =>
            ((ITagContainer<PhysicalStateTag, PhysicalStateCollection>)this).IRemoveTag(tag) ||
            ((ITagContainer<WeatherStateTag, TagCollection<WeatherStateTag>>)this).IRemoveTag(tag);
    }

    public abstract class WeightedListContainer : ScriptableObject
    {

    }

    /// <summary>
    /// Asset holding a second weighted list of Weather options, which
    /// WeatherSelectionData.WeightedList can point to.
    /// </summary>
    [CreateAssetMenu(fileName = "WeightedList", menuName = "Moonfrost/Weighted List")]
    public class WeightedWeatherListContainer : WeightedListContainer
    {
        [field: SerializeField] public List<Climate.WeightedWeatherOption> WeatherPresets { get; private set; }
    }

    [CreateAssetMenu(fileName = "Climate", menuName = "Moonfrost/Weather/Climate")]
    public class Climate : ScriptableObject
    {
        [field: SerializeField] public List<WeightedWeatherListOption> WeatherPresets { get; private set; }
        [field: SerializeField] public Timer TransitionTrigger { get; private set; }

        public WeatherSelectionData ChooseWeather()
        {
            return WeatherPresets.RandomElementSmart(nameof(Climate)).Option;
        }

        /// <summary>
        /// Reads by list position, ignoring weights; an index outside WeatherPresets throws from
        /// the list.
        /// </summary>
        public Weather this[int index] => WeatherPresets[index].Option.Weather;


        [Serializable]
        public class WeightedWeatherOption : WeightedPropertyOption<Weather> { }

        [Serializable]
        public class WeightedWeatherListOption : WeightedPropertyOption<WeatherSelectionData> { }

        [Serializable]
        public struct WeatherSelectionData
        {
            public Weather Weather;
            public WeightedWeatherListContainer WeightedList;
        }
	}
}
