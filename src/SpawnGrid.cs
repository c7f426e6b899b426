/*
 * Fills a CountX by CountY grid of cells under this object with prefab instances, and tags each
 * cell so placement rules can test it. Sibling SpawnGridExtension components can swap the prefab
 * collection per cell, shift positions, add tags and spawn extra objects. OnEnable may resize the
 * grid from the segment's room length, initializes the extensions, then calls Load. Load clears
 * the children, builds the safe map and a PrefabMap (passing GetPrefabCollection and
 * GetLocalOffset as callbacks), and spawns cell by cell. GetTags reads CurrentPrefabMap and
 * safeMap, so the blocking tag and the extra safe cells appear only after Load has built them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Skeletomb
{
	/// <summary>
	/// OnEnable also runs in the editor, so the grid is regenerated there; Load seeds Random with 0
	/// in that case.
	/// </summary>
	[ExecuteInEditMode]
	public class SpawnGrid : MonoBehaviour
	{
		#region Inspector

		public PrefabCollection Prefabs = null;
		/// <summary>
		/// The range limits only the inspector slider; OnEnable can overwrite CountX and CountY
		/// with values outside it.
		/// </summary>
		[Range(1, 50)]
		public int CountX = 5;
		[Range(1, 50)]
		public int CountY = 5;
		/// <summary>
		/// When set, OnEnable replaces CountX with the rounded RoomLength plus RoomLengthOffsetX.
		/// For example, RoomLength 6.4 with offset -1 gives CountX 5.
		/// </summary>
		public bool RoomLengthSetsX = false;
		public bool RoomLengthSetsY = false;
		public int RoomLengthOffsetX = 0;
		public int RoomLengthOffsetY = 0;
		/// <summary>
		/// Filled from GetComponents on the first read and never refreshed, so extensions added
		/// later are not seen.
		/// </summary>
		private SpawnGridExtension[] extensions = null;
		private SpawnGridExtension[] Extensions
		{
			get
			{
				if (extensions == null)
				{
					extensions = GetComponents<SpawnGridExtension>();
				}
				return extensions;
			}
		}

		// settings for child/spawned prefab(s) parameters
		public Material ForceMaterial = null;
		/// <summary>
		/// Read from this object in OnEnable, then copied onto the first BlockProperties found
		/// under each spawned prefab.
		/// </summary>
		private BlockProperties ForcedBlockProperties = null;
		public bool ForceLayer = false;
		/// <summary>
		/// Used only when ForceLayer is true; an unknown name is logged and the layers are left
		/// unchanged.
		/// </summary>
		public string ForcedLayerName = string.Empty;
		public ObjectEvent OnSpawned;

		#endregion

		#region Public Methods
		
		/// <summary>
		/// Splits on commas and trims each part, so "a, b" gives ["a","b"], while "a,,b" keeps an
		/// empty middle entry; null or empty gives an empty array.
		/// </summary>
		public string[] ExplodeTags(string tags)
		{
			if (string.IsNullOrEmpty(tags))
			{
				return new string[0];
			}
			string[] r = tags.Split(',');
			for (int i = 0; i < r.Length; i++)
			{
				r[i] = r[i].Trim();
			}
			return r;
		}
		/// <summary>
		/// True only if every cell of the entry's footprint, anchored at (x,y), carries one of the
		/// tags; a 2x1 entry at (3,4) tests (3,4) and (4,4). Cells outside the grid have no tags,
		/// so a footprint crossing the edge fails.
		/// </summary>
		public bool AllMatchAnyTag(PrefabEntry entry, int x, int y, string[] tags)
		{
			if (entry == null)
			{
				return false;
			}
			for (int yy = 0; yy < entry.SpacesOccupiedY; yy++)
			{
				for (int xx = 0; xx < entry.SpacesOccupiedX; xx++)
				{
					if (!MatchAnyTag(xx + x, yy + y, tags))
					{
						return false;
					}
				}
			}
			return true;
		}
		/// <summary>
		/// Stops at the first cell in the footprint that carries a listed tag; a null entry or an
		/// empty tag list gives false.
		/// </summary>
		public bool AnyMatchAnyTag(PrefabEntry entry, int x, int y, string[] tags)
		{
			if (entry == null)
			{
				return false;
			}
			for (int yy = 0; yy < entry.SpacesOccupiedY; yy++)
			{
				for (int xx = 0; xx < entry.SpacesOccupiedX; xx++)
				{
					if (MatchAnyTag(xx + x, yy + y, tags))
					{
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Compares with exact, case-sensitive string equality and returns on the first shared tag.
		/// </summary>
		public bool MatchAnyTag(int x, int y, string[] tagArray)
		{
			string[] currentTags = GetTags(x, y);
			bool isValid = false;
			foreach (string a in tagArray)
			{
				foreach (string b in currentTags)
				{
					if (a == b)
					{
						isValid = true;
						break;
					}
				}
				if (isValid)
				{
					break;
				}
			}
			return isValid;
		}
		/// <summary>
		/// A shared buffer cleared on each call; ToArray hands callers their own copy, and
		/// extensions append to this list directly.
		/// </summary>
		private readonly List<string> reusagleTagsList = new List<string>();
		/// <summary>
		/// For a 5x5 grid, cell (4,0) gets minY, maxX and safe. With CountX 1, x=0 gets minX but
		/// never maxX, because of the else-if. Coordinates outside the grid get an empty array.
		/// </summary>
		public string[] GetTags(int x, int y)
		{
			if (x < 0 || y < 0 || x > CountX - 1 || y > CountY - 1)
			{
				return new string[0];
			}
			else
			{
				reusagleTagsList.Clear();

				// tag: blocking
				if (CurrentPrefabMap != null)
				{
					PrefabEntry entry = CurrentPrefabMap.GetEntryOwner(x, y);
					if (entry != null && entry.Blocking)
					{
						reusagleTagsList.Add("blocking");
					}
				}

				// tag: minX/maxX/minY/maxY
				if (x == 0) // min x
				{
					reusagleTagsList.Add("minX");
				}
				else if (x == CountX - 1) // max x
				{
					reusagleTagsList.Add("maxX");
				}
				if (y == 0) // min y
				{
					reusagleTagsList.Add("minY");
				}
				else if (y == CountY - 1) // max y
				{
					reusagleTagsList.Add("maxY");
				}

				// tag: safe
				if (y == 0 || y == CountY - 1 || (safeMap != null && safeMap[x, y]))
				{
					reusagleTagsList.Add("safe");
				}

				foreach (SpawnGridExtension extension in Extensions)
				{
					extension.Tag(x, y, reusagleTagsList);
				}

				return reusagleTagsList.ToArray();
			}
		}
		/// <summary>
		/// Indexed [x,y] and rebuilt on every Load; null before the first Load.
		/// </summary>
		private bool[,] safeMap = null;

		/// <summary>
		/// Lowers every cell by half a unit; the gizmo subtracts it again so the wire cubes sit on
		/// the unbiased cell centre.
		/// </summary>
		private static readonly Vector3 LocalBias = new Vector3(0.0f, -0.5f, 0.0f);
		/// <summary>
		/// Each extension adds to the same offset in GetComponents order, so the offsets
		/// accumulate.
		/// </summary>
		public Vector3 GetLocalOffset(int x, int y)
		{
			Vector3 offset = Vector3.zero;
			foreach (SpawnGridExtension extension in Extensions)
			{
				extension.OffsetPosition(x, y, ref offset);
			}
			return offset;
		}
		public Vector3 GetLocalPosition(int x, int y)
		{
			// Grid x maps to local X and grid y to local Z; cell (2,3) with no offsets sits at
			// (2,-0.5,3).
			return new Vector3(x, 0.0f, y) + GetLocalOffset(x, y) + LocalBias;
		}
		public Quaternion GetLocalRotation(int x, int y)
		{
			return Quaternion.identity;
		}
		[NonSerialized]
		public PrefabMap CurrentPrefabMap = null;

		#endregion

		#region Overlap Testing

		/// <summary>
		/// Works in cell units; Rect.Overlaps uses strict comparisons, so a 2-wide entry at x=0 and
		/// one at x=2 only touch and do not count.
		/// </summary>
		private bool Overlaps(PrefabEntry entry1, int offsetX1, int offsetY1, PrefabEntry entry2, int offsetX2, int offsetY2)
		{
			Rect rect1 = new Rect(offsetX1, offsetY1, entry1.SpacesOccupiedX, entry1.SpacesOccupiedY);
			Rect rect2 = new Rect(offsetX2, offsetY2, entry2.SpacesOccupiedX, entry2.SpacesOccupiedY);
			return rect1.Overlaps(rect2);
		}

		/// <summary>
		/// Starts from Prefabs and lets each extension replace it by ref, so the last extension's
		/// choice wins; a null result turns that cell's gizmo red.
		/// </summary>
		private PrefabCollection GetPrefabCollection(int x, int y)
		{
			PrefabCollection prefabCollection = Prefabs;
			for (int i = 0, count = Extensions.Length; i < count; i++)
			{
				Extensions[i].SwapPrefabCollection(x, y, ref prefabCollection);
			}
			return prefabCollection;
		}

		// meant for world-generation
		public void SpawnNow(PrefabEntry prefabEntry, Vector3 localPosition, Quaternion localRotation)
		{
			GameObject spawnedGameObject = null;

			// create prefab
			Vector3 position = transform.TransformPoint(localPosition + prefabEntry.Prefab.transform.position);
			Quaternion rotation = transform.rotation * prefabEntry.Prefab.transform.rotation * localRotation;
			spawnedGameObject = Instantiate(prefabEntry.Prefab, position, rotation) as GameObject;
			// Both spawn events fire before parenting and before the material and layer overrides,
			// so listeners see the object before those changes.
			Spawn.FireGlobalOnSpawned(prefabEntry.Prefab, spawnedGameObject);
			if (spawnedGameObject != null)
			{
				if (OnSpawned != null)
				{
					OnSpawned.Invoke(spawnedGameObject);
				}
			}

			// configure prefab
			spawnedGameObject.hideFlags = HideFlags.DontSave & ~HideFlags.NotEditable;
			// Keeping the world pose preserves the computed placement; parenting also lets Unload
			// find and destroy the object.
			spawnedGameObject.transform.SetParent(transform, true);
			if (ForcedBlockProperties != null)
			{
				BlockProperties spawnedBlockProperties = spawnedGameObject.GetComponentInChildren<BlockProperties>();
				if (spawnedBlockProperties != null)
				{
					spawnedBlockProperties.CopyFrom(ForcedBlockProperties);
				}
			}
			if (ForceMaterial != null)
			{
				Renderer[] spawnedRenderers = spawnedGameObject.GetComponentsInChildren<Renderer>();
				foreach (Renderer spawnedRenderer in spawnedRenderers)
				{
					spawnedRenderer.sharedMaterial = ForceMaterial;
				}
			}
			if (ForceLayer)
			{
				try
				{
					int forcedLayer = LayerMask.NameToLayer(ForcedLayerName);
					if (forcedLayer < 0)
						throw new System.ArgumentException(ForcedLayerName);
					Transform[] spawnedTransforms = spawnedGameObject.GetComponentsInChildren<Transform>();
					foreach (Transform spawnedTransform in spawnedTransforms)
					{
						spawnedTransform.gameObject.layer = forcedLayer;
					}
				}
				catch
				{
					Debug.Log("Layer Doesn't Exist? " + ForcedLayerName);
				}
			}
		}
		private void Load()
		{
			// A fixed seed in edit mode makes the editor preview repeat the same layout.
			if (!Application.isPlaying)
			{
				UnityEngine.Random.seed = 0;
			}
			// Clears the old children first, so reloading does not stack a second copy.
			Unload();
			safeMap = SpawnGridPath.BuildMap(CountX, CountY, 3, -1); // create 'safe' pathing
			CurrentPrefabMap = new PrefabMap(CountX, CountY, GetPrefabCollection, GetLocalOffset);
			for (int yi = 0; yi < CountY; yi++)
			{
				for (int xi = 0; xi < CountX; xi++)
				{
					// spawn me
					PrefabEntry entry = CurrentPrefabMap.GetEntry(xi, yi);
					if (entry != null && entry.Prefab != null)
					{
						SpawnNow(entry, GetLocalPosition(xi, yi), GetLocalRotation(xi, yi));
					}

					// spawn an other
					PrefabEntry entryOwner = CurrentPrefabMap.GetEntryOwner(xi, yi);
					// Extension extra spawns run for every cell whose owning entry exists and is
					// not blocking.
					if (entryOwner != null && !entryOwner.Blocking)
					{
						for (int i = 0, count = Extensions.Length; i < count; i++)
						{
							Extensions[i].SpawnAdditionalPrefabs(xi, yi);
						}
					}
				}
			}
		}
		private void Unload()
		{
			List<Transform> children = new List<Transform>();
			// Children are collected first so the destroy loop does not change the transform
			// hierarchy it is walking. DestroyImmediate works in edit mode and removes every
			// child, not only spawned ones.
			foreach (Transform child in transform)
			{
				children.Add(child);
			}
			foreach (Transform child in children)
			{
				DestroyImmediate(child.gameObject);
			}
		}

		#endregion

		#region Unity Events
		private void OnEnable()
		{
			ForcedBlockProperties = this.GetComponent<BlockProperties>();
			if (RoomLengthSetsX || RoomLengthSetsY)
			{
				// Prefers the current segment's InstanceProperties and falls back to a
				// SegmentProperties on a parent.
				WorldBuilderSegment current = WorldBuilderSegment.Current;
				if (current != null)
				{
					SegmentProperties properties = current.InstanceProperties != null ? current.InstanceProperties : GetComponentInParent<SegmentProperties>();
					if (properties != null)
					{
						int length = Mathf.RoundToInt(properties.RoomLength);
						if (RoomLengthSetsX)
						{
							CountX = length + RoomLengthOffsetX;
						}
						if (RoomLengthSetsY)
						{
							CountY = length + RoomLengthOffsetY;
						}
					}
				}
			}
			// Extensions are initialized after any resize and before Load, so they see the final
			// grid size.
			for (int i = 0, count = Extensions.Length; i < count; i++)
			{
				Extensions[i].Initialize();
			}
			Load();
		}
		private void OnDisable()
		{
		}
		private void OnDrawGizmosSelected()
		{
			Gizmos.matrix = this.transform.localToWorldMatrix;
			for (int yi = 0; yi < CountY; yi++)
			{
				for (int xi = 0; xi < CountX; xi++)
				{
					Gizmos.color = new Color(1.0f, 1.0f, 1.0f, 0.1f);
					// Cells without a prefab collection are drawn in stronger red instead of faint
					// white.
					if (GetPrefabCollection(xi, yi) == null)
					{
						Gizmos.color = new Color(1.0f, 0.0f, 0.0f, 0.25f);
					}
					Gizmos.DrawWireCube(GetLocalPosition(xi, yi) - LocalBias, Vector3.one);
				}
			}
		}
		#endregion
	}
}
