/*
 * Wraps a uint entity identifier as a value type whose equality, hashing and ordering all use the
 * raw id, with zero counting as invalid. The file also supplies equality comparers for EntityID
 * and EntityTag that use the same raw values.
 */
using System;

namespace Biped
{
    [Serializable]
    public struct EntityID : IComparable<EntityID>
    {
        public uint id;

        public EntityID(uint id)
        {
            this.id = id;
        }

        public bool IsValid => id != 0;

        public override int GetHashCode()
        {
            return (int)id;
        }

        public override bool Equals(object obj)
        {
            // The cast expects obj to be a boxed EntityID; any other type throws
            // InvalidCastException.
            return id == ((EntityID)obj).id;
        }

        public static bool operator ==(EntityID a, EntityID b)
        {
            return a.id == b.id;
        }

        public static bool operator !=(EntityID a, EntityID b)
        {
            return a.id != b.id;
        }

        public int CompareTo(EntityID id)
        {
            // Subtracts as uint, then reinterprets the result as int. For example, 5 compared with
            // 3 gives 2, and 3 compared with 5 wraps to 0xFFFFFFFE, which becomes -2.
            return (int)(this.id - id.id);
        }
    }

    public struct EntityIDComparer : System.Collections.Generic.IEqualityComparer<EntityID>
    {
        /// <summary>
        /// Matches EntityID's own operators and hash, so it agrees with the default equality.
        /// </summary>
        public bool Equals(EntityID x, EntityID y)
        {
            return x == y;
        }

        public int GetHashCode(EntityID obj)
        {
            return (int)obj.id;
        }
    }

    public class EntityTagComparer : System.Collections.Generic.IEqualityComparer<EntityTag>
    {
        public static EntityTagComparer instance = new EntityTagComparer();

        public bool Equals(EntityTag first, EntityTag second)
        {
            return first == second;
        }

        public int GetHashCode(EntityTag instance)
        {
            // The hash is the enum's underlying integer value.
            return (int)instance;
        }
    }
}
