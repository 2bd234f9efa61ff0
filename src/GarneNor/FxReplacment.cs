/*
 * Swaps the effect prefabs that play when a piece is placed or hit for same-named prefabs from a
 * list given through setInstance. ReplaceFxOnPiece reads the Piece place effects and the WearNTear
 * hit effects of an object and passes each array to findEffectsAndChange. That method edits the
 * entries in place, matching by exact name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Random = UnityEngine.Random;

namespace GarneNor
{
    public class FxReplacment
    {
        
        /// <summary>
        /// Holds the replacement candidates; setInstance must run before any replacement, and each
        /// call replaces the list reference.
        /// </summary>
        private List<GameObject> allPrefabs;
        public void setInstance(List<GameObject> gameObjects)
        {

            allPrefabs = gameObjects;
        }

        public void ReplaceFxOnPiece(GameObject gameObject)
        {
            
            if (gameObject == null)
            {
                Debug.LogWarning("GARNENOR: GameObject not found");
                return;
            }

            var piece = gameObject.GetComponent<Piece>();
            var wearnTear =  gameObject.GetComponent<WearNTear>();
            if (piece != null && piece.m_placeEffect != null)
            {
                findEffectsAndChange(piece.m_placeEffect.m_effectPrefabs);
            }
            if (wearnTear != null && wearnTear.m_hitEffect != null)
            {
                findEffectsAndChange(wearnTear.m_hitEffect.m_effectPrefabs);
            }
            
            
            
        }
        /// <summary>
        /// An entry with no prefab, or whose name has no match, keeps its current prefab; a null or
        /// empty array only logs an error.
        /// </summary>
        private void findEffectsAndChange(EffectList.EffectData[] effects)
        {
            if (effects == null || effects.Length == 0)
            {
                Debug.LogError("GARNENOR: Effects in Method are empty");
                return;
            }

            foreach (EffectList.EffectData effect in effects)
            {
                if (effect.m_prefab != null)
                {
                    string effectName = effect.m_prefab.name;
                    GameObject newPrefab = allPrefabs.Find(x => x.name == effectName);
                    if (newPrefab == null)
                    {
                        Debug.LogWarning("GARNENOR: Replace Effect not found: " + effectName );
                        continue;
                    }
                    
                    effect.m_prefab = newPrefab;
                }
            }
        }
        

    }


    
}
