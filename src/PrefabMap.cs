/*
 * Fills a CountX by CountY grid with randomly chosen prefab entries during construction. Two
 * callbacks give each cell's collection and world offset. Init builds a safe-path map through
 * SpawnGridPath, then Generate walks the cells row by row and asks each cell's collection for a
 * random entry that passes CanSetEntry. PrefabEntries keeps an entry only at its origin cell,
 * while EntryOwners records the owning entry for every cell that entry covers.
 */
using UnityEngine;

namespace Skeletomb
{
	public class PrefabMap
	{
		public delegate PrefabCollection GetCollectionFilter(int x, int y);
		public readonly int CountX;
		public readonly int CountY;

		PrefabEntry[,] PrefabEntries;
		PrefabEntry[,] EntryOwners;

		GetCollectionFilter GetCollection;

		public delegate Vector3 GetOffsetFilter(int x, int y);
		GetOffsetFilter GetOffset;

		/// <summary>
		/// Cells marked true refuse blocking entries; IsSafe treats a null map as all safe.
		/// </summary>
		bool[,] safeMap;

		public PrefabMap(int CountX, int CountY, GetCollectionFilter GetCollection, GetOffsetFilter GetOffset)
		{
			this.CountX = CountX;
			this.CountY = CountY;
			this.GetCollection = GetCollection;
			this.GetOffset = GetOffset;
			
			Init ();
		}

		public PrefabMap(int CountX, int CountY, PrefabCollection collection, GetOffsetFilter GetOffset)
		{
			this.CountX = CountX;
			this.CountY = CountY;
			// The single collection is wrapped in a callback that returns null outside the grid,
			// so PlacementOK treats the grid border as an edge.
			this.GetCollection = (int x, int y)=>{return inBounds(x, y) ? collection : null;};
			this.GetOffset = GetOffset;

			Init ();
		}

		void Init()
		{
			PrefabEntries = new PrefabEntry[CountX,CountY];
			EntryOwners = new PrefabEntry[CountX,CountY];
			this.safeMap = SpawnGridPath.BuildMap (CountX, CountY, 3, -1);
			Generate ();
		}

		bool inBounds(int x, int y)
		{
			return x >= 0 && y >= 0 && x < CountX && y < CountY;
		}

		public bool CanSetEntry(int x, int y, PrefabEntry entry)
		{
			if (entry == null)
				return false;

			PrefabCollection collection = GetCollection (x, y);
			Vector3 initialOffset = GetOffset (x, y);

			//Make sure that the prefab can fit into the spaces
			for (int sizeY = 0; sizeY < entry.SpacesOccupiedY; sizeY++) 
			{
				int posY = y + sizeY;
				for (int sizeX = 0; sizeX < entry.SpacesOccupiedX; sizeX++) 
				{
					int posX = x + sizeX;
					if (!inBounds(posX,posY))
						return false;
					// A blocking entry may not cover any cell that the safe map marks true.
					if ( entry.Blocking && safeMap != null && safeMap[posX,posY])
						return false;
					//Check if there's already something there
					PrefabEntry e = GetEntryOwner (posX, posY);
					// An existing 1x1 owner may be overlapped, but a cell owned by a multi-cell
					// entry may not.
					if (e != null)
					{
						//There's already a prefab here, let's not on top of multi-block objects!
						if (e.SpacesOccupiedX > 1 || e.SpacesOccupiedY > 1)
						{
							return false;
						}
					}
						
					// Every covered cell must belong to the same collection as the origin cell.
					if ( GetCollection(posX,posY) != collection )
					{
						return false;
					}

					// The squared-distance limit of 0.0025 lets the offsets of covered cells
					// differ by up to 0.05 units.
					Vector3 offset = GetOffset(posX,posY);
					//Allow for small offsets to account for value imprecision!
					if ((offset - initialOffset).sqrMagnitude > 0.0025f)
						return false;

				}
			}

			// Placement is checked only at the origin cell, not across the entry's whole
			// footprint.
			if (! PlacementOK(x,y, entry.Placement) )
				return false;
			
			return true;
		}

		public void SetEntry( int x, int y, PrefabEntry entry )
		{
			if (!inBounds(x,y))
				return;
			PrefabEntries [x, y] = entry;

			// A null entry clears only the origin slot and leaves the existing owners unchanged.
			if (entry == null)
				return;

			for (int sizeY = 0; sizeY < entry.SpacesOccupiedY; sizeY++) 
			{
				for (int sizeX = 0; sizeX < entry.SpacesOccupiedX; sizeX++) 
				{
					int posX = x + sizeX;
					int posY = y + sizeY;
					if (inBounds (posX, posY))
					{
						// Covered cells other than the origin are cleared so only the origin
						// reports the entry; e.g. a 2x1 entry at (3,5) stays at (3,5), clears
						// (4,5), and becomes the owner of both cells.
						if (sizeX != 0 || sizeY != 0)
							PrefabEntries [posX, posY] = null;
						EntryOwners [posX, posY] = entry;
					}
				}
			}
		}

		public PrefabEntry GetEntry( int x, int y )
		{
			return inBounds (x, y) ? PrefabEntries [x, y] : null;
		}

		public PrefabEntry GetEntryOwner( int x, int y )
		{
			return inBounds (x, y) ? EntryOwners [x, y] : null;
		}

		public bool IsSafe(int x, int y)
		{
			return inBounds (x, y) && (safeMap == null || safeMap [x, y]);
		}

		public bool IsBlocking(int x, int y)
		{
			PrefabEntry entry = inBounds(x,y) ? EntryOwners[x,y] : null;
			return entry != null && entry.Blocking;
		}

		//NOTE: Handles all types of checks for entries that have 1x1 shapes.
		public bool PlacementOK(int x, int y, PrefabEntry.Placements placement)
		{
			// A cell qualifies when it has a collection and the neighbour on the requested side
			// has none; AnyEdge accepts any side.
			if (placement == PrefabEntry.Placements.Anywhere)
				return true;
			
			if (GetCollection (x, y) != null)
			{
				if (GetCollection (x + 1, y) == null && (placement == PrefabEntry.Placements.AnyEdge || placement == PrefabEntry.Placements.EdgeMaxX))
					return true;
				if (GetCollection (x - 1, y) == null && (placement == PrefabEntry.Placements.AnyEdge || placement == PrefabEntry.Placements.EdgeMinX))
					return true;
				if (GetCollection (x, y + 1) == null && (placement == PrefabEntry.Placements.AnyEdge || placement == PrefabEntry.Placements.EdgeMaxY))
					return true;
				if (GetCollection (x, y - 1) == null && (placement == PrefabEntry.Placements.AnyEdge || placement == PrefabEntry.Placements.EdgeMinY))
					return true;
			}

			return false;
		}

		void Generate()
		{
			for (int y = 0; y < CountY; y++) 
			{
				for (int x = 0; x < CountX; x++) 
				{
					PrefabCollection collection = GetCollection (x,y);
					if (collection == null)
						continue;

					PrefabEntry entry = collection.RandomPrefabEntry (new PrefabEntryFilter (
						(PrefabEntry e)=>{return CanSetEntry (x,y,e);}
					));
					// When no entry passes the filter, the cell stays empty.
					if (entry != null)
						SetEntry (x, y, entry);

				}
			}
		}
	}

}
