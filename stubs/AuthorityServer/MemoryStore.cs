// Stand-in for the authority server: the one in-memory store behind discovery and line items.
using System;
using System.Collections.Generic;
using System.Linq;

namespace PriraTor.AuthorityServer.StandIn
{
    /// <summary>
    /// Items kept in order under the id of their owner; top-level sets are kept under Guid.Empty.
    /// </summary>
    internal class MemoryStore<T> where T : class
    {
        private readonly Dictionary<Guid, List<T>> _lists = new Dictionary<Guid, List<T>>();
        private readonly Func<T, Guid> _getKey;

        public MemoryStore(Func<T, Guid> get_key)
        {
            _getKey = get_key;
        }

        public List<T> List(Guid owner)
        {
            if (!_lists.TryGetValue(owner, out var list))
            {
                list = new List<T>();
                _lists[owner] = list;
            }
            return list;
        }

        public T Find(Guid owner, Guid key)
        {
            return List(owner).FirstOrDefault(item => _getKey(item) == key);
        }

        /// <summary>
        /// Puts the items in the order of the keys, which must be exactly the owner's item keys.
        /// </summary>
        public bool Reorder(Guid owner, IList<Guid> keys)
        {
            var list = List(owner);
            if (keys.Count != list.Count || !list.Select(_getKey).OrderBy(k => k).SequenceEqual(keys.OrderBy(k => k)))
            {
                return false;
            }
            var ordered = keys.Select(key => Find(owner, key)).ToList();
            list.Clear();
            list.AddRange(ordered);
            return true;
        }
    }
}
