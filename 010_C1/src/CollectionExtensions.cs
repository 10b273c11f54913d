/*
 * Null-tolerant iteration helpers, and each method returns without doing anything when the
 * sequence or the action is null.
 */
using System;
using System.Collections;
using System.Collections.Generic;

internal static class CollectionExtensions
{
    public static void ForEachObject<T>(this IEnumerable enumerable, Action<T> action)
    {
        if (enumerable == null || action == null) return;

        foreach (var item in enumerable)
        {
            // Items that are null or not of type T fail this test and are skipped, which lets an
            // untyped sequence such as Enum.GetValues be walked as T.
            if (item is T)
            {
                T o = (T)item;
                action(o);
            }
        }
    }

    public static void ForEach<T>(this IEnumerable<T> enumerable, Action<T> action)
    {
        if (enumerable == null || action == null) return;

        foreach (var item in enumerable)
        {
            action(item);
        }
    }

    public static void ForEachPair<K, V>(this IDictionary<K, V> dictonary, Action<K, V> action)
    {
        if (dictonary == null || action == null) return;

        foreach (var pair in dictonary)
        {
            action(pair.Key, pair.Value);
        }
    }
}
