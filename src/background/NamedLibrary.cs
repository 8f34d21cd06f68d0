using System;
using System.Collections.Generic;
using Architecture;
using JetBrains.Annotations;
using UnityEngine;

namespace Background
{
    /// <summary>
    /// Named entries of one kind of background data, kept as an asset.
    /// </summary>
    public abstract class NamedLibrary<TEntry> : ScriptableObject where TEntry : NamedLibraryEntry
    {
        public List<TEntry> entries = new List<TEntry>();

        [CanBeNull]
        public TEntry GetLibraryEntryByName(string name) => entries.Find(e => e.Name.EqualsEx(name));
    }

    [Serializable]
    public abstract class NamedLibraryEntry
    {
        public string Name;
    }
}
