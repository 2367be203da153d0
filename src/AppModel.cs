/*
 * Keeps collections and effects in dictionaries keyed by id. The two Set methods fill them and the
 * getters then query them. Both Set methods must run first, or the getters hit null dictionaries.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class AppModel 
{
	public Dictionary<int, EffectData> Effects { get; private set; }
	
	public Dictionary<int, CollectionData> Collections { get; private set; }

	/// <summary>
	/// Replaces any earlier collections. A duplicate id makes Add throw ArgumentException and
	/// leaves the dictionary partly filled.
	/// </summary>
	public void SetCollectionsData (List<CollectionData> collections) {
        collections = collections.OrderBy(c => c.sort_index).ToList();

        Collections = new Dictionary<int, CollectionData>();

	    foreach (var collectionData in collections) {
	        Collections.Add(collectionData.id, collectionData);
	    }
    }

	public void SetEffectsData (List<EffectData> effects) {
        Effects = new Dictionary<int, EffectData>();

        foreach (var effectData in effects) {
            Effects.Add(effectData.id, effectData);
        }
    }

	public List<EffectData> GetEffectsByCollectionId (int collectionId) {
        return Effects.Values.Where(x => x.collection_id == collectionId).ToList();
    }

	public List<CollectionData> GetCollectionsList () {
        // Only collections flagged isValid are returned.
        return Collections.Values.Where(x => x.isValid).ToList();
    }

	public void  SortCollections (List<int> queue) {
		
	}
}
