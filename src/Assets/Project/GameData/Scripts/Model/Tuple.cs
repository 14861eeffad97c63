/*
 * A serializable, mutable pair of public fields with value-based equality. Equals compares both
 * fields with the default equality comparer of each type argument. The == and != operators treat
 * two nulls as equal and one null as unequal before comparing fields. GetHashCode combines both
 * field hashes so that equal pairs hash alike as dictionary keys.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class Tuple<T1, T2>
{
    public T1 first;
    public T2 second;

    public Tuple(T1 first, T2 second)
    {
        this.first = first;
        this.second = second;
    }

    public override string ToString()
    {
        return string.Format("<{0}, {1}>", first, second);
    }

    public override int GetHashCode()
    {
        // Starts from 17 and folds in each field by multiplying by 23, so swapping first and
        // second generally gives a different hash.
        int hash = 17;
        hash = hash * 23 + first.GetHashCode();
        hash = hash * 23 + second.GetHashCode();
        return hash;
    }

    public override bool Equals(object obj)
    {
        // The as-cast yields null both for null and for any other type, including a Tuple with
        // different type arguments, so all of these return false.
        var t = obj as Tuple<T1, T2>;
        if (ReferenceEquals(t, null))
        {
            return false;
        }
        return item1Comparer.Equals(this.first, t.first) && item2Comparer.Equals(this.second, t.second);
    }
    /// <summary>
    /// These are static per closed generic type, so each Tuple&lt;T1, T2&gt; instantiation caches
    /// its own pair of default comparers.
    /// </summary>
    private static readonly IEqualityComparer item1Comparer = EqualityComparer<T1>.Default;
    private static readonly IEqualityComparer item2Comparer = EqualityComparer<T2>.Default;

    private static bool IsNull(object obj)
    {
        return ReferenceEquals(obj, null);
    }


    public static bool operator ==(Tuple<T1, T2> a, Tuple<T1, T2> b)
    {
        // The three null checks cover every null combination before any field is read, so a null
        // operand is never dereferenced.
        if (IsNull(a) && !IsNull(b))
        {
            return false;
        }
        if (!IsNull(a) && IsNull(b))
        {
            return false;
        }
        if (IsNull(a) && IsNull(b))
        {
            return true;
        }

        return a.first.Equals(b.first) && a.second.Equals(b.second);
    }

    public static bool operator !=(Tuple<T1, T2> a, Tuple<T1, T2> b)
    {
        return !(a == b);
    }
}
