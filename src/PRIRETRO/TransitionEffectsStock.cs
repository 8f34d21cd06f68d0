/*
 * Asset listing the available transition strategies, looked up by Id with a fallback to the entry
 * named by defaultId.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Architecture;
using JetBrains.Annotations;

namespace PRIRETRO
{
    [CreateAssetMenu(fileName = "TransitionEffectsStock", menuName = "Stocks/TransitionEffectsStock")]
    [Serializable]
    public class TransitionEffectsStock : ScriptableObject
    {
        public string defaultId = "default";
        public List<TransitionEffectBase> available;

        /// <summary>
        /// True when defaultId is set and names an entry in available.
        /// </summary>
        bool validateDefaultId
        {
            get => !string.IsNullOrEmpty(defaultId) && GetById(defaultId) != null;
        }

        [CanBeNull]
        public TransitionEffectBase GetById(string id)
        {
            // Returns the first entry whose Id matches, or null if none does.
            return available.Find(e => e.Id.EqualsEx(id));
        }

        public TransitionEffectBase GetByIdOrDefault([CanBeNull] string id)
        {
            // Falls back to the defaultId entry; the result is still null if neither Id is found.
            return GetById(id) ?? GetById(defaultId);
        }
    }
}
