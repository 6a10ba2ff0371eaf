using TORBEDOR.Wpf.Common.UI.Events;
using System;

namespace TORBEDOR.Launcher.UI.Events
{
    /// <summary>
    /// Announces whether products or plugins are busy, and which owners the state belongs to.
    /// </summary>
    public class GlobalStatusEvent: Event, IEquatable<GlobalStatusEvent>
    {
        public GlobalStatusEvent(GlobalStatusEventEnum status, string[] statusOwners, OwnerType ownerType)
        {
            Status = status;
            StatusOwners = statusOwners;
            StatusOwnerType = ownerType;
        }

        public string[] StatusOwners { get; set; }

        public GlobalStatusEventEnum Status { get; set; }

        public OwnerType StatusOwnerType { get; set; }

        /// <summary>
        /// Equality and hashing look only at Status, so two events with different owners or owner
        /// types still compare equal.
        /// </summary>
        public bool Equals(GlobalStatusEvent other)
        {
            // Check whether the compared object is null.
            if (Object.ReferenceEquals(other, null)) return false;

            // Check whether the compared object references the same data.
            if (Object.ReferenceEquals(this, other)) return true;

            // Check whether the statuses are equal.
            return Status == other.Status;
        }

        public override bool Equals(Object obj)
        {
            // If this and obj do not refer to the same type, then they are not equal.
            return Equals(obj as GlobalStatusEvent);
        }

        /// <summary>
        /// Matches Equals: equal statuses give equal hashes, so sets and dictionaries treat such
        /// events as one entry.
        /// </summary>
        public override int GetHashCode()
        {
            return (int)Status;
        }

        public enum GlobalStatusEventEnum
        {
            Available,
            Busy
        }

        public enum OwnerType
        {
            Product,
            Plugin
        }


    }
}
