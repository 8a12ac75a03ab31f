/*
 * A condition on tags. A scope, stored by reference, produces the tag containers to inspect from
 * the owner and the target. A collection type then decides how the condition's tags must appear
 * across those containers: any, all or none. The scopes cover the owner itself, the tagged objects
 * on the map around a world-object owner, the target when it is a tag container, and the current
 * weather.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Moonfrost.Tags;
using Moonfrost.Services;
using Moonfrost.WorldMap;
using Moonfrost.Climates;

namespace Moonfrost.Behaviour
{
	[Serializable]
	public class TagCondition : VirtualCondition
	{
		[SerializeReference]
		private TagCollectionType m_collectionType;
		[SerializeReference]
		private TagScope m_scope;

		[SerializeField]
		private List<Tag> m_tags;

		public override bool Evaluate(object target)
		{
			// With no tags the condition passes immediately, and the scope is never asked for
			// containers.
			return m_tags.Count == 0 || m_collectionType.Evaluate(m_tags, m_scope.GetTagContainers(Owner, target));
		}

		[Serializable]
		public abstract class TagCollectionType
		{
			public abstract string Name { get; }
			public abstract bool Evaluate(List<Tag> conditionTags, IEnumerable<ITagContainer> tagged);
		}

		public class AnyTagCollectionType : TagCollectionType
		{
			public override string Name => "Any";
			public override bool Evaluate(List<Tag> conditionTags, IEnumerable<ITagContainer> tagged)
			{
				// True if any tag is on any container; when there are no containers the result is
				// false.
				foreach (Tag tag in conditionTags)
					foreach (ITagContainer container in tagged)
						if (container.HasTag(tag) == true)
							return true;
				return false;
			}
		}

		public class AllTagCollectionType : TagCollectionType
		{
			public override string Name => "All";
			public override bool Evaluate(List<Tag> conditionTags, IEnumerable<ITagContainer> tagged)
			{
				// Every tag must be on every container. With no containers, for example a Target
				// scope whose target is not a tag container, the result is true.
				foreach (Tag tag in conditionTags)
					foreach (ITagContainer container in tagged)
						if (container.HasTag(tag) == false)
							return false;
				return true;
			}
		}

		public class NoneTagCollectionType : TagCollectionType
		{
			public override string Name => "None";
			public override bool Evaluate(List<Tag> conditionTags, IEnumerable<ITagContainer> tagged)
			{
				// False if any container holds any tag; when there are no containers the result is
				// true.
				foreach (Tag tag in conditionTags)
					foreach (ITagContainer container in tagged)
						if (container.HasTag(tag) == true)
							return false;
				return true;
			}
		}

		[Serializable]
		public abstract class TagScope
		{
			public abstract string Name { get; }
			public abstract IEnumerable<ITagContainer> GetTagContainers(ITagContainer owner, object target);
			/// <summary>
			/// Every scope in this file returns true here except the target scope.
			/// </summary>
			public virtual bool AppliesToHost => true;
		}

		public class TagScopeSingle : TagScope
		{
			public override string Name => "Self";
			public override IEnumerable<ITagContainer> GetTagContainers(ITagContainer owner, object target)
			{
				yield return owner;
			}
		}

		public class TagScopeRadius : TagScope
		{
			public override string Name => "Radius";
			[SerializeField]
			private int m_radius = 5;

			private static List<Tag> s_result = new List<Tag>();

			public override IEnumerable<ITagContainer> GetTagContainers(ITagContainer owner, object target)
			{
				s_result.Clear();

				// Only world-object owners trigger a map lookup, centred on the owner container's
				// coordinates with m_radius; other owners yield nothing. Because this method is an
				// iterator, nothing runs until enumeration starts, and the collection types
				// enumerate it again for each tag, so the map query repeats once per tag.
				if (owner is IWorldObject host)
				{
					var map = ServiceLocator.Active.Get<MapLoader>().MapToUse;
					foreach (var t in map.GetTaggedAround(host.Container.Coordinates, m_radius))
					{
						yield return t;
					}
				}
			}
		}

		/// <summary>
		/// Derives from the Self scope but yields only the target in place of the owner.
		/// </summary>
		public class TagScopeTarget : TagScopeSingle
		{
			public override string Name => "Target";
			public override bool AppliesToHost => false;
			public override IEnumerable<ITagContainer> GetTagContainers(ITagContainer owner, object target)
			{
				// Yields nothing when the target is not a tag container.
				if (target is ITagContainer container)
				{
					yield return container;
				}
			}
		}

		public class TagScopeWeather : TagScope
		{
			public override string Name => "Current Weather";

			WeatherMachine _weatherMachine_service;
			WeatherMachine weatherMachine
			{
				get
				{
					// The service is fetched on first use and cached; a null result is looked up
					// again on the next access.
					if (_weatherMachine_service == null)
						_weatherMachine_service = ServiceLocator.Active.Get<WeatherMachine>();
					return _weatherMachine_service;
				}
			}

			public override IEnumerable<ITagContainer> GetTagContainers(ITagContainer owner, object target)
			{
				// The current weather is yielded as a tag container, so weather is tested in the
				// same way as any tagged object.
				yield return weatherMachine.CurrentWeather;
			}
		}
	}
}
