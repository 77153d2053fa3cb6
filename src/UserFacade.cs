/*
 * Exposes user, physician, role and password operations through one shared facade that forwards
 * nearly every call to a single user data-access object taken from the DI context. Factory builds
 * that instance on first use and returns the same one afterward, so every caller shares the stored
 * data-access field. Most methods check their arguments and delegate to the data layer. UpdateUser
 * and CreateUser are different: they collect password, profile, role, physician and uniqueness
 * checks into one ValidationResults and write to the data layer only when that collection has no
 * errors. Password hashes are always SHA1 over the ASCII bytes of the password, so the history
 * check and the stored-hash comparison use the same byte form.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Threading;

using Microsoft.Practices.EnterpriseLibrary.Validation;

using Encore.BL.Validation.Interface;
using Encore.DataContainers;
using Encore.DataContainers.BusinessUnits;
using Encore.DataContainers.Communications;
using Encore.DataContainers.People;
using Encore.DataContainers.Security;
using Encore.DAL.Interface;
using Encore.DI; 
using Encore.Exception;
using Encore.Security;
using Encore.Utilities;
using Encore.Validation;

namespace Encore.BL.Security 
{
	/// <summary>
	/// Business facade for security.
	/// </summary>
    /// 
    [Obsolete("Use the new Encore.BL.Facades, and SecurityBase and UserManagement BO's instead.")]
	public class UserFacade
	{
		/// <summary>
		/// The one shared instance. It is null until Factory succeeds the first time, and it is
		/// never replaced after that.
		/// </summary>
		private static UserFacade userFacade;
		/// <summary>
		/// The data-access object given to the constructor. Every instance method reads this field,
		/// so all callers of the shared instance use the same data-access object.
		/// </summary>
		private IUserDataAccess iuda;

		#region singleton pattern.

		/// <summary>
		/// Disallow consumers from decorating the Facade.
		/// </summary>
		private UserFacade(IUserDataAccess iuda)
		{
            // Stored as given, with no null check. A null here would only show up as a
            // NullReferenceException on the first delegated call.
            this.iuda = iuda;
        }

		/// <summary>
		/// Returns an instance of <see cref="UserFacade"/>; encapulates application configuration details so consumers
		/// do not have to be dependent on an Instance() method.
		/// </summary>
        /// <returns><see cref="UserFacade"/></returns>
        public static UserFacade Factory()
		{
			// Builds the instance lazily. Only the first call, or a call after a failed first
			// attempt, resolves the data layer; later calls skip straight to the return.
			if(userFacade == null)
			{
				try
				{
                    // Resolves the data layer by the key "UserDataAccess". If the object found is
                    // of another type, the cast throws InvalidCastException, which the catch below
                    // wraps.
                    IUserDataAccess iuda = (IUserDataAccess)DIContext.GetObject("UserDataAccess");
                    userFacade = new UserFacade(iuda);
				}
                catch (System.Exception e)
				{
					// Any failure in the lookup, the cast or the constructor is wrapped with the
					// original exception as its inner exception. Because userFacade is assigned
					// only after construction succeeds, it stays null and the next Factory call
					// tries again.
					throw new DataAccessException("UserFacade::Factory could not connect to database", e);
				}
			}
			return userFacade;
		}
        #endregion

        #region Physicians

        /// <summary>
        /// Confirms a physician invitation by relating the id of the
        /// userpersonprofile with com_Communication.PhysicianInvitation.
        /// 
        /// During the invitation process, userid (int) is relevant to the record
        /// and upon acceptance the invitation is confirmed by populating said value.
        /// 
        /// The user must be assigned to the billing office before this method can be called.
        /// </summary>
        /// <param name="physicianInvitation">the full physician invitation object</param>
        public void ConfirmPhysicianInvitation(PhysicianInvitation physicianInvitation)
        {
            // Passed straight through with no argument check. Any rule about the user's office
            // assignment is left to the data layer.
            iuda.ConfirmPhysicianInvitation(physicianInvitation);
        }

        /// <summary>
        /// Inserts a  new record into com_Communications.PhysicianInvitation.  The 
        /// sending office is based off of the userid of the sending UserPersonProfile.
        /// </summary>
        /// <param name="physicianInvitation">the full PhysicianInvitation object</param>
        public void InsertPhysicianInvitation(PhysicianInvitation physicianInvitation)
        {
            // Delegates the insert unchanged. No validation of the invitation happens in the
            // facade.
            iuda.InsertPhysicianInvitation(physicianInvitation);
        }

        /// <summary>
        /// Returns a physician invitation object from com_Communications.PhysicianInvitation
        /// </summary>
        /// <param name="invitationGuid">the invitation_guid from the record</param>
        /// <returns>the physician invitation object</returns>
        public PhysicianInvitation GetPhysicianInvitation(Guid invitationGuid)
        {
            // Returns whatever the data layer gives for this Guid. How an unknown Guid is handled
            // is decided there.
            return iuda.GetPhysicianInvitation(invitationGuid);
        }

        /// <summary>
        /// Method to update a physician who can potentially modify their profile.
        /// </summary>
        /// <param name="oldUserName">Username being changed.</param>
        /// <param name="profile">This is the information in the data container.</param>
        /// <returns>True if the physician's profile is updates successfully.</returns>
        public bool UpdatePhysicianProfile(string oldUserName, UserPersonProfile profile)
        {
            // Both checks run before any data access, so bad arguments never reach the data layer.
            // The profile is checked first, then the old username.
            ArgumentValidation.CheckForNullReference(profile, "profile");
            ArgumentValidation.CheckForEmptyString(oldUserName, "oldUserName");

            // The old username identifies the row, so the profile may carry a new username. The
            // boolean result comes straight from the data layer.
            bool isUpdated = this.iuda.UpdatePhysicianFromProfile(oldUserName, profile);

            return isUpdated;
        }

        /// <summary>
        /// This method creates a physician record in the database from the profile..
        /// </summary>
        /// <param name="phy">Physician profile being passed in.</param>
        /// <returns>True if the dataaccess created the physician.</returns>
        public bool CreatePhysicianFromProfile(UserPersonProfile phy)
        {
            // Only the profile reference is checked here. Its field contents are not validated
            // before the create call.
            ArgumentValidation.CheckForNullReference(phy, "phy");
            bool isCreated = this.iuda.CreatePhysicianFromProfile(phy);
            return isCreated;
        }

        /// <summary>
        /// Gets list of authorized physicans for the user.
        /// </summary>
        /// <param name="username">Username of the requesting user.</param>
        /// <returns>IList of physicians.</returns>
        public IList<Physician> GetAuthorizedPhysicians(string username)
        {
            // The username is passed on as given, without the empty-string check that other user
            // methods apply.
            IList<Physician> physicians = this.iuda.GetAuthorizedPhysicians(username);
            return physicians;
        }

        /// <summary>
        /// Authorizes a list of physicians with a username.
        /// </summary>
        /// <param name="username">username to associate the list of physicians to.</param>
        /// <param name="physicianIDs">list of physician ids to
        /// associate with the given username.</param>
        public void AuthorizePhysicians(string username, IList physicianIDs)
        {
            ArgumentValidation.CheckForNullReference(physicianIDs, "physicianIDs");
            // The non-generic IList yields objects, and the foreach casts each one to int. An
            // element that is not a boxed int throws InvalidCastException partway through, and the
            // ids already processed stay authorized because each id is a separate data-layer call.
            foreach (int id in physicianIDs)
            {
                // The true flag grants access. UnauthorizePhysicians makes the same call with
                // false, so both directions share one data-layer method.
                this.iuda.AuthorizePhysician(username, id, true);
            }
        }

        /// <summary>
        /// Unauthorizes a list of physicians with a username.
        /// </summary>
        /// <param name="username">username to disassociate the list of physicians from.</param>
        /// <param name="physicianIDs">list of physician ids to disassociate with the given userename.</param>
        public void UnauthorizePhysicians(string username, IList physicianIDs)
        {
            ArgumentValidation.CheckForNullReference(physicianIDs, "physicianIDs");
            foreach (int id in physicianIDs)
            {
                // Same per-id loop as AuthorizePhysicians, but with false to remove the
                // association. A bad element stops the loop the same way.
                this.iuda.AuthorizePhysician(username, id, false);
            }
        }

        /// <summary>
        /// Retrieves a physician from the database based on his/her key.
        /// </summary>
        /// <param name="physicianId">The physician's key.</param>
        /// <returns>A Physician.</returns>
        public Physician GetPhysician(int physicianId)
        {
            // Looks up by key through the data layer. The result is returned without a check.
            Physician physician = this.iuda.GetPhysician(physicianId);
            return physician;
        }

        /// <summary>
        /// Get a physicianas filted by type and text.
        /// </summary>
        /// <param name="searchType">PhyscianSearchType(LastName) </param>
        /// <param name="searchText">String(Smith) </param>
        /// <returns> IList<Physician></returns>
        public IList<Physician> GetPhysiciansByFilter(PhysicianSearchType searchType, string searchText)
        {
            // The search type chooses which field the text is matched against. Both values go to
            // the data layer unchanged.
            IList<Physician> physicians = iuda.GetPhysiciansByFilter(searchType, searchText);

            return physicians;

        }

        /// <summary>
        /// Get physicians associated with a company.
        /// </summary>
        /// <param name="companyId">the company id</param>
        /// <returns>physicians</returns>
        public List<Physician> GetPhysicians(int companyId)
        {
            // Returns the concrete List built by the data layer, not a copy.
            List<Physician> list = this.iuda.GetPhysicians(companyId);
            return list;
        }

        #endregion

        #region user management

        /// <summary>
        /// Update a user (i.e. administrative personnel).
        /// </summary>
        /// <param name="newProfile">
        /// The profile containing new user information.
        /// <seealso cref="UserPersonProfile"/>
        /// </param>
        /// <param name="originalUsername">
        /// The username to update.
        /// </param>
        /// <param name="confirmPwd">
        /// The confirming description of the new password.
        /// </param>
        /// <returns></returns>
        [Obsolete ("This method has been moved to the UserManagement BO.")]
        public ValidationResults UpdateUser(UserPersonProfile newProfile, string originalUsername, string confirmPwd)
        {
            ArgumentValidation.CheckForNullReference(newProfile, "profile");
            ArgumentValidation.CheckForEmptyString(originalUsername, "originalUsername");

            // These keep their defaults, null and false, unless a new password is supplied, is
            // valid, is not in history and differs from the stored hash. UpdateUserPerson receives
            // both values either way.
            byte[] newHashedPassword = null;
            bool passwordMatched = false;
            ValidationResults results;

            // Only validate password-related stuff if a password is present
            if (String.IsNullOrEmpty (newProfile.Password) && String.IsNullOrEmpty (confirmPwd))
            {
                // When both password fields are blank, all password checks are skipped and the
                // results start empty. If only one field is filled, the else branch runs and the
                // pair is validated.
                results = new ValidationResults ();
            }
            else
            {
                // Format and confirmation checks come first. Only if they pass are history and the
                // stored hash consulted.
                results = SecurityFacade_OLD.IsPasswordValid(newProfile.Password, confirmPwd);
                if (results.IsValid)
                {
                    // A password found in history causes an immediate return. Profile, role,
                    // physician and last-admin validation are then skipped, so the caller sees
                    // only this error and any password errors.
                    if (this.IsPasswordInHistory(originalUsername, newProfile.Password) == true)
                    {
                        results.AddResult(new ValidationResult("errPasswordExistsInHistory", newProfile.Password, null, null, null));
                        return results;
                    }
                    else
                    {
                        // The SHA1 instance is disposed when the block ends. It hashes the same
                        // way IsPasswordInHistory does, so the comparison with the stored hash is
                        // byte for byte.
                        using (SHA1 cryptoMethod = SHA1.Create())
                        {
                            // The current stored hash is read by the original username, because
                            // the profile may be renaming the user.
                            byte[] oldPwdHash = this.iuda.GetPasswordHash(originalUsername);
                            byte[] newPwdHash = cryptoMethod.ComputeHash(System.Text.Encoding.ASCII.GetBytes(newProfile.Password));

                            // Example: if the user re-enters the current password, the two hashes
                            // are equal, so passwordMatched stays false and no new hash is passed
                            // to UpdateUserPerson.
                            if (Utility.CompareBytes(oldPwdHash, newPwdHash) == true)
                            {
                                passwordMatched = false;
                                newHashedPassword = null;
                            }
                            else
                            {
                                // In this code passwordMatched being true means the new password
                                // differs from the stored one, and the new hash goes along with
                                // it.
                                passwordMatched = true;
                                newHashedPassword = newPwdHash;
                            }
                        }
                    }
                }
            }

            // Now need to validate the entire profile
            newProfile.Validate(results);

            // remove EncloreProfile ValidationResults if no password and password confirm fields
            if (String.IsNullOrEmpty (newProfile.Password) && String.IsNullOrEmpty (confirmPwd))
            {
                // With no password given, any result tagged "PasswordFormatInvalid" that profile
                // validation added for the blank password is dropped. FindAll with
                // TagFilter.Ignore builds a new collection without those results, and the later
                // checks add to that new collection.
                results = results.FindAll(TagFilter.Ignore, new string[] { "PasswordFormatInvalid" });
            }

            // This check runs after the filtering step above, so a missing-role error is never
            // removed by it.
            if (newProfile.WhoAmI.GetRolesAsString().Count < 1)
            {
                results.AddResult(new ValidationResult("roleMembershipRequired", newProfile.WhoAmI, null, null, null));
            }

            // Account for Physician since it's a newable and has additional validation rules.
            if (newProfile.WhoAmI.IsA(EncoreRoleType.Physician))
            {
                // Physician-specific validation results are merged into the same collection, so a
                // single IsValid check below covers everything.
                Physician phy = newProfile.WhoAmI.GetPersonRole(EncoreRoleType.Physician) as Physician;
                results.AddAllResults(phy.Validate());
            }

            // If the user to update is a coadmin then be sure that
            // the coadmin location to be deleted IS NOT the only location remaining...
            IList<UserPersonProfile> coadmins = this.GetUsersByRole (EncoreRoleType.CompanyAdmin, UserStatus.Active);
            // This guard applies only when exactly one active CompanyAdmin exists and it is this
            // user, matched by newProfile.Username. Example: with two active admins the count is
            // 2, the guard is skipped, and either admin may give up the role.
            if (coadmins.Count == 1 && coadmins[0].Username == newProfile.Username)
            {
                if (!newProfile.WhoAmI.IsA(EncoreRoleType.CompanyAdmin))
                {
                    results.AddResult(new ValidationResult("errCantRemoveLastCoAdmin", newProfile.Username, null, null, null));
                }
            }

            // Persist user if validator found no validation problems.
            if (results.IsValid)
            {
                // Users with assigned patients can't be set to inactive
                if (newProfile.Status == UserStatus.Inactive && this.HasAssignedPatients (newProfile.Username))
                {
                    // A user with assigned patients cannot be set to Inactive. This check needs a
                    // data-layer query, so it runs only after every other validation has passed.
                    results.AddResult(new ValidationResult ("errUserCantInactivate", newProfile.Username, null, null, null));
                    // Returns before UpdateUserPerson is called, so nothing is written.
                    return results;
                }

                // The original username is the key, so a changed username in newProfile renames
                // the user. A false return becomes a validation error instead of an exception.
                if (!this.iuda.UpdateUserPerson(originalUsername, newProfile, passwordMatched, newHashedPassword))
                {
                    results.AddResult(new ValidationResult("errUserCantUpdate", newProfile.Username, null, null, null));
                }
            }
            // The results always come back to the caller. Their IsValid value tells the caller
            // whether the update was written.
            return results;
        }

        /// <summary>
        /// Create a user (i.e. administrative personnel).
        /// </summary>
        /// <param name="profile">
        /// The profile containing user information.
        /// <seealso cref="UserPersonProfile"/>
        /// </param>
        /// <param name="confirmPwd">
        /// The confirming description of the new password.
        /// </param>
        /// <returns></returns>
        [Obsolete("This method has been moved to the UserManagement BO.")]
        public ValidationResults CreateUser(UserPersonProfile profile, string confirmPwd)
        {
            ArgumentValidation.CheckForNullReference(profile, "profile");

            // Unlike UpdateUser, the password is always validated here, even when it is blank. A
            // new user must supply one.
            ValidationResults results = SecurityFacade_OLD.IsPasswordValid(profile.Password, confirmPwd);

            // Encore requires at least one role to be a member of.
            if (profile.WhoAmI.GetRolesAsString().Count < 1)
            {
                results.AddResult(new ValidationResult("roleMembershipRequired", profile.WhoAmI, null, null, null));
            }

            // Adds profile-level errors into the same collection as the password results, so all
            // errors are reported together.
            profile.Validate(results);

            // Account for Physician since it's a newable and has additional validation rules.
            if (profile.WhoAmI.IsA(EncoreRoleType.Physician))
            {
                Physician phy = profile.WhoAmI.GetPersonRole(EncoreRoleType.Physician) as Physician;
                // Physician rules are added only when the new user holds the Physician role.
                results.AddAllResults(phy.Validate());
            }

            // Persist user if validator found no validation problems.
            if (results.IsValid)
            {
                // But, is there an existing username already?
                EncoreIdentity currentIdentity = this.LookupIdentity(profile.Username);
                // The username is looked up only after every other check passes, so a
                // duplicate-name error appears only for an otherwise valid profile.
                if (currentIdentity != null)
                {
                    results.AddResult(new ValidationResult("errUserNameExists", profile.Username, null, null, null));
                }
                else if (!this.iuda.CreateUserPerson(profile, UserManagement.immediatePwdExpiration))
                {
                    // Reached only when the name is free. The create passes
                    // UserManagement.immediatePwdExpiration, and a false return is reported as a
                    // validation error.
                    results.AddResult(new ValidationResult("errUserCantCreate", profile.Username, null, null, null));
                }
            }

            return results;
        }

        /// <summary>
        /// Delete a user.
        /// </summary>
        /// <param name="username">
        /// The user to delete.
        /// </param>
		[Obsolete("This method has been moved to the UserManagement BO.")]
        public void DeleteUser(string username)
        {
            // An empty username is rejected before the delete reaches the data layer. The method
            // returns no result to confirm the delete.
            ArgumentValidation.CheckForEmptyString(username, "username");

            this.iuda.DeleteUser(username);
        }

        /// <summary>
        /// Returns the data layer's list directly. The status is applied there, not filtered in
        /// memory as GetUsersByRole does.
        /// </summary>
        public IList<UserPersonProfile> GetAllUsers(UserStatus userStatus)
        {
            IList<UserPersonProfile> profies = this.iuda.GetAllUsers(userStatus);
            return profies;
        }

        /// <summary>
        /// Get user meeting the specified status, when Unspecified return all users;
        /// </summary>
        /// <param name="status">UserStatus(Active, Inactive, Unspecified)</param>
        /// <returns>List of user names. Each name is a string</returns>
        public IList<string> GetUsersByStatus(UserStatus status)
        {
            // Returns usernames only, not profiles. Per the summary, Unspecified returns every
            // user.
            IList<string> users = this.iuda.GetUsersByStatus(status);
            return users;
        }

        /// <summary>
        /// Gets a user for the supplied identity.
        /// </summary>
        /// <param name="userName">
        /// The identity consisting of what makes a user unique;
        /// the username.
        /// </param>
        /// <returns>An identity bearing a unique Id for the database.</returns>
        [Obsolete("This method has been moved to the UserManagement BO.")]
        public EncoreIdentity LookupIdentity(string userName)
        {
            // Returns the data layer's identity unchanged. CreateUser treats a non-null result as
            // meaning the username is taken.
            return iuda.GetIdentity(userName);
        }

        /// <summary>
        /// Gets an EncoreIdentity as an IPrincipal for the supplied username.
        /// With clever calls to GetUser() you can switch from one user to 
        /// another.
        /// </summary>
        /// <param name="identity">
        /// The IIdentity upon which to base the creation of the IPrincipal.
        /// </param>
        /// <returns>
        /// An IPrincipal type as a EncorePrincipal with an associated EncoreIdentity.
        /// </returns>
        public EncorePrincipal GetUser(IIdentity identity)
        {
            string errMsg;

            // Looks up the stored identity by the name on the incoming identity. A null argument
            // throws NullReferenceException at this line.
            EncoreIdentity identityExt = iuda.GetIdentity (identity.Name);
            // A missing identity, or one that fails its own IsValid check, is refused with a
            // SecurityException that names the username.
            if (identityExt == null || !identityExt.IsValid ())
            {
                errMsg = String.Format ("SecurityAccess: Invalid Username({0}), UserId invalid", identity.Name);
                throw new SecurityException (errMsg);
            }

            // Copies the authentication type from the caller's identity onto the stored one before
            // it is wrapped in a principal.
            identityExt.MarkAuthenticated (identity.AuthenticationType);
            // Roles are loaded by the stored identity's name. That goes through
            // GetUserRolesAsTypes, which rejects an empty name.
            IList<EncoreRoleType> roles = GetUserRolesAsTypes (identityExt.Name);
            // The new principal is only returned. Thread.CurrentPrincipal is never set here, so
            // switching users is left to the caller.
            EncorePrincipal principalExt = new EncorePrincipal (identityExt, roles);

            // avoid setting CurrentPrincipal here.  The wesurrogate would get
            // crossed up as it has no knowledge of new principal.
            return principalExt;
        }

        /// <summary>
        /// Get the UserPersonProfile for the user with the username passed.
        /// </summary>
        /// <param name="username">Username to find profile for</param>
        /// <returns>UserPersonProfile</returns>
        public UserPersonProfile GetProfile(String username)
        {
            // Only null is rejected here. An empty username still reaches the data layer, unlike
            // the empty-string checks in other user methods.
            ArgumentValidation.CheckForNullReference(username, "username");
            UserPersonProfile profile = this.iuda.GetProfile(username);
            return profile;
        }

        /// <summary>
        /// Get Person based upon the users id.
        /// </summary>
        /// <param name="userId">The User's ID of requested person.</param>
        /// <returns>A person based upon the User ID.</returns>
        public Person GetPersonByUserId(Int32 userId)
        {
            ArgumentValidation.CheckForNullReference(userId, "userId");
            // Looks up a Person by numeric user id through the data layer and returns it
            // unchanged.
            Person person = this.iuda.GetPersonByUserId(userId);
            return person;
        }

        /// <summary> 
        /// Get a UserPersonProfile with the user id passed.
        /// </summary>
        /// <param name="userId"> User ID </param>
        /// <returns>UserPersonProfile </returns>
        public UserPersonProfile GetProfile(Int32 userId)
        {
            ArgumentValidation.CheckForNullReference(userId, "userId");
            // Overload of GetProfile keyed by numeric id instead of username.
            UserPersonProfile profile = this.iuda.GetProfile(userId);
            return profile;
        }

        /// <summary>
        /// Return back whether or not a user has assigned patients.
        /// </summary>
        /// <param name="username">Username of the user being looked up.</param>
        /// <returns>True if there are patients assigned, false otherwise.</returns>
        [Obsolete("This method has been moved to the UserManagement BO.")]
        public bool HasAssignedPatients(String username)
        {
            ArgumentValidation.CheckForEmptyString(username, "username");
            // UpdateUser uses this answer to block inactivating a user who still has patients
            // assigned.
            bool hasPatients = this.iuda.HasAssignedPatients(username);
            return hasPatients;
        }

        /// <summary>
        /// Get CompanyID for a user based upon the username.
        /// </summary>
        /// <param name="username">String username to find company for.</param>
        /// <returns>CompanyID</returns>
        public Int32 GetCompanyIDByUsername(string username)
        {
            ArgumentValidation.CheckForEmptyString(username, "username");
            // The company id comes directly from the data layer. Nothing in the facade handles an
            // unknown username.
            return this.iuda.GetCompanyIDByUsername(username);
        }
        #endregion user management

        #region application roles

        /// <summary>
        /// Filters a user collection based upon the status of the user profile.
        /// </summary>
        /// <param name="collection">Results of user collection based upon role.</param>
        /// <param name="uStatus">Status value of user profile to be returned.</param>
        /// <returns>IList of user profiles based upon original collection and filter criteria.</returns>
        private IList<UserPersonProfile> FilterOnUserStatus(
            IList<UserPersonProfile> collection, UserStatus uStatus)
        {
            // Unspecified means no filter. The same list instance from the data layer is returned,
            // not a copy.
            if (uStatus == UserStatus.Unspecified)
            {
                return collection;
            }
            else
            {
                // A new list is built so the input collection is never changed. Profiles keep
                // their original order.
                List<UserPersonProfile> list = new List<UserPersonProfile>();
                foreach (UserPersonProfile item in collection)
                {
                    if (item.Status == uStatus)
                    {
                        // Example: with a collection of Active, Inactive and Active and a filter
                        // of Active, the result holds the first and third profiles.
                        list.Add(item);
                    }
                }

                return list;
            }
        }

        /// <summary>
        /// Gets a collection of user profiles based upon their status.
        /// </summary>
        /// <param name="role"></param>
        /// <param name="uStatus"></param>
        /// <returns>IList of UserPersonProfiles</returns>
        public IList<UserPersonProfile> GetUsersByRole(string role, UserStatus uStatus)
        {
            
            // The role name must not be empty. It is then turned into an EncoreRoleType before the
            // data-layer query.
            ArgumentValidation.CheckForEmptyString(role, "role"); 

            // Narrows the data layer's full result to the requested status in memory.
            IList<UserPersonProfile> collection = this.iuda.GetUsersByRole (EncorePersonRole.GetRoleType (role));
            IList<UserPersonProfile> filteredCollection = FilterOnUserStatus(collection, uStatus);
            return filteredCollection;
        }

        public IList<ClinicianSearchResult> GetClinicianSearchResults(String filterValue, Int32 page,
                                                                Int32 resultsPerPage, String orderBy,
                                                                String sortOrder, out Int32 pageCount)
        {
            // Paging and sorting are done in the data layer. pageCount is set by that call and
            // passed back to the caller through the out parameter.
            return this.iuda.GetClinicianSearchResults(filterValue, page, resultsPerPage, orderBy, sortOrder, out pageCount);

        }

        /// <summary>
        /// Gets a collection of user profiles based upon their status.
        /// </summary>
        /// <param name="roleType">EncoreRoleType to return users on</param>
        /// <param name="uStatus">Status value of user profile to be returned.</param>
        /// <returns>IList of UserPersonProfiles</returns>
        [Obsolete("This method has been moved to the UserManagement BO.")]
        public IList<UserPersonProfile> GetUsersByRole(EncoreRoleType roleType, UserStatus uStatus)
        {
            // Same in-memory status filtering as the string overload, but the role type is passed
            // in directly.
            IList<UserPersonProfile> collection = this.iuda.GetUsersByRole(roleType);
            IList<UserPersonProfile> filteredCollection = FilterOnUserStatus(collection, uStatus);
            return filteredCollection;
        }

        /// <summary>
        /// Gets a collection of user profiles based upon their status that are also
        /// associated with the specified office.
        /// </summary>
        /// <param name="roleType">EncoreRoleType to return users on</param>
        /// <param name="uStatus">Status value of user profile to be returned.</param>
        /// <returns>IList of UserPersonProfiles</returns>
        [Obsolete("This method has been moved to the UserManagement BO.")]
        public IList<UserPersonProfile> GetUsersByRole(EncoreRoleType roleType, OfficeTypes officeType, UserStatus uStatus)
        {
            // Filters on office type and status in one pass. A status of Unspecified keeps every
            // profile whose office type matches.
            IList<UserPersonProfile> returnList = new List<UserPersonProfile>(); 
            IList<UserPersonProfile> collection = this.iuda.GetUsersByRole(roleType);

            foreach (UserPersonProfile upp in collection)
            {
                // The office type is read from each profile's WhoAmI.PersonsOffice. A profile is
                // kept only when both the office and the status conditions hold.
                if (upp.WhoAmI.PersonsOffice.Type == officeType)
                {
                    if (uStatus == UserStatus.Unspecified || upp.Status == uStatus)
                    {
                        returnList.Add(upp);
                    }
                }
            }

            return returnList;
        }

        /// <summary>
        /// For a given username return a collection of encore user roles.
        /// </summary>
        /// <param name="username">The associated user name.</param>
        /// <returns>
        /// A EncorePrincipal role type.
        /// <seealso cref="EncorePrincipal"/>
        /// </returns>
        [Obsolete("This method has been moved to the UserManagement BO.")]
        public IList<EncoreRoleType> GetUserRolesAsTypes(string username)
        {
            ArgumentValidation.CheckForEmptyString(username, "username");

            // GetUser builds principals from this list, so what the data layer returns here is
            // what GetUser uses.
            IList<EncoreRoleType> roleTypes = this.iuda.GetUserRoles (username);
            return roleTypes;
        }
        #endregion application roles

        #region Utility methods

        /// <summary>
        /// Check to see if a user exists just using the
        /// userName.  This is used to see if Create
        /// or Update should happen in the records struct.
        /// </summary>
        /// <param name="userName">The user name to check.</param>
        /// <returns>True if the userName exists, false otherwise.</returns> 
        public bool UserExists(string username)
        {
            ArgumentValidation.CheckForEmptyString(username, "username");
            // Per the summary, the answer lets callers choose between creating and updating.
            // CreateCompanyAdminUsername calls this in its loop.
            bool result = iuda.UserExists(username);
            return result;
        }

        /// <summary>
        /// Check to see if the given password matches one of the previous
        /// five passwords for the given username.
        /// </summary>
        /// <param name="username">Username password will be checked against.</param>
        /// <param name="password">Password to be checked.</param>
        /// <returns>True if the password exists, false otherwise.</returns>
		[Obsolete("This method has been moved to the UserManagement BO.")]
        public bool IsPasswordInHistory(string username, string password)
        {
            ArgumentValidation.CheckForEmptyString(username, "username");
            // Both arguments must be non-empty. UpdateUser reaches this only after the password
            // passed format validation.
            ArgumentValidation.CheckForEmptyString(password, "password");

            byte[] newPassword;

            using (SHA1 cryptoMethod = SHA1.Create())
            {
                // Hashes the same way UpdateUser does, SHA1 over ASCII bytes, so the data layer
                // can compare the result with the stored history hashes byte for byte.
                newPassword = cryptoMethod.ComputeHash(System.Text.Encoding.ASCII.GetBytes(password));
            }

            // Only the hash goes to the data layer, never the plain password. How many past
            // passwords are kept is decided there.
            return this.iuda.IsPasswordInHistory(username, newPassword);
        }

        /// <summary>
        /// Get the ClinicianID based upon the username passed.
        /// </summary>
        /// <param name="username"></param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Naming", "CA1706:ShortAcronymsShouldBeUppercase",
            MessageId = "Member")]
        public int GetClinicianIDByUser(string username)
        {
            // The id comes directly from the data layer, with no username check in the facade.
            int id = this.iuda.GetClinicianIDByUser(username);
            return id;
        }

        /// <summary>
        /// Given a company name, create a username that is guaranteed not to
        /// collide with an existing username within Encore.
        /// </summary>
        /// <param name="companyName"></param>
        /// <returns></returns>
        public string CreateCompanyAdminUsername(string companyName)
        {
            // Removes every run of characters that are not ASCII letters or digits. A null
            // companyName throws at Trim, and an all-symbol name gives an empty part, which makes
            // the base name just "Admin".
            Regex reg = new Regex("[^A-Za-z0-9]+");
            string userPart = reg.Replace(companyName.Trim(), string.Empty);
            // if userPart is greater than 10 characters, truncate
            if (userPart.Length > 10)
            {
                // Example: "  Acme Health, Inc. " trims and strips to "AcmeHealthInc", which is 13
                // characters, so it is cut to "AcmeHealth" before "Admin" is added.
                userPart = userPart.Substring(0, 10);
            }

            string usernamePart = userPart + "Admin";
            string username = usernamePart;
            int incrementor = 0;

            // Each pass asks the data layer whether the name exists. If "AcmeHealthAdmin" is
            // taken, the next tries are "AcmeHealthAdmin1", then "AcmeHealthAdmin2", because the
            // counter is pre-incremented from 0.
            while (this.UserExists(username))
            {
                username = string.Format(@"{0}{1}", usernamePart, ++incrementor);
            }

            return username;
        }

        /// <summary>
        /// Retrieves the user id for the principle.
        /// </summary>
		[Obsolete("This method has been moved to the UserManagement BO.")]
		public static int GetCurrentUserId()
        {
            // A direct cast: if the thread's principal has an identity that is not an
            // EncoreIdentity, this throws InvalidCastException instead of returning a default id.
            EncoreIdentity identity = (EncoreIdentity)Thread.CurrentPrincipal.Identity;
            return identity.UserId;
        }

        /// <summary>
        /// Retrieves the current principal.
        /// </summary>
		[Obsolete("This method has been moved to the UserManagement BO.")]
		public static EncorePrincipal GetCurrentUser()
        {
            // Unlike GetCurrentUserId, the as-cast returns null when the current principal is not
            // an EncorePrincipal.
            return Thread.CurrentPrincipal as EncorePrincipal;
        }

        ///<summary>
        /// Creates a user with the following parameters. This method is not wise to use for general purpose users
        /// as roles may be set incorrectly.  Use this method only with caution.
        /// </summary>
        public void AddUser(Person clinician, ref UserPersonProfile clinicianUser, string password, List<EncoreRoleType> userRoles, bool active, string externalID)
        {
            // The ref parameter lets the data layer replace the caller's profile reference. Roles
            // and the active flag are applied exactly as given, with none of the validation that
            // CreateUser performs.
            this.iuda.AddUser(clinician, ref clinicianUser, password, userRoles, active, externalID);
        }

        /// <summary>
        /// Given an ideal Username, produce an available username.
        /// </summary>
        /// <param name="username"></param>
        /// <returns></returns>
        public string GetUniqueUsername(string username)
        {
            // How the available name is found is left entirely to the data layer.
            // CreateCompanyAdminUsername is a separate facade-side path that uses its own counter
            // loop.
            return this.iuda.GetUniqueUsername(username);   
        }
        #endregion Utility methods
    }
}
