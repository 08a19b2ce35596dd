/*
 * A serializable name and key pair whose constructor stores both values exactly as given.
 */
using System;

namespace RemoteMaster
{
    [Serializable()]
    internal sealed class Metadata
    {
        public string Name;
        public string Key;

        public Metadata(string name, string key)
        {
            Name = name;
            Key = key;
        }
    }
}
