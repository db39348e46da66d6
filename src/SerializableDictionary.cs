/*
 * Lets Unity serialize dictionaries. Before serialization the entries are copied into parallel key
 * and value arrays. After deserialization the dictionary is rebuilt from those arrays. The
 * two-argument form stores values directly. The three-argument form wraps each value in a Storage
 * object, as ColorArrayStorage does for Color[]. The closed subclasses at the top give the
 * serializer concrete types.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;


// Dictionaries don't get serialized because they are implemented as a
// hash table and each key's hash code is likely to change with each
// deserialization.

[Serializable]
public class StringStringDictionary : SerializableDictionary<string, string> { }

[Serializable]
public class ObjectColorDictionary : SerializableDictionary<UnityEngine.Object, Color> { }

[Serializable]
public class ColorArrayStorage : SerializableDictionary.Storage<Color[]> { }
[Serializable]
public class StringColorArrayDictionary : SerializableDictionary<string, Color[], ColorArrayStorage> { }

/// <summary>
/// A plain serializable value type used by QuaternionMyClassDictionary.
/// </summary>
[Serializable]
public class MyClass
{
    public int i;
    public string str;
}

[Serializable]
public class QuaternionMyClassDictionary : SerializableDictionary<Quaternion, MyClass> { }

public abstract class SerializableDictionaryBase<TKey, TValue, TValueStorage> :
        Dictionary<TKey, TValue>, ISerializationCallbackReceiver
{
    /// <summary>
    /// These arrays hold data only between OnBeforeSerialize and OnAfterDeserialize. A successful
    /// rebuild sets both back to null.
    /// </summary>
    [SerializeField]
    private TKey[] m_keys;
    [SerializeField]
    private TValueStorage[] m_values;

    protected abstract void SetValue(TValueStorage[] storage, int i, TValue value);
    protected abstract TValue GetValue(TValueStorage[] storage, int i);

    public SerializableDictionaryBase() {
    }

    /// <summary>
    /// Capacity is preset to the source's count. Entries are added through the indexer.
    /// </summary>
    public SerializableDictionaryBase(IDictionary<TKey, TValue> dict) : base(dict.Count) {
        foreach (var kvp in dict) {
            this[kvp.Key] = kvp.Value;
        }
    }

    protected SerializableDictionaryBase(SerializationInfo info, StreamingContext context) : base(info, context) { }

    // save the dictionary to lists
    public void OnBeforeSerialize() {
        // Both arrays are sized to Count. The enumeration index i pairs each key with its value.
        int n = Count;
        m_keys = new TKey[n];
        m_values = new TValueStorage[n];

        int i = 0;
        foreach (KeyValuePair<TKey, TValue> kvp in this) {
            m_keys[i] = kvp.Key;
            SetValue(m_values, i, kvp.Value);
            i++;
        }
    }

    // load dictionary from lists
    public void OnAfterDeserialize() {
        // If either array is null or their lengths differ, the current contents are left
        // untouched. Rebuilding uses the indexer, so for duplicate keys the later value wins: keys
        // [a, a] with values [1, 2] give a = 2.
        if ((m_keys != null) && (m_values != null) && (m_keys.Length == m_values.Length)) {
            Clear();
            int n = m_keys.Length;
            for (int i = 0; i < n; ++i) {
                this[m_keys[i]] = GetValue(m_values, i);
            }

            m_keys = null;
            m_values = null;
        }
    }

    public void CopyFrom(IDictionary<TKey, TValue> dict) {
        Clear();
        foreach (var kvp in dict) {
            this[kvp.Key] = kvp.Value;
        }
    }
}

public class SerializableDictionary<TKey, TValue> : SerializableDictionaryBase<TKey, TValue, TValue> {
    public SerializableDictionary() {
    }

    public SerializableDictionary(IDictionary<TKey, TValue> dict) : base(dict) {
    }

    protected SerializableDictionary(SerializationInfo info, StreamingContext context)
        : base(info, context) {
    }

    protected override TValue GetValue(TValue[] storage, int i) {
        return storage[i];
    }

    protected override void SetValue(TValue[] storage, int i, TValue value) {
        storage[i] = value;
    }
}

public class SerializableDictionary<TKey, TValue, TValueStorage> :
        SerializableDictionaryBase<TKey, TValue, TValueStorage>
        where TValueStorage : SerializableDictionary.Storage<TValue>, new() {
    public SerializableDictionary() {
    }

    public SerializableDictionary(IDictionary<TKey, TValue> dict) : base(dict) {
    }

    protected SerializableDictionary(SerializationInfo info, StreamingContext context)
        : base(info, context) {
    }

    protected override TValue GetValue(TValueStorage[] storage, int i) {
        return storage[i].data;
    }

    protected override void SetValue(TValueStorage[] storage, int i, TValue value) {
        // A fresh wrapper is created for each entry, which is why TValueStorage must have a
        // parameterless constructor.
        storage[i] = new TValueStorage();
        storage[i].data = value;
    }
}

/// <summary>
/// This non-generic static class shares its name with the generic dictionaries. It exists to hold
/// Storage&lt;T&gt;, which the three-argument form's constraint refers to.
/// </summary>
public static class SerializableDictionary
{
    public class Storage<T>
    {
        public T data;
    }
}
