/*
 * Holds four edge insets of a rectangle and compares them by value. Size adds the opposite edges,
 * so Margin(2, 1, 3, 4) gives (5, 5). The == operator compares all four fields exactly, treats two
 * nulls as equal and one null as unequal, Equals defers to it, and != gives the opposite answer.
 */
using UnityEngine;
using System;

namespace Renrivan
{
    [Serializable]
    public class Margin
    {
        public float left;
        public float top;
        public float right;
        public float bottom;
        public Margin(float value)
        {
            top = left = bottom = right = value;
        }
        public Margin(float left, float top, float right, float bottom)
        {
            this.left = left;
            this.top = top;
            this.right = right;
            this.bottom = bottom;
        }
        public Vector2 Size
        {
            get { return new Vector2(left + right, top + bottom); }
        }
        public override bool Equals(object other)
        {
            if(!(other is Margin))
                return false;
            Margin m = (Margin)other;
            return m == this;
        }
        public override int GetHashCode()
        {
            // Shifts bind tighter than ^, so this is left ^ (top << 2) ^ (right >> 2) ^ (bottom >>
            // 1). The shifts weight the edges differently, so swapping two edges usually changes
            // the hash, while equal margins hash alike.
            return left.GetHashCode() ^ top.GetHashCode() << 2 ^ right.GetHashCode() >> 2 ^ bottom.GetHashCode() >> 1;
        }
        public static bool operator ==(Margin m1, Margin m2)
        {
            if(ReferenceEquals(m1, m2)) return true;
            if(ReferenceEquals(m1, null) || ReferenceEquals(m2, null)) return false;
            return m1.left == m2.left && m1.top == m2.top && m1.right == m2.right && m1.bottom == m2.bottom;
        }
        public static bool operator !=(Margin m1, Margin m2)
        {
            if(ReferenceEquals(m1, m2)) return false;
            if(ReferenceEquals(m1, null) || ReferenceEquals(m2, null)) return true;
            return m1.left != m2.left || m1.top != m2.top || m1.right != m2.right || !(m1.bottom == m2.bottom);
        }
    }
}
