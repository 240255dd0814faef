/*
 * Wraps a Dictionary so that the IDictionary members read and change it while holding one private
 * lock object, which lets several threads share one instance. Keys, Values and both GetEnumerator
 * methods copy the contents into a List inside the lock and hand out that copy. Callers therefore
 * iterate a snapshot that later writes do not affect. The lock only applies to calls made through
 * this wrapper's own members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace FenbeRex.BelveRex
{
    [Serializable]
    [ComVisible(true)]
    [ProgId("DictionaryGuard")]
    [GuidAttribute("2BC5C421-0B29-4299-AAD9-5C3F7270D7A8")]
    public class DictionaryGuard<T1, T2> : IDictionary<T1, T2>
    {
        /// <summary>
        /// The wrapped dictionary that each locked member reads or changes.
        /// </summary>
        private Dictionary<T1, T2> m_DeviceOperationsCmdStr;
        /// <summary>
        /// Lock target used by the locked members; each constructor sets it, so none of them ever
        /// locks on null.
        /// </summary>
        private object m_Guard;
        /// <summary>
        /// Gives direct access to the wrapped dictionary instance itself, and this accessor does
        /// not take m_Guard.
        /// </summary>
        public Dictionary<T1, T2> DeviceOperationsCmdStr
        {
            get { return m_DeviceOperationsCmdStr; }
            set { m_DeviceOperationsCmdStr = value; }
        }

        public DictionaryGuard()
        {
            m_DeviceOperationsCmdStr = new Dictionary<T1, T2>();
            m_Guard = new object();
        }
        public DictionaryGuard(int capacity)
        {
            m_DeviceOperationsCmdStr = new Dictionary<T1, T2>(capacity);
            m_Guard = new object();
        }
        public DictionaryGuard(Dictionary<T1, T2> dictionary)
        {
            // The argument's entries are copied into a new Dictionary, so later changes to the
            // argument do not reach this wrapper; a null argument makes the Dictionary constructor
            // throw ArgumentNullException.
            m_DeviceOperationsCmdStr = new Dictionary<T1, T2>(dictionary);
            m_Guard = new object();
        }


        #region IDictionary<T1,T2> Members

        public void Add(T1 key, T2 value)
        {
            lock (m_Guard)
            {
                // A duplicate key throws ArgumentException as Dictionary.Add does; the lock
                // statement still releases m_Guard when it throws.
                m_DeviceOperationsCmdStr.Add(key, value);
            }
        }

        public bool ContainsKey(T1 Key)
        {
            Boolean bRes = true;
            lock (m_Guard)
            {
                bRes = m_DeviceOperationsCmdStr.ContainsKey(Key);
            }
            return bRes;
        }

        public ICollection<T1> Keys
        {
            get {
                lock (m_Guard)
                {
                    // ToList copies the keys while locked, so the returned list keeps its size:
                    // with 3 keys, a later Add still leaves the returned list at 3.
                    return m_DeviceOperationsCmdStr.Keys.ToList();
                }
            }
        }

        public bool Remove(T1 Key)
        {
            lock (m_Guard)
            {
                return m_DeviceOperationsCmdStr.Remove(Key);
            }
        }

        public bool TryGetValue(T1 key, out T2 value)
        {
            lock (m_Guard)
            {
                return m_DeviceOperationsCmdStr.TryGetValue(key, out value);
            }
        }

        public ICollection<T2> Values
        {
            get {
                lock (m_Guard)
                {
                    return m_DeviceOperationsCmdStr.Values.ToList();
                }
            }
        }

        public T2 this[T1 key]
        {
            get
            {
                lock (m_Guard)
                {
                    // A missing key throws KeyNotFoundException; TryGetValue is the non-throwing
                    // way to read.
                    return m_DeviceOperationsCmdStr[key];
                }
            }
            set
            {
                lock (m_Guard)
                {
                    // Unlike Add, the indexer setter overwrites an existing key instead of
                    // throwing.
                    m_DeviceOperationsCmdStr[key] = value;
                }
            }
        }

        #endregion

        #region ICollection<KeyValuePair<T1,T2>> Members

        public void Add(KeyValuePair<T1, T2> item)
        {
            lock (m_Guard)
            {
                ((ICollection<KeyValuePair<T1, T2>>)m_DeviceOperationsCmdStr).Add(item);
            }
        }

        public void Clear()
        {
            lock (m_Guard)
            {
                m_DeviceOperationsCmdStr.Clear();
            }
        }

        public bool Contains(KeyValuePair<T1, T2> item)
        {
            lock (m_Guard)
            {
                return ((ICollection<KeyValuePair<T1, T2>>)m_DeviceOperationsCmdStr).Contains(item);
            }
        }

        public void CopyTo(KeyValuePair<T1, T2>[] array, int arrayIndex)
        {
            lock (m_Guard)
            {
                ((ICollection<KeyValuePair<T1, T2>>)m_DeviceOperationsCmdStr).CopyTo(array, arrayIndex);
            }
        }

        public int Count
        {
            get {
                lock (m_Guard)
                {
                    return m_DeviceOperationsCmdStr.Count;
                }
            }
        }

        bool ICollection<KeyValuePair<T1,T2>>.IsReadOnly
        {
            // Forwards to the inner Dictionary without locking; a plain Dictionary reports false
            // here.
            get { return ((ICollection<KeyValuePair<T1, T2>>)m_DeviceOperationsCmdStr).IsReadOnly; }
        }

        public bool Remove(KeyValuePair<T1, T2> item)
        {
            lock (m_Guard)
            {
                return ((ICollection<KeyValuePair<T1, T2>>)m_DeviceOperationsCmdStr).Remove(item);
            }
        }

        #endregion

        #region IEnumerable<KeyValuePair<T1,T2>> Members

        IEnumerator<KeyValuePair<T1, T2>> IEnumerable<KeyValuePair<T1, T2>>.GetEnumerator()
        {
            lock (m_Guard)
            {
                // The list is built inside the lock, but enumeration happens after the lock is
                // released and runs over that copy, so concurrent writes cannot invalidate it; the
                // cast boxes the List enumerator into the interface.
                return (IEnumerator<KeyValuePair<T1, T2>>)m_DeviceOperationsCmdStr.ToList().GetEnumerator();
            }
        }

        #endregion
        #region IEnumerable Members

        public System.Collections.IEnumerator GetEnumerator()
        {
            lock (m_Guard)
            {
                // Non-generic enumeration takes the same snapshot as the generic one above.
                return (System.Collections.IEnumerator)m_DeviceOperationsCmdStr.ToList().GetEnumerator();
            }
        }

        #endregion
    }
}
