using System;
using SolneZo.Core;
using SolneZo.Core.Utilities;
using Openlabs.Mgcxm.Common;
using Openlabs.Mgcxm.Internal;

namespace SolneZo.Core
{
    /// <summary>
    /// Wraps a uuid string; equality compares the raw strings, so differently formatted forms of
    /// one Guid are not equal.
    /// </summary>
    public struct UUID : IEquatable<UUID>, ICloneable
    {
        private static readonly string EMPTY_GUID = "00000000000000000000000000000000";
        
        /// <summary>
        /// The empty guid used to compare against in logic.
        /// </summary>
        public static readonly UUID Empty = new UUID();
        
        /// <summary>
        /// The internal guid object created from the uuid value.
        /// </summary>
        private Guid _guid;
        
        /// <summary>
        /// This is the uuid original string
        /// </summary>
        private readonly string _uuid;
        
        public UUID()
        {
            _guid = Guid.Empty;
            _uuid = "";
            // The default and the empty value both hold 32 zeros, so UUID.Empty and new UUID()
            // compare equal.
            if (string.IsNullOrEmpty(_uuid)) _uuid = EMPTY_GUID;
        }

        /// <summary>
        /// Guid.ToString gives the 36-character hyphenated form, which ParseGuid also accepts.
        /// </summary>
        public UUID(Guid value) : this(value.ToString()) { }

        public UUID(string value) : this()
        {
            _uuid = value;
        }

        public UUID(UUID value) : this()
        {
            _guid = value._guid;
            _uuid = value._uuid;
        }
        
        public static UUID Create(string value) => new UUID(value);

        public static UUID Create(Guid value) => new UUID(value);

        /// <summary>
        /// Hashes a new random Guid, so each call gives another id.
        /// </summary>
        public static UUID CreateUnique() => UUID.Create(SolneZo.Core.Crypto.StringHash.MD5Hash(Guid.NewGuid().ToString()));

        /// <summary>
        /// This performs the actual copy of the UUID.
        /// To add addtional fields to the Guid, do it here.
        /// </summary>
        /// <param name="from">from value</param>
        /// <param name="to">to value</param>
        public static void CopyTo(UUID from, ref UUID to)
        {
            to = (UUID) from.Clone();
        }
        
        /// <summary>
        /// Compares the raw strings, as == does.
        /// </summary>
        public bool Equals(UUID other) => other.UuidValue == UuidValue;

        public static explicit operator UUID(string str) => Create(str);

        public static bool operator ==(UUID x, UUID y)
        {
            return x.UuidValue == y.UuidValue;
        }
        
        public static bool operator !=(UUID x, UUID y)
        {
            return x.UuidValue != y.UuidValue;
        }
        
        public override string ToString()
        {
            return _uuid;
        }
        
        public override int GetHashCode()
        {
            int sum = UuidValue.GetSum();
            int hash = UuidValue.GetHashCode();
            // Keeps few bits. For example, a hash of 0 and a sum of 0 give 2, so collisions are
            // common.
            return (hash << 2 ^ sum) >> 24 ^ 2;
        }
        
        public object Clone() => new UUID(this);
        
        /// <summary>
        /// The guid value of the uuid, parsed on first request
        /// </summary>
        public Guid GuidValue
        {
            // Parses lazily and caches the result. A string that does not parse stays Guid.Empty
            // and is parsed again on every read.
            get => 
                _guid != Guid.Empty 
                    ? _guid 
                    : _guid = _uuid.ParseGuid();
        }
        
        /// <summary>
        /// Gets a string value of the UUID; a default(UUID), such as an unset field, gives the
        /// empty value.
        /// </summary>
        public string UuidValue => _uuid ?? EMPTY_GUID;
    }
}
