/*
 * Extension methods that pick single elements out of any sequence or any sequence of key/value
 * pairs, and that shuffle lists in place. The pickers walk the sequence with foreach and return
 * the type's default value when it is empty. The Last-style methods read every element, and the
 * First-style ones stop after one. Minimum makes a single pass using a comparison the caller
 * supplies.
 */
using System.Collections;
using System.Collections.Generic;

public static class ContainerExtensions
{
    /// <summary>
    /// Walks the whole sequence and keeps overwriting the result, so it always costs a full pass;
    /// an empty sequence returns default(T).
    /// </summary>
    public static T Last<T>(this IEnumerable<T> container)
    {
        T last = default(T);

        foreach (T t in container)
        {
            last = t;
        }

        return last;
    }


    /// <summary>
    /// Takes the first element and breaks out of the loop; on an empty sequence the result is
    /// default(T), which a caller cannot tell apart from a stored default.
    /// </summary>
    public static T First<T>(this IEnumerable<T> container)
    {
        T first = default(T);

        foreach (T t in container)
        {
            first = t;
            break;
        }

        return first;
    }



    /// <summary>
    /// Returns the value, not the key, of the first pair, or default(T2) when there are no pairs.
    /// </summary>
    public static T2 First<T1, T2>(this IEnumerable<KeyValuePair<T1, T2>> dictionary)
    {
        T2 first = default(T2);

        foreach (var kvp in dictionary)
        {
            first = kvp.Value;
            break;
        }

        return first;
    }


    public static T2 Last<T1, T2>(this IEnumerable<KeyValuePair<T1, T2>> dictionary)
    {
        T2 last = default(T2);

        foreach (var kvp in dictionary)
        {
            last = kvp.Value;
        }

        return last;
    }


    /// <summary>
    /// Like Last for pairs but keeps the key; a full pass, and default(T1) when empty.
    /// </summary>
    public static T1 LastKey<T1, T2>(this IEnumerable<KeyValuePair<T1, T2>> dictionary)
    {
        T1 last = default(T1);

        foreach (var kvp in dictionary)
        {
            last = kvp.Key;
        }

        return last;
    }


    /// <summary>
    /// Fisher-Yates shuffle in place, drawing one number from the battle's random sequence per
    /// step, so the same sequence position gives the same order.
    /// </summary>
    public static void Shuffle<T>(this IList<T> list, RandomSequence random)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = random.Next(i + 1);
            T t = list[i];
            list[i] = list[j];
            list[j] = t;
        }
    }


    /// <summary>
    /// Same Fisher-Yates loop as the RandomSequence overload, but drawing from System.Random; j
    /// lies in 0..i, so an element may stay in place, and lists of zero or one element are left
    /// untouched.
    /// </summary>
    public static void Shuffle<T>(this IList<T> list, System.Random random)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = random.Next(i + 1);
            T t = list[i];
            list[i] = list[j];
            list[j] = t;
        }
    }


    /// <summary>
    /// The element that sorts first under the comparison, the earliest one on ties. An empty
    /// sequence returns default(T).
    /// </summary>
    public static T Minimum<T>(this IEnumerable<T> container, System.Comparison<T> comparison)
    {
        T minimum = default(T);
        // found records whether minimum holds a real element yet, so the first element is taken
        // without ever comparing against default(T).
        bool found = false;

        foreach (T t in container)
        {
            if (!found || comparison(t, minimum) < 0)
            {
                minimum = t;
                found = true;
            }
        }

        return minimum;
    }
}
