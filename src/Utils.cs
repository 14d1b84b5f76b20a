using System.Collections.Generic;

namespace ShiningExhibitsPlus.Utils;

public static class KeyValuePairExtensions {
    /// <summary>The deconstruction that KeyValuePair lacks on net472.</summary>
    public static void Deconstruct<TKey, TValue>(this KeyValuePair<TKey, TValue> pair, out TKey key, out TValue value) {
        key = pair.Key;
        value = pair.Value;
    }
}
