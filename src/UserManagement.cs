/*
 * Manages application users on top of data-access objects taken from the DI container. It maps
 * stored profiles to brief records, creates and updates users with layered validation, generates
 * and resets passwords, and reads or saves per-user preferences. Create and update paths add
 * errors to one ValidationResults collection step by step and write to the data layer only while
 * it is still valid. The wrapper methods open a DAL transaction around those paths and commit or
 * roll back according to the result. Several methods read the caller from Thread.CurrentPrincipal,
 * so an EncorePrincipal must be set on the thread before they run.
 */
using System;
using System.Collections.Generic;
using Encore.BL.Validation.Interface;
using System.Threading;
using Encore.DAL.Interface;
using Encore.DataContainers;
using Encore.Security;
using Encore.DataContainers.People;
using Encore.Logger;
using Encore.Utilities;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;
using System.Security.Cryptography;
using System.Text;
using Encore.Validation;
using Encore.DataContainers.Security;
using Encore.DataContainers.Entity;
using Encore.DataContainers.Settings;
using Encore.DataContainers.BusinessUnits;
using Encore.Features;
using Encore.DAL.Interface.ProductSupport;
using Encore.Exception;
using Encore.SqlServer.Contract;
using Encore.DI;
using Encore.Auditor;

namespace Encore.BL.Security
{
     /// <summary>
     /// Instances hold only the injected collaborators and standardPwdExpiration. The password
     /// helpers and NextSecureInt are static and share only the locked random generator, so they
     /// can be called without an instance.
     /// </summary>
     public class UserManagement 
    {
        #region Private Members

        const string errInvalidOldPassword = "errInvalidOldPassword";
        const string errPasswordExistsInHistory = "errPasswordExistsInHistory";
        /// <summary>
        /// Carries most user reads and writes. SearchUsers resolves the same container key again
        /// under a product-support search interface.
        /// </summary>
        private IUserDataAccess _iuda;
        private ISecurityDataAccess _isda;
        /// <summary>
        /// Handles password changes and account locking and unlocking, which ChangePassword and
        /// UpdateUserAndLock pass on to it.
        /// </summary>
        private SecurityBase _secBase;
        private IAppConfigDataAccess _iacda;
        /// <summary>
        /// Resolved in the field initializer, so the lookup runs for every new instance before the
        /// constructor body. UpdateUserAndSettings uses it to check settings before they are saved.
        /// </summary>
        private IEntitySettingsValidator entitySettingsValidator = 
            (IEntitySettingsValidator)DIContext.GetObject("EntitySettingsValidator");
        /// <summary>
        /// One generator is shared by all instances and threads; NextSecureInt locks on it around
        /// each GetBytes call.
        /// </summary>
        private static readonly RandomNumberGenerator secureRandom = RandomNumberGenerator.Create();

        #endregion 
        #region Public Properties

        public int standardPwdExpiration { get; set; }

        #endregion
        #region Constants
        // use -1 as an indicator to trigger immediate password expiration when creating new users.
        public const int immediatePwdExpiration = -1;

        #endregion

        #region Constructors

        
        /// <summary>
        /// Resolves the four collaborators by container key. If a key yields an object of another
        /// type, the cast makes the constructor throw an InvalidCastException.
        /// </summary>
        public UserManagement()
        {
            this._iuda = (IUserDataAccess)DIContext.GetObject("UserDataAccess");
            this._isda = (ISecurityDataAccess)DIContext.GetObject("SecurityDataAccess");
            this._secBase = (SecurityBase)DIContext.GetObject("FormsSecurityAdmin");
            this._iacda = (IAppConfigDataAccess)DIContext.GetObject("AppConfigDataAccess");
        }
        
        #endregion

        #region User Related Methods

        /// <summary>
        /// Get all encore users
        /// </summary>
        /// <returns> List of all users</returns>
        public IList<UserBrief> GetAllEncoreUsers()
        {

            // Asks for users of every status. Inactive users are not filtered out; they come back
            // with IsDeleted set.
            IList<UserPersonProfile> usersList = _iuda.GetAllUsers(UserStatus.All);

            IList<UserBrief> retUsers = new List<UserBrief>();
            UserBrief tempUser;
            foreach (UserPersonProfile profile in usersList)
            {
                tempUser = new UserBrief();
                // The admin role is picked by precedence: Administrator wins over Supervisor, and
                // anything else becomes NA. A user holding both roles is reported as
                // Administrator.
                if (profile.WhoAmI.IsA(EncoreRoleType.Administrator))
                {
                    tempUser.AdminRole = EncoreRoleType.Administrator;
                }
                else if (profile.WhoAmI.IsA(EncoreRoleType.Supervisor))
                {
                    tempUser.AdminRole = EncoreRoleType.Supervisor;
                }
                else
                {
                    tempUser.AdminRole = EncoreRoleType.NA;
                }

                // The clinical role follows the order ClinicalAssist, Therapist, Physician. For
                // example, a user who is both Therapist and Physician is reported as Therapist.
                if (profile.WhoAmI.IsA(EncoreRoleType.ClinicalAssist))
                {
                    tempUser.ClinicalRole = EncoreRoleType.ClinicalAssist;
                }
                else if (profile.WhoAmI.IsA(EncoreRoleType.Therapist))
                {
                    tempUser.ClinicalRole = EncoreRoleType.Therapist;
                }
                else if (profile.WhoAmI.IsA(EncoreRoleType.Physician))
                {
                    tempUser.ClinicalRole = EncoreRoleType.Physician;
                }
                else
                {
                    tempUser.ClinicalRole = EncoreRoleType.NA;
                }

                tempUser.EncoreUserId = profile.WhoAmI.Id;
                tempUser.FirstName = profile.WhoAmI.FirstName;
                // Modem and Reports are separate flags outside the two precedence chains, so they
                // are set independently of AdminRole and ClinicalRole.
                tempUser.HasModemRole = profile.WhoAmI.IsA(EncoreRoleType.Modem);
                tempUser.HasReportingRole = profile.WhoAmI.IsA(EncoreRoleType.Reports);
                // IsDeleted is true only for Inactive status. IsLocked is not assigned on this
                // path, unlike in MapUserProfilesToUserBriefs.
                tempUser.IsDeleted = (profile.Status == UserStatus.Inactive);
                tempUser.LastName = profile.WhoAmI.LastName;
                tempUser.MiddleName = profile.WhoAmI.MiddleName;
                // PersonsOffice is dereferenced directly, so every profile returned by the data
                // layer is expected to carry an office.
                tempUser.OfficeId = profile.WhoAmI.PersonsOffice.Id;
                tempUser.Title = profile.WhoAmI.Title;
                tempUser.UserName = profile.Username;

                retUsers.Add(tempUser);
            }

            return retUsers;
        }

        /// <summary>
        /// Returns a IList of UserBrief objects that match the given Role and Office. This will
        /// essentially return all IPs or PCs for that given office.
        /// </summary>
        /// <param name="officeID"></param>
        /// <param name="roleType"></param>
        /// <returns></returns>
        /// 
        public IList<UserBrief> GetUserBriefsByOfficeAndRole(int officeID, EncoreRoleType roleType)
        {
            // Product-support and system-administrator roles are never listed here; the method
            // returns an empty list without calling the data layer.
            if (roleType == EncoreRoleType.ProductSupport || roleType == EncoreRoleType.SystemAdministrator)
            {
                return new List<UserBrief>();
            }

            return MapUserProfilesToUserBriefs(_iuda.GetUsersByOfficeAndRole(officeID, roleType));
        }

        /// <summary>
        /// Uses the same role-precedence mapping as GetAllEncoreUsers and also copies the lock flag
        /// into IsLocked. An empty input gives an empty list, and the order follows the input.
        /// </summary>
        private IList<UserBrief> MapUserProfilesToUserBriefs(IList<UserPersonProfile> users)
        {
            IList<UserBrief> RetVal = new List<UserBrief>();

            
            foreach (UserPersonProfile profile in users)
            {
                Person person = profile.WhoAmI;
                UserBrief tempUser = new UserBrief();
                if (person.IsA(EncoreRoleType.Administrator))
                {
                    tempUser.AdminRole = EncoreRoleType.Administrator;
                }
                else if (person.IsA(EncoreRoleType.Supervisor))
                {
                    tempUser.AdminRole = EncoreRoleType.Supervisor;
                }
                else
                {
                    tempUser.AdminRole = EncoreRoleType.NA;
                }

                if (person.IsA(EncoreRoleType.ClinicalAssist))
                {
                    tempUser.ClinicalRole = EncoreRoleType.ClinicalAssist;
                }
                else if (person.IsA(EncoreRoleType.Therapist))
                {
                    tempUser.ClinicalRole = EncoreRoleType.Therapist;
                }
                else if (person.IsA(EncoreRoleType.Physician))
                {
                    tempUser.ClinicalRole = EncoreRoleType.Physician;
                }
                else
                {
                    tempUser.ClinicalRole = EncoreRoleType.NA;
                }

                tempUser.EncoreUserId = person.Id;
                tempUser.FirstName = person.FirstName;
                tempUser.HasModemRole = person.IsA(EncoreRoleType.Modem);
                tempUser.HasReportingRole = person.IsA(EncoreRoleType.Reports);
                tempUser.IsDeleted = (profile.Status == UserStatus.Inactive);
                tempUser.IsLocked = profile.Locked;
                tempUser.LastName = person.LastName;
                tempUser.MiddleName = person.MiddleName;
                tempUser.OfficeId = person.PersonsOffice.Id;
                tempUser.Title = person.Title;
                tempUser.UserName = profile.Username;

                RetVal.Add(tempUser);
            }

            return RetVal;
        
        }

        /// <summary>
        /// Gets a specified user by his/her ID 
        /// </summary>
        /// <param name="userId">Users Id</param>
        /// <returns>User</returns>
        public UserPersonProfile GetUserById(int userId)
        {
            // The id goes straight to the data layer, which decides what an unknown id returns.
            return _iuda.GetProfile(userId);
        }

        /// <summary>
        /// Gets a specified user by his/her username
        /// </summary>
        /// <param name="username">must not be null or empty</param>
        /// <returns>a User object with given username</returns>
        public UserPersonProfile GetUserByName(string username)
        {
            // Rejects a null username before the lookup.
            ArgumentValidation.CheckForNullReference(username, "username");

            UserPersonProfile profile = _iuda.GetProfile(username);

            return profile;
        }

        /// <summary>
        /// Retrieves users by a given role.
        /// </summary>
        /// <param name="roleType">type of role</param>
        /// <returns>Collection of users</returns>
        public IList<UserPersonProfile> GetUsersByRole(EncoreRoleType roleType, UserStatus uStatus)
        {
            IList<UserPersonProfile> users = _iuda.GetUsersByRole(roleType);
            // FilterOnUserStatus returns the same list object when uStatus is All, and a new
            // filtered list otherwise.
            IList<UserPersonProfile> result = FilterOnUserStatus(users, uStatus);

            return result;
        }

        /// <summary>
        /// Retrieves users by a given role and office.
        /// </summary>
        /// <param name="roleType">type of role</param>
        /// <param name="officeType">type of office</param>
        /// <returns>Filtered collection of users</returns>
        public IList<UserPersonProfile> GetUsersByRole(EncoreRoleType roleType, OfficeTypes officeType, UserStatus uStatus)
        {
            IList<UserPersonProfile> profiles = new List<UserPersonProfile>();
            IList<UserPersonProfile> users = _iuda.GetUsersByRole(roleType);

            // Filter by officeType
            foreach (UserPersonProfile user in users)
            {
                // Each user is loaded again by id only to read its office type, which costs one
                // extra data-layer call per user. The original entry from the role query, not the
                // reloaded one, is what gets added.
                UserPersonProfile userProfile = _iuda.GetProfile(user.WhoAmI.Id);
                
                if (userProfile.WhoAmI.PersonsOffice.Type == officeType)
                {
                    // if user status is = .ALL, then return all users; otherwise return only users of specific type.
                    if (uStatus == UserStatus.All || user.Status == uStatus)
                    {
                        profiles.Add(user);
                    }                    
                }
            }

            return profiles;
        }

        private EncorePrincipal GetCurrentUser()
        {
            // The as-cast yields null when the thread principal is not an EncorePrincipal.
            // DoDetailedAuditing and the parameterless SaveUserPreference dereference the result
            // directly.
            return Thread.CurrentPrincipal as EncorePrincipal;
        }


        public static int GetCurrentUserId()
        {
            // A direct cast, so this throws InvalidCastException when the thread identity is not
            // an EncoreIdentity.
            EncoreIdentity identity = (EncoreIdentity)Thread.CurrentPrincipal.Identity;
            return identity.UserId;
        }

        /// <summary>
        /// Creates the user and its settings
        /// </summary>
        /// <param name="profile">User profile</param>
        /// <param name="confirmPwd">password to confirm</param>
        /// <param name="enhancedPasswordEnabled">Enhanced password config setting</param>
        /// <returns></returns>
        public ValidationResults CreateUserAndSettings
            (UserPersonProfile profile, string confirmPwd,
            bool enhancedPasswordEnabled)
        {
            // Create a transaction to commit both user creation and settings
            IDALTransaction dalTransaction = (IDALTransaction)DIContext.GetObject("DALTransaction");
            // The transaction begins before CreateUser runs, so every write CreateUser makes falls
            // inside it.
            dalTransaction.BeginTransaction();
            ValidationResults results = new ValidationResults();

            try
            {
                results = CreateUser(profile, confirmPwd, enhancedPasswordEnabled);

                // Validation failures do not throw; they come back in results, so results decides
                // between commit and rollback.
                if (results.IsValid)
                {
                    dalTransaction.CommitTransaction();
                }
                else
                {
                    dalTransaction.RollbackTransaction();
                }

            }
            catch (System.Exception)
            {
                // On any exception the transaction is rolled back and the original exception is
                // rethrown with its stack intact.
                dalTransaction.RollbackTransaction();
                throw;
            }
            return results;
        }

        /// <summary>
        /// Updates the user and its settings
        /// </summary>
        /// <param name="profile">User profile</param>
        /// <param name="originalUsername">username to update</param>
        /// <param name="confirmPwd">password to confirm</param>
        /// <param name="userSettings">User settings</param>
        /// <param name="enhancedPasswordEnabled">Enhanced password config setting</param>
        /// <returns></returns>
        public ValidationResults UpdateUserAndSettings
            (UserPersonProfile newProfile, string originalUsername, string confirmPwd,
            EntitySettings userSettings, bool enhancedPasswordEnabled)
        {
            // Create a transaction to commit both user creation and settings
            IDALTransaction dalTransaction = (IDALTransaction)DIContext.GetObject("DALTransaction");
            dalTransaction.BeginTransaction();
            ValidationResults results = new ValidationResults();

            try
            {
                // The user is updated first; the settings are validated only if that update
                // reported success.
                results = UpdateUser(newProfile, originalUsername, confirmPwd,enhancedPasswordEnabled);

                if (results.IsValid)
                {
                    // The settings results replace the user results. The user results were valid
                    // at this point, so nothing is lost, and an invalid settings result rolls back
                    // the user update made inside the same transaction.
                    results = entitySettingsValidator.Validate(userSettings);
                    if (results.IsValid)
                    {
                        _iacda.SaveEntitySettings(userSettings);
                    }
                }

                // One commit point covers both the user update and the settings save.
                if (results.IsValid)
                {
                    dalTransaction.CommitTransaction();
                }
                else
                {
                    dalTransaction.RollbackTransaction();
                }

            }
            catch (System.Exception)
            {
                dalTransaction.RollbackTransaction();
                throw;
            }
            return results;
        }

        public ValidationResults CreateUser
            (UserPersonProfile profile, 
            string confirmPwd,
            bool enhancedPasswordEnabled)
        {
            ArgumentValidation.CheckForNullReference(profile, "profile");

            // Password format and confirmation are checked against the new username first, and
            // every later check adds to the same results.
            ValidationResults results = IsPasswordValid(profile.Password, confirmPwd, profile.Username, enhancedPasswordEnabled);

            // A user must hold at least one role. An empty role list adds roleMembershipRequired
            // but does not stop the remaining checks.
            if (profile.WhoAmI.GetRolesAsString().Count < 1)
            {
                results.AddResult(new ValidationResult("roleMembershipRequired", profile.WhoAmI, "roleMembershipRequired", null, null));
            }
            // profile.Validate appends its own rules to results rather than returning a new
            // collection.
            profile.Validate(results);

            // Validate the user's physician if required
            if (profile.WhoAmI.IsA(EncoreRoleType.Physician))
            {
                // The physician role's own validation is merged in, so physician-specific errors
                // also block creation.
                Physician physician = profile.WhoAmI.GetPersonRole(EncoreRoleType.Physician) as Physician;
                results.AddAllResults(physician.Validate());
            }

            // The uniqueness checks and the insert run only when every rule above passed, so
            // rejected input never reaches those data-layer calls.
            if (results.IsValid)
            {
                // The flag starts true and is cleared by either uniqueness failure. Both checks
                // always run, so a duplicate username and a duplicate external id can both be
                // reported in one call.
                bool savedToAuthentication = true;
                // An existing identity for the username means the name is already taken.
                EncoreIdentity identity = LookupIdentity(profile.Username);
                if (identity != null)
                {
                    results.AddResult(new ValidationResult("errUserNameExists", profile.Username, "errUserNameExists", null, null));
                    savedToAuthentication = false;
                }
                if (!string.IsNullOrEmpty(profile.ExternalId))
                {
                    // External ids need to be unique only within the caller's company, which is
                    // read from the current principal.
                    EncorePrincipal principal = Thread.CurrentPrincipal as EncorePrincipal;
                    if (!_iuda.IsUserExternalIDUnique(profile.ExternalId, principal.EncoreIdentity.CompanyId))
                    {
                        results.AddResult(new ValidationResult("errUserExternalIDExists", profile.Username, "errUserExternalIDExists", null, null));
                        savedToAuthentication = false;
                    }
                }

                if (savedToAuthentication)
                {
                    // The user is stored with the immediate-expiration value, and on success
                    // ExpirePassword is also called, so the first sign-in asks for a new password.
                    // A false return becomes errUserCantCreate rather than an exception.
                    if (!_iuda.CreateUserPerson(profile, immediatePwdExpiration))
                    {
                        results.AddResult(new ValidationResult("errUserCantCreate", profile.Username, "errUserCantCreate", null, null));
                    }
                    else
                    {
                        _isda.ExpirePassword(profile.Username);
                    }
                }
            }

            return results;

        }

        public void DeleteUser(string username)
        {
            // An empty username is rejected before the data layer is called.
            ArgumentValidation.CheckForEmptyString(username, "username");
            _iuda.DeleteUser(username);
        }

        public EncoreIdentity LookupIdentity(string userName)
        {
            // Returns whatever identity the data layer finds; CreateUser treats a non-null result
            // as a taken username.
            return _iuda.GetIdentity(userName);
        }

        #region Private Methods

        /// <summary>
        /// With All, the input list itself is returned, not a copy. Otherwise a new list holds only
        /// the exact status matches, in input order, and it may be empty.
        /// </summary>
        private IList<UserPersonProfile> FilterOnUserStatus(IList<UserPersonProfile> collection, UserStatus uStatus)
        {
            if (uStatus == UserStatus.All)
            {
                return collection;
            }

            List<UserPersonProfile> result = new List<UserPersonProfile>();

            foreach (UserPersonProfile user in collection)
            {
                if (user.Status == uStatus)
                {
                    result.Add(user);
                }
            }

            return result;
        }

        #endregion

        /// <summary>
        /// Updates the given user
        /// </summary>
        /// <param name="newUser">must not be null. user to update</param>
        /// <param name="originalUsername">must not be null or empty. the user name to update</param>
        /// <returns>the validation results of the update</returns>
        public ValidationResults UpdateUser(UserPersonProfile newProfile, string originalUsername, string confirmPwd, bool enhancedPasswordEnabled)
        {
            #region Private Parms
            // The profile and the original username must both be present. originalUsername is the
            // key of the stored record, because newProfile.Username may hold a renamed value.
            ArgumentValidation.CheckForNullReference(newProfile, "profile");
            ArgumentValidation.CheckForEmptyString(originalUsername, "originalUsername");


            // These flags carry the password decision to the later steps. is_new_password and
            // password go to UpdateUserPerson, update_password decides whether to expire the
            // password, and is_password_match decides whether a password change is audited.
            bool is_new_password = false;
            byte[] password = null;
            bool update_password = false;
            bool is_password_match = false;
            #endregion
            // If the username did not change, then this may be a case of just an update, but there is 
            // a chance that the password might not be the same.  But if the username did in fact change
            // then the user may have changed their password as well.  A new password that another user set
            // is expired, so that the user picks their own at the next sign-in.  Hence the code block below.
            ValidationResults results;

            // Both fields empty means the password is left alone. is_password_match is set true so
            // that no password-change audit entry is written.
            if (string.IsNullOrEmpty(newProfile.Password) && String.IsNullOrEmpty(confirmPwd))
            {
                update_password = false;
                results = new ValidationResults();
                is_password_match = true;
            }
            else
            {
                // Checked against originalUsername, so the enhanced rule that rejects a password
                // containing the username uses the stored name, not a new one.
                results = IsPasswordValid(newProfile.Password, confirmPwd, originalUsername, enhancedPasswordEnabled);
                if (results.IsValid)
                {
                    // A password found in the history ends the method at once with the errors
                    // found so far. Profile validation, the save and auditing are all skipped.
                    if (IsPasswordInHistory(originalUsername, newProfile.Password))
                    {
                        results.AddResult(new ValidationResult(errPasswordExistsInHistory, newProfile.Password, errPasswordExistsInHistory, null, null));
                        return results;
                    }

                    // The stored hash and the hash of the new text are compared byte for byte. An
                    // unchanged password leaves both flags false, so the stored hash is not
                    // rewritten.
                    byte[] existingPasswordHash = _iuda.GetPasswordHash(originalUsername);
                    byte[] newPasswordHash = ComputeHash(newProfile.Password);

                    is_password_match = Encore.Utilities.Utility.CompareBytes(existingPasswordHash, newPasswordHash);

                    if (is_password_match)
                    {
                        is_new_password = false;
                        update_password = false;
                    }
                    else
                    {
                        // Only a changed hash is handed to the data layer through password.
                        is_new_password = true;
                        password = newPasswordHash;
                        // The test compares against the thread identity name. For example, an
                        // administrator editing another account sets update_password, while a user
                        // editing their own account leaves it false and the new password stays
                        // active.
                        if (Thread.CurrentPrincipal.Identity.Name != originalUsername)
                        {
                            update_password = true;
                        }
                    }
                }
            }

            
            // Profile rules are added after the password checks, whatever their outcome.
            newProfile.Validate(results);

            // Remove password format errors from results if password is empty
            if (string.IsNullOrEmpty(newProfile.Password) && string.IsNullOrEmpty(confirmPwd))
            {
                // FindAll with TagFilter.Ignore builds a new collection without the results tagged
                // PasswordFormatInvalid, so profile-level password rules do not fail an update
                // that leaves the password blank.
                results = results.FindAll(TagFilter.Ignore, new string[] { "PasswordFormatInvalid" });
            }

            // As in CreateUser, a user with no roles gets roleMembershipRequired, and the
            // remaining checks still run.
            if (newProfile.WhoAmI.GetRolesAsString().Count < 1)
            {
                results.AddResult(new ValidationResult("roleMembershipRequired", newProfile.WhoAmI, "roleMembershipRequired", null, null));
            }

            // Validate the user's physician if required
            if (newProfile.WhoAmI.IsA(EncoreRoleType.Physician))
            {
                Physician physician = newProfile.WhoAmI.GetPersonRole(EncoreRoleType.Physician) as Physician;
                results.AddAllResults(physician.Validate());
            }


            // The stored profile is loaded before any write, so it shows the state before this
            // update. It serves both the external-id check and the audit comparison.
            UserPersonProfile oldProfile = GetUserById(newProfile.WhoAmI.Id);
           
            // The uniqueness query runs only when the external id actually changed to a non-empty
            // value. Keeping the same id or clearing it never triggers the query.
            if ((oldProfile.ExternalId != newProfile.ExternalId) && !string.IsNullOrEmpty(newProfile.ExternalId))
            {
                EncorePrincipal principal = Thread.CurrentPrincipal as EncorePrincipal;
                if (!_iuda.IsUserExternalIDUnique(newProfile.ExternalId, principal.EncoreIdentity.CompanyId))
                {
                    results.AddResult(new ValidationResult("errUserExternalIDExists", newProfile.Username, "errUserExternalIDExists", null, null));
                }
            }

            if (results.IsValid)
            {
                // A user that is still assigned to a patient cannot be inactivated.
                if (newProfile.Status == UserStatus.Inactive && HasAssignedPatients(newProfile.Username))
                {
                    // Returning here skips both the save and the auditing.
                    results.AddResult(new ValidationResult("errUserCantInactivate", newProfile.Username, "errUserCantInactivate", null, null));
                    return results;
                }

                // The original username locates the record, and the new hash is used only when
                // is_new_password is true. A false return is reported as errUserCantUpdate and
                // skips auditing.
                if (!_iuda.UpdateUserPerson(originalUsername,newProfile, is_new_password, password))
                {
                    results.AddResult(new ValidationResult("errUserCantUpdate", newProfile.Username, "errUserCantUpdate", null, null));
                }
                else
                {
                    if (update_password)
                    {
                        // Expire the old password, which will indicate the user that its password did
                        // actually expire.
                        _isda.ExpirePassword(newProfile.Username);
                    }

                    // Determine the differences in the user profiles to log in the audit trail
                    DoDetailedAuditing(oldProfile, newProfile, is_password_match);
                }
            }
            
            return results;
        }

        /// <summary>
        /// Updates the given user
        /// </summary>
        /// <param name="newUser">must not be null. user to update</param>
        /// <param name="originalUsername">must not be null or empty. the user name to update</param>
        /// <returns>the validation results of the update</returns>
        public ValidationResults UpdateUserAndLock(UserPersonProfile newProfile, string originalUsername, string confirmPwd, bool enhancedPasswordEnabled)
        {
            // Create a transaction to commit both user creation and settings
            IDALTransaction dalTransaction = (IDALTransaction)DIContext.GetObject("DALTransaction");
            // UpdateUser runs inside this transaction, and the lock change is applied only after
            // UpdateUser reports valid.
            dalTransaction.BeginTransaction();
            ValidationResults results = new ValidationResults();

            try
            {
                // The stored lock state is read before UpdateUser writes anything, so the
                // comparison below sees the value from before the update.
                UserPersonProfile oldProfile = GetUserById(newProfile.WhoAmI.Id);

                results = UpdateUser(newProfile, originalUsername, confirmPwd, enhancedPasswordEnabled);

                if (results.IsValid)
                {
                    // If there has been a change in the user's lock time, update it
                    if (newProfile.Locked != oldProfile.Locked)
                    {
                        // Locking and unlocking go through the security base rather than the
                        // profile save. For example, a stored unlocked user whose new profile says
                        // Locked is locked here, and an unchanged flag causes no call.
                        if (newProfile.Locked)
                        {
                            _secBase.LockUserAccount(newProfile.Username);
                        }
                        else
                        {
                            _secBase.UnlockUserAccount(newProfile.Username);
                        }
                    }

                    // The commit comes only after both the profile update and any lock change
                    // succeeded. An exception in either one rolls back both through the catch
                    // below.
                    dalTransaction.CommitTransaction();
                }
                else
                {
                    dalTransaction.RollbackTransaction();
                }

            }
            catch (System.Exception)
            {
                dalTransaction.RollbackTransaction();
                throw;
            }
            return results;
        }

        private void DoDetailedAuditing(UserPersonProfile oldProfile, UserPersonProfile newProfile, bool passwordSame)
        {

            // GetCurrentUser must return a principal here; a null result makes this line throw a
            // NullReferenceException.
            var creator = GetCurrentUser().Identity;

            
            
            // Audit entries are keyed to the new profile's company, office and user id. An office
            // move is therefore logged under the new office, with the old office id as the detail
            // text.
            int companyID = newProfile.WhoAmI.PersonsOffice.ParentCompany.Id;
            int officeId = newProfile.WhoAmI.PersonsOffice.Id;
            int userId = newProfile.WhoAmI.Id;

            if (oldProfile.WhoAmI.PersonsOffice.Id != newProfile.WhoAmI.PersonsOffice.Id)
            {
                AuditBL.LogAudit(UserAction.UserOfficeChanged,
                                 companyID, officeId, userId, 0, oldProfile.WhoAmI.PersonsOffice.Id.ToString());
            }

            // passwordSame is true when no password was entered or the hash matched, so only an
            // actually changed password is audited.
            if (!passwordSame)
            {
                AuditBL.LogAudit(UserAction.UserChangePassword, companyID, officeId, userId, 0, string.Empty);
            }

            // Lock transitions are logged in each direction; an unchanged lock flag logs nothing.
            if (oldProfile.Locked && !newProfile.Locked)
            {
                AuditBL.LogAudit(UserAction.AdminUnlockedUser, companyID, officeId, userId, 0, string.Empty);
            }

            if (!oldProfile.Locked && newProfile.Locked)
            {
                AuditBL.LogAudit(UserAction.AdminLockedUser, companyID, officeId, userId, 0,string.Empty);
            }

            // Status is reduced to inactive or not before comparing, so a change between two
            // non-inactive statuses logs nothing.
            bool wasInactive = false, isNowInactive = false;
            if (oldProfile.Status == UserStatus.Inactive) // user is inactive
                wasInactive = true;
            else
                wasInactive = false;

            if (newProfile.Status == UserStatus.Inactive) // user is inactive
                isNowInactive = true;
            else
                isNowInactive = false;

            // Becoming active again logs AcceptedLicenseAgreement, and becoming inactive logs
            // RescindedLicenseAgreement; staying in the same state logs neither.
            if (wasInactive == true && isNowInactive == false)
                AuditBL.LogAudit(UserAction.AcceptedLicenseAgreement, companyID, officeId, userId, 0, string.Empty);
            if (wasInactive == false)
            {
                if (isNowInactive == true)
                    AuditBL.LogAudit(UserAction.RescindedLicenseAgreement, companyID, officeId, userId, 0, string.Empty);

            }

            // GetRoleDiff runs twice with the lists swapped: old minus new gives revoked roles,
            // and new minus old gives granted ones. For example, old {Therapist, Reports} and new
            // {Reports, Supervisor} log one revoke for Therapist and one grant for Supervisor.
            // Each role type is mapped through mapEAtoDAUserRoles before it is written as detail
            // text.
            IList<EncorePersonRole> rolesRemovedList = GetRoleDiff(oldProfile.WhoAmI.Roles, newProfile.WhoAmI.Roles);
            foreach (EncorePersonRole role in rolesRemovedList)
            {
                AuditBL.LogAudit(UserAction.RevokedUserRole, companyID, officeId, userId, 0, 
                    DAToEncoreUserRoleMappingUtility.mapEAtoDAUserRoles(role.RoleType).ToString());
            }
            IList<EncorePersonRole> rolesAddedList = GetRoleDiff(newProfile.WhoAmI.Roles, oldProfile.WhoAmI.Roles);
            foreach (EncorePersonRole role in rolesAddedList)
            {
                AuditBL.LogAudit(UserAction.GrantedUserRole, companyID, officeId, userId, 0, 
                    DAToEncoreUserRoleMappingUtility.mapEAtoDAUserRoles(role.RoleType).ToString());
            }
        }

        /// <summary>
        /// Returns the roles of roleListA whose RoleType has no match in roleListB, keeping A's
        /// order. Matching is by RoleType only, and every pair is compared, so the work grows with
        /// the product of the two list sizes. An empty A gives an empty result.
        /// </summary>
        private IList<EncorePersonRole> GetRoleDiff(IList<EncorePersonRole> roleListA, IList<EncorePersonRole> roleListB)
        {
            List<EncorePersonRole> returnVal = new List<EncorePersonRole>();

            bool doesRoleAExistInB = false;

            foreach (EncorePersonRole aRole in roleListA)
            {
                // The flag is reset for each role in A; without the reset, one match would hide
                // every later unmatched role.
                doesRoleAExistInB = false;
                foreach (EncorePersonRole bRole in roleListB)
                {
                    if (bRole.RoleType == aRole.RoleType)
                    {
                        doesRoleAExistInB = true;
                        break;
                    }
                }
                if (!doesRoleAExistInB)
                    returnVal.Add(aRole);
            }

            return returnVal;
        }

        /// <summary>
        /// Checks whether the PCA/CSR is assigned to any patient
        /// </summary>
        /// <param name="username">username of PCA or CSR to be checked</param>
        /// <returns>true if the user is assigned any patient</returns>
        public bool HasAssignedPatients(string username)
        {
            // Rejects an empty username; the answer comes straight from the data layer.
            ArgumentValidation.CheckForEmptyString(username, "username");

            bool hasAssignedPatients = this._iuda.HasAssignedPatients(username);

            return hasAssignedPatients;
        }

        /// <summary>
        /// Returns a List of UserSearchResults with the Results as well as the total result count
        /// </summary>
        /// <param name="officeID"></param>
        /// <param name="page"></param>
        /// <param name="pageSize"></param>
        /// <param name="view"></param>
        /// <param name="results"></param>
        /// <returns></returns>
        public List<UserSearchResult> GetUsersSearchResultsByOffice(int officeID, int page, int pageSize, GridView view, out int results)
        {
            // Product-support and system-administrator users are excluded from office search
            // results. Paging and the total count are handled by the data layer, which fills
            // results through the out parameter.
            List<EncoreRoleType> rolesToExclude = new List<EncoreRoleType>();
            rolesToExclude.Add(EncoreRoleType.ProductSupport);
            rolesToExclude.Add(EncoreRoleType.SystemAdministrator);
            return _iuda.GetUsersSearchResultsByOffice(officeID, rolesToExclude, page, pageSize, view, out results);
        }

        /// <summary>
        /// Retrieves all the roles allowed for assignment by a particular role.
        /// </summary>
        /// <param name="creator">role of the creating user</param>
        /// <returns>A list of all roles allowed for assignment</returns>
        public IList<EncoreRoleType> GetAllRolesAllowedToBeAssigned(EncoreRoleType creator)
        {
            IList<EncoreRoleType> roles;
            // Starts from every role the creator may create. ClinicalAssist is then removed for
            // administrators and supervisors when the AllowClinicalAssistant feature is off.
            roles = EncorePersonRole.AllEncoreRolesAllowedToCreate(creator);

            if ((creator == EncoreRoleType.Administrator) ||
                (creator == EncoreRoleType.Supervisor))
            {
                // if this is not an allowed role, remove it
                if (!Feature.IsEnabled("AllowClinicalAssistant"))
                {
                    // The loop walks backward so that removing an entry does not shift indexes
                    // still to be visited. Remove drops the first matching value, which is the
                    // same role type found at i.
                    for (int i = roles.Count - 1; i >= 0; i--)
                    {
                        EncoreRoleType removeMe = roles[i];
                        if (removeMe == EncoreRoleType.ClinicalAssist)
                        {
                            roles.Remove(removeMe);
                        }
                    }
                }
            }
            return roles;
        }


        public IList<EncoreRoleType> GetAllRolesAllowedToBeAssigned(EncoreRoleType creator, OfficeTypes officeType)
        {
            IList<EncoreRoleType> roles = null;
            // An Undefined office type means no office restriction. Any other type starts from the
            // office's allowed role types, which are then narrowed to those the creator may
            // create.
            if (officeType == OfficeTypes.Undefined)
            {
                roles = EncorePersonRole.AllEncoreRolesAllowedToCreate(creator);
            }
            else
            {
                roles = Office.GetAllowedRoleTypes(officeType);
                roles = EncorePersonRole.RolesAllowedToCreate(creator, roles);
            }

            // The same ClinicalAssist feature filter as the single-argument overload, applied
            // after the office narrowing.
            if ((creator == EncoreRoleType.Administrator) ||
                (creator == EncoreRoleType.Supervisor))
            {
                // If this is not an allowed role, remove it
                if (!Feature.IsEnabled("AllowClinicalAssistant"))
                {
                    for (int i = roles.Count - 1; i >= 0; i--)
                    {
                        EncoreRoleType removeMe = roles[i];
                        if (removeMe == EncoreRoleType.ClinicalAssist)
                        {
                            roles.Remove(removeMe);
                        }
                    }
                }
            }
            return roles;
        }

        /// <summary>
        /// Retrieves all roles for a particular location type
        /// </summary>
        /// <param name="officeType">location type to get the roles for</param>
        /// <returns>A list of all roles</returns>
        public IList<EncoreRoleType> GetAllRoles(OfficeTypes officeType)
        {
            IList<EncoreRoleType> roles = null;
            // Undefined gives the full role list, and any other office type gives only the roles
            // that type allows. No creator-based narrowing is applied here.
            if (officeType == OfficeTypes.Undefined)
            {
                roles = EncorePersonRole.AllEncoreRoles();
            }
            else
            {
                roles = Office.GetAllowedRoleTypes(officeType);
            }

            return roles;
        }

        /// <summary>
        /// Returns all roles
        /// </summary>
        /// <returns>List of roles</returns>
        public IList<String> GetRoles()
        {
            // Role names come from the security data layer as strings, unlike the typed role lists
            // above.
            return _isda.GetAllRoles();
        }
        
        /// <summary>
        /// Returns all the roles for a particular user.
        /// </summary>
        /// <returns>List of user roles</returns>
        public IList<EncoreRoleType> GetUserRolesAsTypes(string username)
        {
            // Rejects an empty username before asking the data layer for that user's role types.
            ArgumentValidation.CheckForEmptyString(username, "username");
            IList<EncoreRoleType> userRoles = this._iuda.GetUserRoles(username);
            return userRoles;
        }

        /// <summary>
        /// Changes password for a user. First all password paramters are checked with format validation,
        /// then match and then if oldPassword is correct. Once all are true new password is saved for
        /// the user
        /// </summary>
        /// <param name="username">user's username</param>
        /// <param name="oldPassword">user's old password</param>
        /// <param name="newPassword">user's new password</param>
        /// <param name="newPasswordConfirm">user's new password again</param>
        /// <returns>ValidationResults</returns>
        public ValidationResults ChangePassword(string username, string oldPassword, string newPassword, string newPasswordConfirm, bool enhancedPasswordEnabled)
        {
            // All password-change checks and the save are passed to the security base; nothing is
            // added in between.
            return _secBase.ChangePassword(username, oldPassword, newPassword, newPasswordConfirm, enhancedPasswordEnabled);
        }

        /// <summary>
        /// Resets Password for a User. This function will also create and immediatly expire the password for new users.
        /// </summary>
        /// <param name="username">user's name for</param>
        /// <returns>the new password</returns>
        public string ResetPassword(string userName)
        {
            // The username must not be empty. The new password always comes from the enhanced
            // generator, whatever the enhanced-password setting is.
            ArgumentValidation.CheckForEmptyString(userName, "username");
            string newPassword = CreateEnhancedRandomPassword();
                        
            IDALTransaction dalTransaction = (IDALTransaction)DIContext.GetObject("DALTransaction");
            dalTransaction.BeginTransaction();
            try
            {
                // The new password is stored and then expired in one transaction, so the user must
                // choose another at the next sign-in. A failure in either call rolls back both and
                // rethrows.
                _isda.ChangePassword(userName, newPassword);
                _isda.ExpirePassword(userName);
            }
            catch (System.Exception)
            {
                dalTransaction.RollbackTransaction();
                throw;
            }
            dalTransaction.CommitTransaction();

            // The generated password is returned as plain text so the caller can pass it on to the
            // user.
            return newPassword;
        }

        /// <summary>
        /// This will generate a random password to be given.
        /// </summary>
        /// <returns></returns>
        public string CreateRandomPassword()
        {

            // The length is one more than the standard minimum. The loop appends one character per
            // pass for one pass fewer than that, and the digit inserted at the halfway pass
            // restores the full length. For example, a minimum of 6 gives length 7: six passes for
            // i from 0 to 5, with a digit added before the character at i == 3.
            int PasswordLength = PasswordFormatValidator.MinPasswordLength + 1;
            string _allowedChars = "abcdefghijkmnopqrstuvwxyz23456789";

            char[] chars = _allowedChars.ToCharArray();
            // The letters stand before the digits; the first character is a letter, so that the password has one.
            int letterCount = _allowedChars.IndexOf('2');

            StringBuilder builder = new StringBuilder();
            builder.Capacity = PasswordLength;

            for (int i = 0; i < PasswordLength - 1; i++)
            {
                int halfway = PasswordLength / 2;
                if (i == halfway)
                {
                    // NextSecureInt excludes its upper bound, so this digit is one of 2 through 8.
                    builder.Append(NextSecureInt(2, 9).ToString());
                }

                // After the first pass, the range ends at GetUpperBound(0) + 1, which is 33, so
                // later characters may be letters or digits from the whole pool.
                builder.Append(chars[NextSecureInt(0, i == 0 ? letterCount : chars.GetUpperBound(0) + 1)]);
            }

            if (builder != null)
                return builder.ToString();
            else
                return string.Empty;

        }

        /// <summary>
        /// This function will generate a random password, given a 
        /// certian criteria to generate stronger passwords.
        /// </summary>
        /// <returns></returns>
        public static string CreateEnhancedRandomPassword()
        {
            // The length is one more than the enhanced minimum. The array is filled in groups of
            // three, letter then digit then special, so every class appears once the length
            // reaches three. For example, length 9 puts letters at 0, 3 and 6, digits at 1, 4 and
            // 7, and specials at 2, 5 and 8.
            int EnhancedPasswordLength = EnhancedPasswordFormatValidator.MinPasswordLength + 1;
            string _allowedCaseSensitive ="abcdefghijkmnopqrstuvwxyzABCDEFGHJKLMNPQRSTUVWXYZ";
            string _allowedNumbers = "23456789";
            string _allowedSpecial = "!@#$%=+-";


            char[] randomPassword = new char[EnhancedPasswordLength];

            // Creates a string with a certain criteria
            int i;
            for (i = 0; i < randomPassword.Length; i += 3)
            {
                randomPassword[i] = _allowedCaseSensitive[NextSecureInt(0, _allowedCaseSensitive.Length)];
                // The bounds checks stop the last group from writing past the end when the length
                // is not a multiple of three. A length of 8 leaves the final group with only a
                // letter and a digit.
                if ((i + 1) < randomPassword.Length)
                {
                    randomPassword[i + 1] = _allowedNumbers[NextSecureInt(0, _allowedNumbers.Length)];
                }
                if ((i + 2) < randomPassword.Length)
                {
                    randomPassword[i + 2] = _allowedSpecial[NextSecureInt(0, _allowedSpecial.Length)];
                }
            }

            // Shuffle the order of the characters
            int j;
            int k;
            char tempChar;
            // Each position is swapped with a position drawn from the whole array, which may be
            // the position itself. This breaks up the fixed letter, digit, special pattern while
            // keeping the same set of characters.
            for (j = 0; j < randomPassword.Length; j++)
            {
                // find a different place to swap the char
                k = NextSecureInt(0, randomPassword.Length);
                tempChar = randomPassword[k];
                randomPassword[k] = randomPassword[j];
                randomPassword[j] = tempChar;
            }

            string returnPassword = new string(randomPassword);
            return returnPassword;
        }

        /// <summary>
        /// Returns a cryptographically random number in the range [minValue, maxValue).
        /// </summary>
        private static int NextSecureInt(int minValue, int maxValue)
        {
            // Four random bytes become an unsigned 32-bit value, which is reduced modulo the range
            // width and shifted by minValue. For example, with the range 0 to 33, a raw value of
            // 100 gives 100 % 33 = 1. maxValue itself is never returned.
            byte[] buffer = new byte[4];
            // The lock serializes access to the shared static generator across threads.
            lock (secureRandom)
            {
                secureRandom.GetBytes(buffer);
            }
            uint value = BitConverter.ToUInt32(buffer, 0);
            return minValue + (int)(value % (uint)(maxValue - minValue));
        }

        /// <summary>
        /// Validates new password, confirm new password
        /// </summary>
        /// <param name="oldPassword"></param>
        /// <param name="newpassword"></param>
        /// <param name="confirm"></param>
        /// <returns></returns>
        public static ValidationResults IsPasswordChangeValid
            (string oldPassword, string newPassword, string newPasswordConfirm)
        {
            // Unlike IsPasswordValid, every check here runs regardless of earlier failures, so one
            // call can report several errors.
            ValidationResults results = new ValidationResults();

            // Test to see if user entered password
            Microsoft.Practices.EnterpriseLibrary.Validation.Validators.StringLengthValidator strLength =
                            new Microsoft.Practices.EnterpriseLibrary.Validation.Validators.StringLengthValidator(1,
                            Microsoft.Practices.EnterpriseLibrary.Validation.Validators.RangeBoundaryType.Inclusive,
                            1, Microsoft.Practices.EnterpriseLibrary.Validation.Validators.RangeBoundaryType.Ignore);

            // The validator requires a length of at least 1 with no upper bound. Changing
            // MessageTemplate before each call tags each missing field with its own message key.
            strLength.MessageTemplate = "oldPwdRqd";
            strLength.Validate(oldPassword, results);

            strLength.MessageTemplate = "newPwdRqd";
            strLength.Validate(newPassword, results);

            strLength.MessageTemplate = "confirmPwdRqd";
            strLength.Validate(newPasswordConfirm, results);


            // Validate Password format
            PasswordFormatValidator pwdFormatVal = new PasswordFormatValidator();
            // Only the standard format validator is used; this method has no enhanced-password
            // option.
            pwdFormatVal.Validate(newPassword, results);

            // Test to see whether new matches confirm
            if (newPassword != newPasswordConfirm)
            {
                // The match test runs even when other checks have already failed.
                results.AddResult(new ValidationResult("confirmMustMatch", newPasswordConfirm, "confirmMustMatch", null, null));
            }

            return results;
        }

        /// <summary>
        /// This method validates the format of the password itself, and 
        /// multiple passwords, to make sure they are the same.
        /// </summary>
        /// <param name="password"></param>
        /// <param name="passwordConfirm"></param>
        /// <param name="userName"></param>
        /// <param name="enhancedPasswordEnabled"> Used to dictate which Pasword Validator to use </param>
        /// <returns></returns>
        public static ValidationResults IsPasswordValid
            (string password, string passwordConfirm, string userName, bool enhancedPasswordEnabled)
        {
            ValidationResults results = new ValidationResults();

            // The flag selects the rule set. The enhanced branch checks format and then that the
            // username is not inside the password, while the standard branch checks presence,
            // format and confirmation in stages.
            if (enhancedPasswordEnabled)
            {
                EnhancedPasswordFormatValidator pwdFormatVal = new EnhancedPasswordFormatValidator();
                pwdFormatVal.Validate(password, results);

                // Validates to make sure that the password does not contain the username 
                if(password.ToLower().Contains(userName.ToLower()))
                    results.AddResult(new ValidationResult("ExceptionPasswordContainsUserName", password, "ExceptionPasswordContainsUserName", null, null));

            }else
            {
                // Test to see if a password has been given
                Microsoft.Practices.EnterpriseLibrary.Validation.Validators.StringLengthValidator strLength =
                    new Microsoft.Practices.EnterpriseLibrary.Validation.Validators.StringLengthValidator(1,
                        Microsoft.Practices.EnterpriseLibrary.Validation.Validators.RangeBoundaryType.Inclusive,
                        1, Microsoft.Practices.EnterpriseLibrary.Validation.Validators.RangeBoundaryType.Ignore);

                strLength.MessageTemplate = "pwdRqd";
                strLength.Validate(password, results);


                // Validate the format if the user entered password
                if (results.IsValid)
                {
                    PasswordFormatValidator pwdFormatVal = new PasswordFormatValidator();
                    pwdFormatVal.Validate(password, results);
                }

                // Validate the entered confirm password is not empty when the password is valid.
                if (results.IsValid)
                {
                    strLength.MessageTemplate = "confirmPwdRqd";
                    strLength.Validate(passwordConfirm, results);
                }
            }

            // Test to see if the user's password and confirmation password match
            if (results.IsValid && password != passwordConfirm)
            {
                results.AddResult(new ValidationResult("confirmMustMatch", passwordConfirm, "confirmMustMatch", null, null));
            }

            return results;
        }

        /// <summary>
        /// Returns a Collection of users that match searching criteria and search value
        /// </summary>
        /// <param name="searchOptions"></param>
        /// <param name="searchValue"></param>
        /// <returns></returns>
        public IEnumerable<UserPersonProfile> SearchUsers(UserSearchOptions searchOptions, string searchValue)
        {

            // Resolves the same container key as _iuda, but under the product-support search
            // interface.
            IProductSupportUserDataAccess ipda = (IProductSupportUserDataAccess)DIContext.GetObject("UserDataAccess");

            // Each option maps to one data-layer search that receives the raw value. An option
            // outside these seven throws an ArgumentException naming searchOptions.
            switch (searchOptions)
            {
                case UserSearchOptions.Username:
                    return ipda.SearchUsersByUserName(searchValue);

                case UserSearchOptions.ShipToNumber:
                    return ipda.SearchUsersByShipToNumber(searchValue);

                case UserSearchOptions.PostalCode:
                    return ipda.SearchUsersByPostalCode(searchValue);

                case UserSearchOptions.Office:
                    return ipda.SearchUsersByOffice(searchValue);

                case UserSearchOptions.LastName:
                    return ipda.SearchUsersByLastName(searchValue);

                case UserSearchOptions.FirstName:
                    return ipda.SearchUsersByFirstName(searchValue);

                case UserSearchOptions.Company:
                    return ipda.SearchUsersByCompany(searchValue);

                default :
                {
                    throw new Encore.Exception.ArgumentException("Invalid Search option", "searchOptions");
                }
            }
        }

        /// <summary>
        /// Checks if the password is in the users history
        /// </summary>
        /// <param name="username">Username</param>
        /// <param name="password">Password</param>
        /// <returns>True if password is in the password history, false otherwise</returns>
        public bool IsPasswordInHistory(string username, string password)
        {
            // Both arguments must be non-empty. Only the password's hash reaches the data layer,
            // which compares it with the user's stored history.
            ArgumentValidation.CheckForEmptyString(username, "username");
            ArgumentValidation.CheckForEmptyString(password, "password");

            byte[] passwordHash = ComputeHash(password);

            return this._iuda.IsPasswordInHistory(username, passwordHash);
        }

        public bool IsUserExternalIDUnique(string exnternalID, int companyID)
        {
            // Uniqueness is checked only within the given company.
            return _iuda.IsUserExternalIDUnique(exnternalID, companyID);
        }

        public void GetUserMappingByExternalID(string externalID, int companyID, out Guid userGuid, out int userID, out string userName)
        {
            // The data layer fills all three outputs from the external id within the given
            // company.
            _iuda.GetUserMappingByExternalID(externalID,companyID, out userGuid, out userID, out userName);
        }


        public bool UpdateUsersOffice(int newOfficeID, List<int> userIDs)
        {
            // Moves every listed user to the new office in one data-layer call and returns that
            // call's success flag.
            return _iuda.UpdateUsersOffice(newOfficeID, userIDs);
        }

        public IDictionary<int, object> GetUserPreferences()
        {
            // Reads the current thread user's preferences from the data layer. The principal must
            // be an EncorePrincipal, because the result of the as-cast is dereferenced directly.
            EncorePrincipal prin = Thread.CurrentPrincipal as EncorePrincipal;
            return this._iuda.GetUserPreferences(prin.EncoreIdentity.UserId);
        }

        public IDictionary<int, object> GetUserPreferences(int userId)
        {
            // Loads preferences for any user id straight from the data layer, not from the cached
            // identity.
            return this._iuda.GetUserPreferences(userId);
        }

        public object GetUserPreferenceValue(int userPreference)
        {
            // Reads the preferences cached on the current identity, not the database. A missing
            // dictionary and a missing key both give null.
            object returnVal = null;

            EncorePrincipal prin = Thread.CurrentPrincipal as EncorePrincipal;
            if (prin.EncoreIdentity.UserPreferences != null)
            { 
                if(prin.EncoreIdentity.UserPreferences.Keys.Contains(userPreference))
                    returnVal = prin.EncoreIdentity.UserPreferences[userPreference];
                else
                    returnVal = null;
            }
            return returnVal;
        }

        /// <summary>
        /// Retrieves the user preferences for the current user.  If none
        /// are found, it will return the default value given.
        /// </summary>
        /// <param name="userPreference"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public object GetUserPreferenceValue(int userPreference, object defaultValue)
        {
            // A stored null counts as missing too, so a preference saved as null also returns
            // defaultValue.
            object returnVal = null;
            EncorePrincipal prin = Thread.CurrentPrincipal as EncorePrincipal;

            if (prin.EncoreIdentity.UserPreferences != null)
            {
                if (prin.EncoreIdentity.UserPreferences.Keys.Contains(userPreference))
                    returnVal = prin.EncoreIdentity.UserPreferences[userPreference];
                else
                    returnVal = null;
            }

            // if there is no user preference yet created, use a default value.
            if (returnVal == null)
            {
                return defaultValue;
            }

            return returnVal;
        }

        public bool SaveUserPreference(int userId, int userPreference, object preferenceValue)
        {
            bool returnVal = false;
            EncorePrincipal prin = Thread.CurrentPrincipal as EncorePrincipal;

            // If updating preference for current user... 
            try
            {
                // The cached preferences on the identity are updated only when the target is the
                // current user and the cache exists. Later reads through GetUserPreferenceValue
                // then see the new value without a reload.
                if (prin.EncoreIdentity.UserPreferences != null && prin.EncoreIdentity.UserId == userId )
                {
                    // An existing key is overwritten and a new key is added, so the cache never
                    // holds the same key twice.
                    if (prin.EncoreIdentity.UserPreferences.Keys.Contains(userPreference))
                        prin.EncoreIdentity.UserPreferences[userPreference] = preferenceValue;
                    else
                        prin.EncoreIdentity.UserPreferences.Add(userPreference, preferenceValue);
                }

                // update database
                this._iuda.UpdateUserPreference(userId, userPreference, preferenceValue);
                // Any exception from the cache update or the data layer is caught and logged, and
                // the method reports false instead of throwing.
                returnVal = true;
            }
            catch (System.Exception e)
            {
                returnVal = false;
                Log.LogError("Could not save user preference to either identity or database for user: " + userId, e, GetType());
            }

            return returnVal;
        }

        public bool SaveUserPreference(int userPreference, object preferenceValue)
        {
            // Uses the current principal's user id, so the cached preferences on the identity are
            // updated as well whenever they exist.
            return SaveUserPreference(GetCurrentUser().EncoreIdentity.UserId, userPreference, preferenceValue);
        }

        /// <summary>
        /// Returns the SHA-1 hash of the incoming password.
        /// </summary>
        /// <example>Encore.BL.Security.UserManagement.ComputeHash("something")</example>
        /// <param name="textToHash">The incoming password.  The password should not be null or empty.</param>
        /// <returns>The computed hash</returns>
        private byte[] ComputeHash(string textToHash)
        {
            // Hashes the ASCII bytes of the text with SHA-1, and the using block releases the hash
            // object. The same routine produces the hashes for UpdateUser's comparison and for the
            // history check, so both depend on this encoding staying the same.
            using (SHA1 hash = SHA1.Create())
            {
                return hash.ComputeHash(Encoding.ASCII.GetBytes(textToHash));
            }
        }

        public EncorePrincipal GetEncorePrincipal(string userName)
        {
            EncorePrincipal principal = null;
            EncoreIdentity identity = null;

            identity = LookupIdentity(userName);
            // The identity from the lookup is marked authenticated with the Forms type and paired
            // with the user's role types to form the principal returned to the caller.
            identity.MarkAuthenticated("Forms");

            IList<EncoreRoleType> roles = GetUserRolesAsTypes(userName);

            principal = new EncorePrincipal(identity, roles);
            return principal;
        }
        #endregion

    }
}
