using System;

namespace Encore.DataContainers.Communications
{
    /// <summary>
    /// An invitation for a physician to become a user.
    /// </summary>
    public class PhysicianInvitation
    {
        /// <summary>The invitation's key, sent to the physician.</summary>
        public Guid InvitationGuid { get; set; }

        /// <summary>The id of the user who sent it.</summary>
        public int SendingUserId { get; set; }

        /// <summary>The sender's office, set when the invitation is stored.</summary>
        public int OfficeId { get; set; }

        /// <summary>The physician's e-mail address.</summary>
        public string Email { get; set; }

        /// <summary>The id of the physician's user, 0 until the invitation is confirmed.</summary>
        public int UserId { get; set; }
    }
}
