using UnityEngine;
using System;
using System.Collections.Generic;

namespace Skeletomb
{
	/*
	 * PrefabCollection is used all over the game so we can easily change content without code
	 * 
	 * advantages:
	 * - variables visible in inspector
	 * - survive restarting game (working around bug in Instantiate)
	 * - change settings mid game for debugging (without messing up)
	 * 
	 * disadvantages:
	 * - have to re-organize content so that variables are accessible in editor
     * - collections are easy to recreate from destroyed GameObject (used in editor mode too!)
	 * 
	 */

	public class PrefabCollection : ScriptableObject
	{
		[Range(0, 10000)]
		public int ChanceOfNothing = 0;
		public bool ForceChildren = false;

		[HideInInspector]
		public PrefabEntry[] PrefabEntries;

		/// <summary>
		/// Disallowed entries never match. Nested collections skip the filter here, and their own
		/// entries are filtered when the search descends into them.
		/// </summary>
		bool IsMatch(PrefabEntry entry, PrefabEntryFilter filter)
		{
			//dont return PrefabEntry if its not allowed
			if (!entry.Allowed)
			{
				return false;
			}

			//allow nested entries to appear in filter
			if (entry.Collection != null)
			{
				return true;
			}

			//make sure the PrefabEntry is in it the filter
			if (filter != null && !filter(entry))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Sums Chance over matching entries at this level only, so a nested collection counts with
		/// its own Chance. As a side effect, any Chance of zero or below is rewritten to 100 on the
		/// asset data.
		/// </summary>
		public int TotalChance(PrefabEntryFilter filter = null)
		{
			int total = 0;
			foreach (var entry in PrefabEntries)
			{
                //for backwards compatibility
                if (entry.Chance <= 0)
                {
                    //if reset or destroyed
                    entry.Chance = 100;
                }

				if (!IsMatch(entry, filter))
				{
					continue;
				}

                //add to total
                total += entry.Chance;
			}

			return total;
		}

		/// <summary>
		/// Returns null when the roll lands on nothing, or when the chosen nested collection yields
		/// nothing.
		/// </summary>
		public GameObject RandomPrefab(PrefabEntryFilter filter = null)
		{
			var entry = RandomPrefabEntry(filter);
			if (entry != null)
			{
                //look for a random entry in the chance
				return entry.Prefab;
			}
            //if no entry was selected due to its chance
			return null;
		}

		public T RandomComponent<T>(PrefabEntryFilter filter = null) where T : UnityEngine.Object
		{
			var o = RandomPrefab(filter);
			return o != null ? o.GetComponent<T>() : null;
		}

		/// <summary>
		/// Strips one trailing "(Clone)", so "Bat(Clone)" becomes "Bat" and "Bat(Clone)(Clone)"
		/// becomes "Bat(Clone)".
		/// </summary>
		string PrefabSafeName(string name)
		{
			const string cloned = "(Clone)";
			if (name.EndsWith(cloned))
			{
				name = name.Substring(0, name.Length - cloned.Length);
			}
			return name;
		}

		public GameObject PrefabByFilter(PrefabEntryFilter filter = null)
		{
			var entry = PrefabEntryByFilter(filter);
			if (entry != null)
			{
				return entry.Prefab;
			}
			return null;
		}

		public T ComponentByFilter<T>(PrefabEntryFilter filter = null) where T : UnityEngine.Object
		{
			var o = PrefabByFilter(filter);
			return o != null ? o.GetComponent<T>() : null;
		}

        //loop through matching filter and just return the first found (don't care about chance, just if it exists)
		public PrefabEntry PrefabEntryByFilter(PrefabEntryFilter filter = null)
		{
			//loop through each level of the hierarchy matching the filter
			foreach (var entry in PrefabEntries)
			{
				// An allowed nested collection always matches, so this can return a collection
				// entry whose Prefab is null.
				if (IsMatch(entry, filter))
				{
					return entry;
				}
			}

			//loop through collections that match the filter and look for prefab entries that match the filter
			foreach (var entry in PrefabEntries)
			{
				// Reached only when nothing at this level matched. It then searches nested
				// collections depth first.
				if (entry.Collection != null)
				{
					var child = entry.Collection.PrefabEntryByFilter(filter);
					if (child != null)
					{
						return child;
					}
				}
			}
			return null;
		}

		/**
		 * Fetch all the prefabs without any filters
		 */
		public GameObject[] AllPrefabs()
		{
			return AllPrefabsByFilter();
		}

		public GameObject[] AllPrefabsByFilter(PrefabEntryFilter filter = null)
		{
			var entries = PrefabEntriesByFilter(filter);
			var prefabs = new GameObject[entries.Length];
			// The two arrays line up because entries without a Prefab are never collected.
			for (int i = entries.Length-1; i >= 0; i--)
			{
				prefabs[i] = entries[i].Prefab;
			}
			return prefabs;
		}

		public T[] AllPrefabComponents<T>() where T : UnityEngine.Object
		{
			return AllComponentsByFilter<T>();
		}

		public T[] AllComponentsByFilter<T>(PrefabEntryFilter filter = null) where T : UnityEngine.Object
		{
			var entries = PrefabEntriesByFilter(filter);
			var prefabs = new T[entries.Length];
			for (int i = entries.Length-1; i >= 0; i--)
			{
				// A prefab lacking T leaves null in its slot, and the array length still matches
				// the entries.
				prefabs[i] = entries[i].Prefab.GetComponent<T>();
			}
			return prefabs;
		}

		/**
		 * Fetch all prefab entries without any filters
		 */
		public PrefabEntry[] AllPrefabEntries()
		{
			return PrefabEntriesByFilter();
		}

        //loop through all PrefabEntry and if its a nested PrefabCollection then add its entries too
		public PrefabEntry[] PrefabEntriesByFilter(PrefabEntryFilter filter = null)
		{
			var list = new List<PrefabEntry>();
			_PrefabEntriesByFilter(list, filter);
			return list.ToArray();
		}

		/// <summary>
		/// Flattens the nesting. Only leaf entries with a Prefab are checked against Allowed and
		/// the filter.
		/// </summary>
		void _PrefabEntriesByFilter(List<PrefabEntry> list, PrefabEntryFilter filter = null)
		{
			foreach (var entry in PrefabEntries)
			{
				//recurse forwards if its a nested collection
				if (entry.Collection != null)
				{
					// The collection entry itself is never tested, so its children are included
					// even when it is not Allowed.
					entry.Collection._PrefabEntriesByFilter(list, filter);
					continue;
				}

				//skip and don't recurse
				if (entry.Prefab == null)
				{
					continue;
				}

                //add the entry if it passes
				if (IsMatch(entry, filter))
				{
					list.Add(entry);
				}
			}
		}

		/**
		 * How many prefab entries are in the collection recusively
		 */
		public int CountEntries(PrefabEntryFilter filter = null)
		{
			// Counts flattened leaf entries, not the direct children of this collection.
			return PrefabEntriesByFilter(filter).Length;
		}

		/// <summary>
		/// The forceSomething flag carries into the child, so a forced pick cannot come back empty
		/// from that child's ChanceOfNothing.
		/// </summary>
		PrefabEntry RandomPrefabEntry(PrefabEntry baseEntry, PrefabEntryFilter filter, bool forceSomething = false)
		{
            //if its a nested collection then we loop down one level
			if (baseEntry.Collection != null)
			{
				return baseEntry.Collection.RandomPrefabEntry(filter, forceSomething);
			}

			return baseEntry;
		}

		public PrefabEntry RandomPrefabEntry(PrefabEntryFilter filter = null, bool forceSomething = false)
		{
			// When the current theme maps this collection to another, the roll is made on that one
			// instead.
			var theme = WorldTheme.Current != null ? WorldTheme.Current.ApplyTheme(this) : this;
			//redirect to the theme instead of this
			if (theme != this)
			{
				return theme.RandomPrefabEntry(filter, forceSomething);
			}

            //get total chance for all PrefabEntries matching filter
			var total = TotalChance(filter);

            //get a random value from 0 to totalChance, with chance range being -ChanceOfNothing to stay consistent
            //NOTE this is intentionally skewed!!! Observe how it doesn't start from 0.
            var rand = UnityEngine.Random.Range(forceSomething ? 0 : -ChanceOfNothing, total);

            //negative end of range is selected, nothing is selected so we return null
            if (rand < 0)
            {
                // The integer Range excludes total. With ChanceOfNothing 50 and total 200, 50 of
                // 250 outcomes land here, giving 20% nothing. With total 0 and forceSomething set,
                // rand is 0 and the loop also ends in null.
                return null;
            }

            int i = 0;
			foreach (var entry in PrefabEntries)
			{
				if (!IsMatch(entry, filter))
				{
					continue;
				}

				i += entry.Chance;
				// Running sums give each entry its own band. With chances 100 and 300, rolls 0-99
				// pick the first and 100-399 the second. ForceChildren makes a picked nested
				// collection always yield an entry.
				if (i > rand)
				{
					//NOTE: could return null if PrefabEntry selected was nothing, or if we couldn't get a PrefabEntry because its a nested collection that had no children
					//      leaving this happen is just more variety for the game
	                return RandomPrefabEntry(entry, filter, ForceChildren || forceSomething);
		        }
		    }

            //if it got too the end we either forgot to assign a chance or it was a nested PrefabCollection with no Children
		    return null;
        }
    }

    /// <summary>
    /// The base filter accepts every entry, and subclasses narrow it.
    /// </summary>
    public class PrefabCollectionFilterBase : ScriptableObject
	{
		public virtual bool InvokeFilter(PrefabEntry entry)
		{
			return true;
		}
	}

	public class SpecifyEntryByHealth : PrefabCollectionFilterBase
	{
		[Range(1, 20)]
		public int MaxHealth = 3;
		public PrefabEntry Entry;

		/// <summary>
		/// At or below MaxHealth only the one Entry passes, compared by reference. Above it, every
		/// entry passes.
		/// </summary>
		public override bool InvokeFilter(PrefabEntry entry)
		{
			if (Player.Instance.Character.Health.MaxHealth <= MaxHealth)
			{
				return entry == Entry;
			}
			return true;
		}
	}

	[Serializable]
	public class PrefabEntry
	{
        [Serializable]
        public enum Placements
        {
            Anywhere,
            AnyEdge,
            EdgeMinX,
            EdgeMaxX,
            EdgeMinY,
            EdgeMaxY,
        }
		public GameObject Prefab;
		public PrefabCollection Collection;
		public int MinimumWorld = 0;
		/// <summary>
		/// Weight relative to the sibling entries, not a percentage.
		/// </summary>
		[Range(1, 10000)]
		public int Chance = 100;
        public bool Blocking = false;
        [Range(1, 4)]
        public int SpacesOccupiedX = 1;
        [Range(1, 4)]
        public int SpacesOccupiedY = 1;
        public Placements Placement;

        public bool Allowed
        {
            get
            {
                // With no world loading every entry is allowed. Otherwise the loading world must
                // reach MinimumWorld.
                return WorldBuilderStage.CurrentlyLoading == null || WorldBuilderStage.CurrentlyLoading.World >= MinimumWorld;
            }
        }
	}
}
