/*
 * Describes a platform user, with equality based only on UserId. The operators, Equals,
 * GetHashCode and ToString all use UserId, so two records with different names but the same ID
 * compare equal. IEquatable<ulong> lets a record be matched directly against a raw ID. AvatarUrl
 * starts empty, and the name and controller slot can be changed after creation.
 */
using System;

namespace Wytchwood
{
    public class UserDetails:IEquatable<ulong>
    {
        public UserDetails(ulong id, string name, uint controllerSlotId = 0)
        {
            UserId = id;
            AvatarUrl = "";
            UserName = name;
            ControllerSlotId = controllerSlotId;
        }

        public static bool operator ==(UserDetails x, UserDetails y)
        {
            // The same reference, including two nulls, gives true; exactly one null gives false;
            // otherwise the IDs decide. The inner x == null re-enters this operator with a null
            // right side and yields false.
            return ReferenceEquals(x, y) || !ReferenceEquals(x, null) && 
                    !ReferenceEquals(y, null) &&
                    ((x == null && y == null) || x.UserId == y.UserId);
        }

        public static bool operator !=(UserDetails x, UserDetails y)
        {
            // Mirrors ==: false for the same reference, true when exactly one side is null, and
            // otherwise true only for differing IDs.
            return !ReferenceEquals(x, y) && (ReferenceEquals(x, null) ||
                                              ReferenceEquals(y, null) ||
                                              !(x.UserId == y.UserId));
        }

        public string OnlineId { get; set; }
        public string AvatarUrl { get; set; }
        public bool IsLoggedIn { get; set; }
        public ulong UserId { get; private set; }
        public string UserName { get; private set; }
        public uint ControllerSlotId { get; set; }

        public bool Equals(ulong other)
        {
            return UserId == other;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            var a = (UserDetails)obj;
            // A null obj reaches this branch, and this == null is false for an existing instance,
            // so the result is false.
            if (a == null)
            {
                return this == null;
            }
            return UserId.Equals(a.UserId);
        }

        public override int GetHashCode()
        {
            // The hash follows the ID-only equality, so records that compare equal hash alike.
            return UserId.GetHashCode();
        }

        public override string ToString()
        {
            return UserId.ToString();
        }

        public void UpdateUserName(string updatedName)
        {
            UserName = updatedName;
        }

        public void UpdateUserControllerSlot(uint slotId)
        {
            ControllerSlotId = slotId;
        }
    }
}
