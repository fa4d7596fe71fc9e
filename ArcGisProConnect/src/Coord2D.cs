using System;
using System.Collections.Generic;

namespace ArcGis_Pro_Connect
{
    /// <summary>
    /// Class Coord2D.
    /// Could be used for XY, PixelXY, LatLong
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class Coord2D<T> : IEquatable<Coord2D<T>>
    {
        /// <summary>
        /// Gets or sets the X coordinate.
        /// </summary>
        /// <value>The x.</value>
        public T X { get; set; }
        /// <summary>
        /// Gets or sets the Y coordinate.
        /// </summary>
        /// <value>The y.</value>
        public T Y { get; set; }

        /// <summary>
        /// Implements the == operator.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator ==(Coord2D<T> left, Coord2D<T> right)
        {
            // Static object.Equals gives true for two nulls and false for one null, and otherwise
            // calls the Equals(object) override. Using == here would recurse.
            return Equals(left, right);
        }

        /// <summary>
        /// Implements the != operator.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator !=(Coord2D<T> left, Coord2D<T> right)
        {
            return !Equals(left, right);
        }

        #region IEquatable<Coord2D> Members

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>
        /// true if the current object is equal to the <paramref name="other"/> parameter; otherwise, false.
        /// </returns>
        public bool Equals(Coord2D<T> other)
        {
            // Handle same or null references.
            if (ReferenceEquals(other, null))
                return false;
            // The reference check is only a shortcut; the value comparison below gives the same
            // result.
            if (ReferenceEquals(this, other))
                return true;
            // Handle values.
            return EqualityComparer<T>.Default.Equals(X, other.X)
                && EqualityComparer<T>.Default.Equals(Y, other.Y);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </returns>
        public override int GetHashCode()
        {
            // unchecked lets the multiply wrap instead of throwing in checked builds. For int,
            // (1,2) hashes to 397^2=399 and (2,1) to 794^1=795, so swapped coordinates usually
            // differ. X and Y are settable, so changing them after insertion into a hash set or
            // dictionary breaks lookup.
            unchecked
            {
                return (EqualityComparer<T>.Default.GetHashCode(X) * 397) ^
                       EqualityComparer<T>.Default.GetHashCode(Y);
            }
        }
        #endregion

        #region Object Members

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current 
        /// <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>
        /// true if the specified object  is equal to the current object; otherwise, false.
        /// </returns>
        /// <param name="obj">The object to compare with the current object. </param>
        public override bool Equals(object obj)
        {
            // This is static object.Equals; since this is non-null it is true only when obj is
            // null.
            if (Equals(obj, null)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires an exact runtime type match, so a derived instance never equals a base
            // instance through this overload.
            if (obj.GetType() != GetType()) return false;
            return Equals((Coord2D<T>)obj);
        }
        #endregion
    }
}
