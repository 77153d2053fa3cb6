/*
 * Tests UserManagement, reached as Users from JobTest: creating, updating, deleting and finding
 * users, password rules and history, roles, external ids, office moves, preferences and the
 * signed-in principal. Store, also from JobTest, reads back what the calls left behind, such as
 * password expiry, audit rows and entity settings, and seeds patients, companies and offices.
 * SignIn sets Thread.CurrentPrincipal, and several outcomes depend on it: audit rows record the
 * signed-in user as auditor, and a password set by anyone other than its owner is stored expired.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Encore.Auditor;
using Encore.DataContainers;
using Encore.DataContainers.BusinessUnits;
using Encore.DataContainers.Entity;
using Encore.DataContainers.People;
using Encore.DataContainers.Security;
using Encore.DataContainers.Settings;
using Encore.Security;
using Encore.Validation;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Xunit;

namespace Encore.BL.Security.Tests
{
    public class UserManagementTests : JobTest
    {
        [Fact]
        public void CreateUserAndSettingsStoresTheUserWithAnExpiredPassword()
        {
            Assert.True(Users.CreateUserAndSettings(NewProfile("ajones", ClinicId, EncoreRoleType.Therapist), Password, false).IsValid);

            UserPersonProfile stored = Users.GetUserByName("ajones");
            // The test expects NewProfile names to be F and L followed by the username, and the
            // ClinicId office to belong to CompanyId.
            Assert.Equal(("Fajones", "Lajones", CompanyId), (stored.WhoAmI.FirstName, stored.WhoAmI.LastName, stored.WhoAmI.PersonsOffice.ParentCompany.Id));
            Assert.Equal(new[] { EncoreRoleType.Therapist }, Users.GetUserRolesAsTypes("ajones"));
            // A password set when the user is created starts out expired.
            Assert.True(Store.IsPasswordExpired("ajones"));
        }

        [Fact]
        public void CreateUserRefusesNoRoleATakenUsernameOrExternalIdAndAnUnknownOffice()
        {
            Create("admin", ClinicId, EncoreRoleType.CompanyAdmin);
            // The company admin is signed in before the creates, so they are made on that admin's
            // behalf.
            SignIn("admin");
            UserPersonProfile first = NewProfile("ajones", ClinicId, EncoreRoleType.Therapist);
            first.ExternalId = "E1";
            Assert.True(Users.CreateUser(first, Password, false).IsValid);
            UserPersonProfile twin = NewProfile("bsmith", ClinicId, EncoreRoleType.Therapist);
            twin.ExternalId = "E1";

            // Each refused create returns exactly one message, and the listing at the end shows
            // that none of these calls left a user behind.
            Assert.Equal(new[] { "roleMembershipRequired" }, Messages(Users.CreateUser(NewProfile("cnone", ClinicId), Password, false)));
            // The username counts as taken even though the office and role differ.
            Assert.Equal(new[] { "errUserNameExists" }, Messages(Users.CreateUser(NewProfile("ajones", BillingId, EncoreRoleType.Reports), Password, false)));
            // The external id E1 is already used in this company, although the username is new.
            Assert.Equal(new[] { "errUserExternalIDExists" }, Messages(Users.CreateUser(twin, Password, false)));
            // Office 999 is not one the tests set up, so the create fails as a whole.
            Assert.Equal(new[] { "errUserCantCreate" }, Messages(Users.CreateUserAndSettings(NewProfile("dlost", 999, EncoreRoleType.Reports), Password, false)));
            Assert.Equal(new[] { "admin", "ajones" }, Users.GetAllEncoreUsers().Select(u => u.UserName));
        }

        [Fact]
        public void UpdateUserAndLockStoresTheChangesAndTheLock()
        {
            Create("admin", ClinicId, EncoreRoleType.CompanyAdmin);
            UserPersonProfile user = Create("ajones", ClinicId, EncoreRoleType.Therapist);
            SignIn("admin");
            user.WhoAmI.LastName = "Jones";
            user.WhoAmI.Roles.Add(new EncorePersonRole(EncoreRoleType.Reports));
            user.Locked = true;

            // The lock flag on the profile is stored in the same call as the new last name and the
            // added role.
            Assert.True(Users.UpdateUserAndLock(user, "ajones", null, false).IsValid);

            UserPersonProfile stored = Users.GetUserById(user.WhoAmI.Id);
            Assert.Equal(("Jones", true, true), (stored.WhoAmI.LastName, stored.WhoAmI.IsA(EncoreRoleType.Reports), stored.Locked));
        }

        [Fact]
        public void UpdateUserAuditsOfficeLockStatusAndRoleChangesBySignedInUser()
        {
            UserPersonProfile admin = Create("admin", ClinicId, EncoreRoleType.CompanyAdmin);
            UserPersonProfile user = Create("ajones", ClinicId, EncoreRoleType.Therapist, EncoreRoleType.Modem);
            SignIn("admin");
            // Only the office Id and parent company are filled in; the audit rows below show that
            // BillingId is what gets stored.
            user.WhoAmI.PersonsOffice = new Office { Id = BillingId, ParentCompany = user.WhoAmI.PersonsOffice.ParentCompany };
            user.Locked = true;
            user.Status = UserStatus.Inactive;
            // Removes Therapist, the first role given to Create, and keeps Modem.
            user.WhoAmI.Roles.RemoveAt(0);
            user.WhoAmI.Roles.Add(new EncorePersonRole(EncoreRoleType.Reports));

            Assert.True(Users.UpdateUser(user, "ajones", null, false).IsValid);

            // Each change gives one row, in a fixed order: office, lock, status, revoked role,
            // granted role. The office row holds the old office id and the role rows hold the
            // role's int value. The lock row and the Inactive status row, which is recorded as
            // RescindedLicenseAgreement, have empty details, hence the trailing spaces.
            Assert.Equal(new[] { "UserOfficeChanged " + ClinicId, "AdminLockedUser ", "RescindedLicenseAgreement ",
                    "RevokedUserRole " + (int)EncoreRoleType.Therapist, "GrantedUserRole " + (int)EncoreRoleType.Reports },
                Store.AuditRows.Select(a => a.Action + " " + a.Details));
            // Every row carries the user's company, the new office, the user's id and the
            // signed-in admin's id as auditor.
            Assert.All(Store.AuditRows, a => Assert.Equal((CompanyId, BillingId, user.WhoAmI.Id, admin.WhoAmI.Id),
                (a.CompanyId, a.OfficeId, a.UserId, a.AuditedByUserId)));
        }

        [Fact]
        public void UpdateUserStoresANewPasswordExpiredButNotTheSameOrOneInHistory()
        {
            Create("admin", ClinicId, EncoreRoleType.CompanyAdmin);
            UserPersonProfile user = Create("ajones", ClinicId, EncoreRoleType.Therapist);
            // The user changes their own password first, so Password and then pass789 become
            // earlier passwords.
            Assert.True(Users.ChangePassword("ajones", Password, "pass789", "pass789", false).IsValid);
            SignIn("admin");
            user.Password = "pass456";

            // Set by the signed-in admin, so the new password is stored expired. The replaced
            // pass789 joins the history, and exactly one UserChangePassword row is audited.
            Assert.True(Users.UpdateUser(user, "ajones", "pass456", false).IsValid);
            Assert.True(Store.IsPasswordExpired("ajones"));
            Assert.True(Users.IsPasswordInHistory("ajones", "pass789"));
            Assert.Equal(new[] { UserAction.UserChangePassword }, Store.AuditRows.Select(a => a.Action));

            // The password it has now: no change, so neither history nor audit.
            Assert.True(Users.UpdateUser(user, "ajones", "pass456", false).IsValid);
            Assert.False(Users.IsPasswordInHistory("ajones", "pass456"));
            Assert.Single(Store.AuditRows);

            user.Password = Password;
            // The starting password is still in history after two later changes.
            Assert.Equal(new[] { "errPasswordExistsInHistory" }, Messages(Users.UpdateUser(user, "ajones", Password, false)));

            // Renamed with a new password: expired under the new name.
            user.Username = "ajones2";
            user.Password = "pass654";
            // The old name goes in the second argument while the profile carries the new one.
            Assert.True(Users.UpdateUser(user, "ajones", "pass654", false).IsValid);
            Assert.True(Store.IsPasswordExpired("ajones2"));

            // A user who sets their own new password keeps it unexpired.
            SignIn("ajones2");
            user.Password = "pass321";
            // SignIn as ajones2 works only because the rename was stored.
            Assert.True(Users.UpdateUser(user, "ajones2", "pass321", false).IsValid);
            Assert.False(Store.IsPasswordExpired("ajones2"));
        }

        [Fact]
        public void UpdateUserRefusesToInactivateAUserWithAssignedPatients()
        {
            UserPersonProfile user = Create("ajones", ClinicId, EncoreRoleType.Therapist);
            // Store records patient 77 as assigned to this user.
            Store.AssignPatient(77, user.WhoAmI.Id);
            user.Status = UserStatus.Inactive;

            Assert.True(Users.HasAssignedPatients("ajones"));
            // The refusal stops the whole update, so the stored status stays Active.
            Assert.Equal(new[] { "errUserCantInactivate" }, Messages(Users.UpdateUser(user, "ajones", null, false)));
            Assert.Equal(UserStatus.Active, Users.GetUserByName("ajones").Status);
        }

        [Fact]
        public void UpdateUserAndSettingsSavesBothOrRollsBackBoth()
        {
            UserPersonProfile user = Create("ajones", ClinicId, EncoreRoleType.Therapist);
            SignIn("ajones");
            EntitySettings settings = new EntitySettings { EntityId = user.WhoAmI.Id };
            // An empty setting value is what makes the first save fail.
            settings.Settings["theme"] = "";
            user.WhoAmI.LastName = "Jones";

            // The refusal rolls back both parts: the name change is not stored, and the user has
            // no settings at all.
            Assert.Equal(new[] { "settingValueRqd" }, Messages(Users.UpdateUserAndSettings(user, "ajones", null, settings, false)));
            Assert.Equal("Lajones", Users.GetUserByName("ajones").WhoAmI.LastName);
            Assert.Null(Store.GetEntitySettings(user.WhoAmI.Id));

            settings.Settings["theme"] = "dark";
            Assert.True(Users.UpdateUserAndSettings(user, "ajones", null, settings, false).IsValid);
            Assert.Equal("Jones", Users.GetUserByName("ajones").WhoAmI.LastName);
            Assert.Equal("dark", Store.GetEntitySettings(user.WhoAmI.Id)["theme"]);
        }

        [Fact]
        public void DeleteUserRemovesTheUser()
        {
            Create("ajones", ClinicId, EncoreRoleType.Therapist);

            Users.DeleteUser("ajones");

            // Once the user is deleted, the name no longer resolves to an identity.
            Assert.Null(Users.LookupIdentity("ajones"));
        }

        [Fact]
        public void LookUpsFindUsersByIdNameOfficeRoleAndStatus()
        {
            UserPersonProfile admin = Create("admin", ClinicId, EncoreRoleType.Administrator, EncoreRoleType.Modem);
            UserPersonProfile therapist = Create("ajones", ClinicId, EncoreRoleType.Therapist);
            Create("csys", ClinicId, EncoreRoleType.SystemAdministrator);
            UserPersonProfile physician = NewProfile("drno", BillingId, EncoreRoleType.Physician);
            physician.Status = UserStatus.Inactive;
            Assert.True(Users.CreateUser(physician, Password, false).IsValid);

            Assert.Equal("ajones", Users.GetUserById(therapist.WhoAmI.Id).Username);
            Assert.Equal(admin.WhoAmI.Id, Users.LookupIdentity("admin").UserId);
            IList<UserBrief> briefs = Users.GetAllEncoreUsers();
            // The first brief is admin. Administrator counts as the admin role, having no clinical
            // role gives NA, and Modem appears only as a flag.
            Assert.Equal((EncoreRoleType.Administrator, EncoreRoleType.NA, true, ClinicId),
                (briefs[0].AdminRole, briefs[0].ClinicalRole, briefs[0].HasModemRole, briefs[0].OfficeId));
            // The fourth brief, drno, is Inactive and is reported with IsDeleted set.
            Assert.Equal((EncoreRoleType.Physician, true), (briefs[3].ClinicalRole, briefs[3].IsDeleted));
            Assert.Equal(new[] { "ajones" }, Users.GetUserBriefsByOfficeAndRole(ClinicId, EncoreRoleType.Therapist).Select(b => b.UserName));
            // csys holds SystemAdministrator in this office, yet it is not returned for that role.
            Assert.Empty(Users.GetUserBriefsByOfficeAndRole(ClinicId, EncoreRoleType.SystemAdministrator));
            Assert.Empty(Users.GetUsersByRole(EncoreRoleType.Physician, UserStatus.Active));
            Assert.Single(Users.GetUsersByRole(EncoreRoleType.Physician, UserStatus.All));
            // Office type and status filters combine: drno is an Inactive physician in the billing
            // office, and no Provider office holds a physician.
            Assert.Single(Users.GetUsersByRole(EncoreRoleType.Physician, OfficeTypes.BillingOffice, UserStatus.Inactive));
            Assert.Empty(Users.GetUsersByRole(EncoreRoleType.Physician, OfficeTypes.Provider, UserStatus.All));
            Assert.Equal(new[] { EncoreRoleType.Administrator, EncoreRoleType.Modem }, Users.GetUserRolesAsTypes("admin"));
        }

        [Theory]
        [InlineData(UserSearchOptions.Username, "AJO")]
        [InlineData(UserSearchOptions.ShipToNumber, "100")]
        [InlineData(UserSearchOptions.PostalCode, "554")]
        [InlineData(UserSearchOptions.Office, "northside c")]
        [InlineData(UserSearchOptions.LastName, "Lajo")]
        [InlineData(UserSearchOptions.FirstName, "fajo")]
        [InlineData(UserSearchOptions.Company, "North")]
        public void SearchUsersFindsByEachOption(UserSearchOptions option, string searchValue)
        {
            // Each search value is a fragment, in any letter case, of a field belonging to ajones,
            // his clinic or his company. bsmith is in a separate company and office whose numbers
            // 2002 and 66602 do not contain these fragments, so only ajones should come back.
            Create("ajones", ClinicId, EncoreRoleType.Therapist);
            int lakeview = Store.AddCompany("Lakeview Care");
            Create("bsmith", Store.AddOffice(lakeview, "Lakeview Billing", OfficeTypes.BillingOffice, "2002", "66602"), EncoreRoleType.Reports);

            Assert.Equal(new[] { "ajones" }, Users.SearchUsers(option, searchValue).Select(u => u.Username));
        }

        [Fact]
        public void OfficeUserGridPagesTheUsersOfTheViewWithoutSupportRoles()
        {
            Create("ajones", ClinicId, EncoreRoleType.Therapist);
            Create("bsmith", ClinicId, EncoreRoleType.Supervisor);
            Create("csys", ClinicId, EncoreRoleType.ProductSupport);
            UserPersonProfile inactive = NewProfile("dold", ClinicId, EncoreRoleType.Therapist);
            inactive.Status = UserStatus.Inactive;
            Assert.True(Users.CreateUser(inactive, Password, false).IsValid);
            int results;

            // The support user and the inactive user are left out of the Active view, so two users
            // remain. The page holds one row, so page size is 1 and page 2 holds only bsmith.
            List<UserSearchResult> page = Users.GetUsersSearchResultsByOffice(ClinicId, 2, 1, GridView.Active, out results);

            Assert.Equal(2, results);
            Assert.Equal("bsmith", Assert.Single(page).UserName);
        }

        [Fact]
        public void AssignableRolesFollowTheCreatorTheOfficeTypeAndTheClinicalAssistantSwitch()
        {
            // EncorePersonRole lets a Supervisor create ClinicalAssist, yet Users leaves it out
            // until the switch below is set. A CompanyAdmin gets it either way.
            Assert.DoesNotContain(EncoreRoleType.ClinicalAssist, Users.GetAllRolesAllowedToBeAssigned(EncoreRoleType.Supervisor));
            Assert.Contains(EncoreRoleType.ClinicalAssist, Users.GetAllRolesAllowedToBeAssigned(EncoreRoleType.CompanyAdmin));
            // A Provider office also drops Physician from the Supervisor's list.
            Assert.Equal(new[] { EncoreRoleType.Supervisor, EncoreRoleType.Therapist, EncoreRoleType.Reports, EncoreRoleType.Modem },
                Users.GetAllRolesAllowedToBeAssigned(EncoreRoleType.Supervisor, OfficeTypes.Provider));

            // AppContext switches are process-wide, so this one stays set for anything that runs
            // later in the same process.
            AppContext.SetSwitch("AllowClinicalAssistant", true);

            Assert.Contains(EncoreRoleType.ClinicalAssist, Users.GetAllRolesAllowedToBeAssigned(EncoreRoleType.Supervisor));
            Assert.Contains(EncoreRoleType.ClinicalAssist, Users.GetAllRolesAllowedToBeAssigned(EncoreRoleType.Administrator, OfficeTypes.Provider));
            Assert.Equal(Office.GetAllowedRoleTypes(OfficeTypes.BillingOffice), Users.GetAllRoles(OfficeTypes.BillingOffice));
            // GetRoles gives the names of the roles that GetAllRoles lists for Undefined, in the
            // same order.
            Assert.Equal(Users.GetAllRoles(OfficeTypes.Undefined).Select(r => r.ToString()), Users.GetRoles());
        }

        [Fact]
        public void ChangePasswordNeedsTheOldPasswordAndANewOneOutsideHistory()
        {
            Create("ajones", ClinicId, EncoreRoleType.Therapist);

            Assert.Equal(new[] { "errInvalidOldPassword" }, Messages(Users.ChangePassword("ajones", "wrong1", "pass456", "pass456", false)));
            Assert.True(Users.ChangePassword("ajones", Password, "pass456", "pass456", false).IsValid);
            // The user changed their own password, so it is not expired.
            Assert.False(Store.IsPasswordExpired("ajones"));
            Assert.Equal(new[] { "errPasswordExistsInHistory" }, Messages(Users.ChangePassword("ajones", "pass456", Password, Password, false)));
            // The last argument turns on the enhanced rules, which New#pass9 satisfies.
            Assert.True(Users.ChangePassword("ajones", "pass456", "New#pass9", "New#pass9", true).IsValid);
        }

        [Fact]
        public void ResetPasswordStoresAnEnhancedRandomPasswordExpired()
        {
            Create("ajones", ClinicId, EncoreRoleType.Therapist);
            Users.ChangePassword("ajones", Password, "pass456", "pass456", false);

            // The reset returns the new plain password, which is stored expired and still works as
            // the old password for a change under the enhanced rules.
            string password = Users.ResetPassword("ajones");

            Assert.True(Store.IsPasswordExpired("ajones"));
            Assert.True(Users.ChangePassword("ajones", password, "New#pass9", "New#pass9", true).IsValid);
        }

        [Fact]
        public void RandomPasswordsAlwaysPassTheStandardFormat()
        {
            // One in about five thousand draws would lack a letter if nothing ensured one.
            for (int i = 0; i < 20000; i++)
            {
                ValidationResults results = new ValidationResults();
                new PasswordFormatValidator().Validate(Users.CreateRandomPassword(), results);
                Assert.True(results.IsValid);
            }
        }

        [Fact]
        public void ExternalIdsAreUniquePerCompanyAndMapToTheUser()
        {
            UserPersonProfile admin = Create("admin", ClinicId, EncoreRoleType.CompanyAdmin);
            SignIn("admin");
            UserPersonProfile user = NewProfile("ajones", ClinicId, EncoreRoleType.Therapist);
            user.ExternalId = "E1";
            Assert.True(Users.CreateUser(user, Password, false).IsValid);
            Guid userGuid;
            int userId;
            string userName;

            // The user's guid, id and name come back through three out parameters.
            Users.GetUserMappingByExternalID("E1", CompanyId, out userGuid, out userId, out userName);

            Assert.Equal((Users.LookupIdentity("ajones").UserId, "ajones"), (userId, userName));
            Assert.NotEqual(Guid.Empty, userGuid);
            Assert.False(Users.IsUserExternalIDUnique("E1", CompanyId));
            // Uniqueness is per company: CompanyId + 100 has no user with E1.
            Assert.True(Users.IsUserExternalIDUnique("E1", CompanyId + 100));
            admin.ExternalId = "E1";
            // Giving another user in the same company an external id already in use refuses the
            // update.
            Assert.Equal(new[] { "errUserExternalIDExists" }, Messages(Users.UpdateUser(admin, "admin", null, false)));
        }

        [Fact]
        public void UpdateUsersOfficeMovesEveryUserOrNone()
        {
            UserPersonProfile first = Create("ajones", ClinicId, EncoreRoleType.Therapist);
            UserPersonProfile second = Create("bsmith", ClinicId, EncoreRoleType.Reports);

            // One unknown id, 999, makes the whole call return false.
            Assert.False(Users.UpdateUsersOffice(BillingId, new List<int> { first.WhoAmI.Id, 999 }));
            Assert.True(Users.UpdateUsersOffice(BillingId, new List<int> { first.WhoAmI.Id, second.WhoAmI.Id }));

            // After the call with only known ids succeeds, the second user is in the billing
            // office.
            Assert.Equal(BillingId, Users.GetUserById(second.WhoAmI.Id).WhoAmI.PersonsOffice.Id);
        }

        [Fact]
        public void PreferencesAreSavedForTheSignedInUserWithDefaultsUntilThen()
        {
            UserPersonProfile user = Create("ajones", ClinicId, EncoreRoleType.Therapist);
            SignIn("ajones");

            // Nothing has been saved yet for key 3, so the given default comes back.
            Assert.Equal("blue", Users.GetUserPreferenceValue(3, "blue"));
            Assert.True(Users.SaveUserPreference(3, "green"));

            // The value is saved for the signed-in user and can be read by key, from that user's
            // full map, or by giving the user id explicitly.
            Assert.Equal("green", Users.GetUserPreferenceValue(3));
            Assert.Equal("green", Users.GetUserPreferences()[3]);
            Assert.Equal("green", Users.GetUserPreferences(user.WhoAmI.Id)[3]);
        }

        [Fact]
        public void SignedInPrincipalCarriesTheUsersIdCompanyAndRoles()
        {
            UserPersonProfile user = Create("ajones", ClinicId, EncoreRoleType.Therapist);

            SignIn("ajones");

            // SignIn leaves an EncorePrincipal on the current thread, which this cast relies on.
            EncorePrincipal principal = (EncorePrincipal)Thread.CurrentPrincipal;
            Assert.True(principal.Identity.IsAuthenticated);
            Assert.Equal((true, false), (principal.IsInRole("Therapist"), principal.IsInRole("Administrator")));
            // The identity carries the company of the user's office.
            Assert.Equal(CompanyId, principal.EncoreIdentity.CompanyId);
            Assert.Equal(user.WhoAmI.Id, UserManagement.GetCurrentUserId());
        }
    }
}
