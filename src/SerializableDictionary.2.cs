using UnityEngine;

/// <summary>
/// Generic holder exposing a single data field.
/// </summary>
public static class SerializableDictionary
{
    public class Storage<T>
    {
        public T data;
    }
}
