using System;
using System.Collections.Generic;
using Encore.DataContainers;
using Encore.DataContainers.Communications;
using Encore.DataContainers.Entity;
using Encore.DataContainers.People;
using Encore.DataContainers.Security;
using Encore.Security;

namespace Encore.DAL.Interface
{
    /// <summary>
    /// Data access of users, their roles and preferences, physicians and invitations.
    /// </summary>
    public interface IUserDataAccess
    {
        /// <summary>Stores the invitation; sets its OfficeId to the sending user's office.</summary>
        void InsertPhysicianInvitation(PhysicianInvitation physicianInvitation);

        /// <summary>Returns the invitation of the guid, or null.</summary>
        PhysicianInvitation GetPhysicianInvitation(Guid invitationGuid);

        /// <summary>Stores the invitation's UserId; false for an unknown invitation or user.</summary>
        bool ConfirmPhysicianInvitation(PhysicianInvitation physicianInvitation);

        /// <summary>Stores the profile's physician role as a physician of the profile's company and sets its Id.</summary>
        bool CreatePhysicianFromProfile(UserPersonProfile profile);

        /// <summary>Updates the physician of the user named oldUserName from the profile; false when there is none.</summary>
        bool UpdatePhysicianFromProfile(string oldUserName, UserPersonProfile profile);

        /// <summary>Returns the physicians the user is authorized for.</summary>
        IList<Physician> GetAuthorizedPhysicians(string username);

        /// <summary>Authorizes the user for the physician, or takes the authorization away.</summary>
        void AuthorizePhysician(string username, int physicianId, bool authorize);

        /// <summary>Returns the physician of the key, or null.</summary>
        Physician GetPhysician(int physicianId);

        /// <summary>Returns the physicians whose field of the search type starts with the text.</summary>
        IList<Physician> GetPhysiciansByFilter(PhysicianSearchType searchType, string searchText);

        /// <summary>Returns the physicians of the company.</summary>
        List<Physician> GetPhysicians(int companyId);

        /// <summary>Stores a new user; -1 as expiration expires the password at once. False when it can't.</summary>
        bool CreateUserPerson(UserPersonProfile profile, int passwordExpiration);

        /// <summary>Stores a user with the given person, password, roles, status and external id, and hands back the stored profile.</summary>
        void AddUser(Person clinician, ref UserPersonProfile clinicianUser, string password, List<EncoreRoleType> userRoles, bool active, string externalID);

        /// <summary>Updates the user named originalUsername; the new password hash is stored when isNewPassword.</summary>
        bool UpdateUserPerson(string originalUsername, UserPersonProfile profile, bool isNewPassword, byte[] newPasswordHash);

        /// <summary>Deletes the user.</summary>
        void DeleteUser(string username);

        /// <summary>Returns the users of the status; Unspecified and All return every user.</summary>
        IList<UserPersonProfile> GetAllUsers(UserStatus userStatus);

        /// <summary>Returns the usernames of the status; Unspecified and All return every user.</summary>
        IList<string> GetUsersByStatus(UserStatus userStatus);

        /// <summary>Returns the user's identity with its preferences, or null.</summary>
        EncoreIdentity GetIdentity(string username);

        /// <summary>Returns the user's profile, or null.</summary>
        UserPersonProfile GetProfile(string username);

        /// <summary>Returns the user's profile, or null.</summary>
        UserPersonProfile GetProfile(int userId);

        /// <summary>Returns the user's person, or null.</summary>
        Person GetPersonByUserId(int userId);

        /// <summary>True when patients are assigned to the user.</summary>
        bool HasAssignedPatients(string username);

        /// <summary>Returns the id of the user's company, 0 for an unknown user.</summary>
        int GetCompanyIDByUsername(string username);

        /// <summary>Returns the users who hold the role.</summary>
        IList<UserPersonProfile> GetUsersByRole(EncoreRoleType roleType);

        /// <summary>Returns the users of the office who hold the role.</summary>
        IList<UserPersonProfile> GetUsersByOfficeAndRole(int officeId, EncoreRoleType roleType);

        /// <summary>Returns the user's roles.</summary>
        IList<EncoreRoleType> GetUserRoles(string username);

        /// <summary>True when a user has the name.</summary>
        bool UserExists(string username);

        /// <summary>Returns the hash of the user's password, or null.</summary>
        byte[] GetPasswordHash(string username);

        /// <summary>True when the hash is one of the user's previous passwords.</summary>
        bool IsPasswordInHistory(string username, byte[] passwordHash);

        /// <summary>Returns the clinician id of the user, 0 when the user is no clinician.</summary>
        int GetClinicianIDByUser(string username);

        /// <summary>Returns one page of the clinicians whose first, last or user name starts with the filter, and the number of pages.</summary>
        IList<ClinicianSearchResult> GetClinicianSearchResults(string filterValue, int page, int resultsPerPage, string orderBy, string sortOrder, out int pageCount);

        /// <summary>Returns one page of the office's users who hold none of the excluded roles, and how many matched.</summary>
        List<UserSearchResult> GetUsersSearchResultsByOffice(int officeId, List<EncoreRoleType> rolesToExclude, int page, int pageSize, GridView view, out int results);

        /// <summary>Returns the name if it is free, else the name with the lowest number appended that is.</summary>
        string GetUniqueUsername(string username);

        /// <summary>True when no user of the company has the external id.</summary>
        bool IsUserExternalIDUnique(string externalId, int companyId);

        /// <summary>Returns the user of the company with the external id (Guid.Empty, 0 and null for none).</summary>
        void GetUserMappingByExternalID(string externalId, int companyId, out Guid userGuid, out int userId, out string userName);

        /// <summary>Moves the users to the office; false for an unknown office or user.</summary>
        bool UpdateUsersOffice(int newOfficeId, List<int> userIds);

        /// <summary>Returns the user's preferences.</summary>
        IDictionary<int, object> GetUserPreferences(int userId);

        /// <summary>Stores one preference of the user.</summary>
        void UpdateUserPreference(int userId, int userPreference, object preferenceValue);
    }
}
