namespace Encore.Auditor
{
    /// <summary>
    /// The changes to a user that the audit trail records.
    /// </summary>
    public enum UserAction
    {
        /// <summary>The user moved to another office; the details hold the old office's id.</summary>
        UserOfficeChanged,
        /// <summary>The user's password changed.</summary>
        UserChangePassword,
        /// <summary>An administrator unlocked the user.</summary>
        AdminUnlockedUser,
        /// <summary>An administrator locked the user.</summary>
        AdminLockedUser,
        /// <summary>The user became active.</summary>
        AcceptedLicenseAgreement,
        /// <summary>The user became inactive.</summary>
        RescindedLicenseAgreement,
        /// <summary>A role was taken from the user; the details hold the role's key.</summary>
        RevokedUserRole,
        /// <summary>A role was given to the user; the details hold the role's key.</summary>
        GrantedUserRole
    }
}
