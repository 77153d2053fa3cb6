/*
 * Exercises UserFacade on users, offices and companies provided by JobTest through Create,
 * NewProfile, ClinicId, BillingId and CompanyId. The tests cover physician invitations and
 * records, physician authorization, creating, updating and deleting users, lookups, and username
 * generation. Each test builds its users, calls the facade, then reads the result back through the
 * facade. xUnit builds a new instance for every test, so each test gets its own Facade.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using Encore.DataContainers;
using Encore.DataContainers.BusinessUnits;
using Encore.DataContainers.Communications;
using Encore.DataContainers.People;
using Encore.DataContainers.Security;
using Encore.Exception;
using Xunit;

namespace Encore.BL.Security.Tests
{
    public class UserFacadeTests : JobTest
    {
        private readonly UserFacade Facade = UserFacade.Factory();

        /// <summary>
        /// Needs a profile that holds the Physician role. After creation, that role object on the
        /// profile carries the new physician's Id, which later tests pass to the physician lookups.
        /// </summary>
        private int CreatePhysicianRecord(UserPersonProfile profile)
        {
            Assert.True(Facade.CreatePhysicianFromProfile(profile));
            return ((Physician)profile.WhoAmI.GetPersonRole(EncoreRoleType.Physician)).Id;
        }

        [Fact]
        public void PhysicianInvitationsAreSentFromTheSendersOfficeAndConfirmed()
        {
            UserPersonProfile sender = Create("admin", BillingId, EncoreRoleType.Administrator);
            UserPersonProfile physician = Create("drno", BillingId, EncoreRoleType.Physician);
            PhysicianInvitation invitation = new PhysicianInvitation { InvitationGuid = Guid.NewGuid(),
                SendingUserId = sender.WhoAmI.Id, Email = "drno@example.org" };

            Facade.InsertPhysicianInvitation(invitation);
            // The invitation is inserted without a user and confirmed once the invited user is
            // known. OfficeId is never set here, so the stored BillingId must come from the
            // sender's office.
            invitation.UserId = physician.WhoAmI.Id;
            Facade.ConfirmPhysicianInvitation(invitation);

            PhysicianInvitation stored = Facade.GetPhysicianInvitation(invitation.InvitationGuid);
            Assert.Equal((BillingId, physician.WhoAmI.Id, "drno@example.org"), (stored.OfficeId, stored.UserId, stored.Email));
        }

        [Fact]
        public void PhysicianRecordsAreCreatedFromAndUpdatedWithTheProfile()
        {
            UserPersonProfile profile = Create("drno", BillingId, EncoreRoleType.Physician);
            int physicianId = CreatePhysicianRecord(profile);
            ((Physician)profile.WhoAmI.GetPersonRole(EncoreRoleType.Physician)).LastName = "Nolan";

            // The physician role on the profile was renamed in memory just above; this call is
            // what writes the change.
            Assert.True(Facade.UpdatePhysicianProfile("drno", profile));

            Assert.Equal("Nolan", Facade.GetPhysician(physicianId).LastName);
            // The lower-case fragment "nol" finds "Nolan", so the last-name filter matches part of
            // the name regardless of case.
            Assert.Equal(new[] { physicianId }, Facade.GetPhysiciansByFilter(PhysicianSearchType.LastName, "nol").Select(p => p.Id));
            // The physician sits in the billing office but is listed under CompanyId, so that
            // office belongs to the same company as the clinic.
            Assert.Equal(new[] { physicianId }, Facade.GetPhysicians(CompanyId).Select(p => p.Id));
        }

        [Fact]
        public void UsersAreAuthorizedForPhysiciansAndUnauthorized()
        {
            int physicianId = CreatePhysicianRecord(Create("drno", BillingId, EncoreRoleType.Physician));
            Create("ajones", ClinicId, EncoreRoleType.Therapist);

            // Authorization goes by username and a list of physician ids, and unauthorizing with
            // the same list empties it again.
            Facade.AuthorizePhysicians("ajones", new List<int> { physicianId });
            Assert.Equal(new[] { physicianId }, Facade.GetAuthorizedPhysicians("ajones").Select(p => p.Id));

            Facade.UnauthorizePhysicians("ajones", new List<int> { physicianId });
            Assert.Empty(Facade.GetAuthorizedPhysicians("ajones"));
        }

        [Fact]
        public void FacadeCreatesUpdatesAndDeletesUsers()
        {
            Assert.True(Facade.CreateUser(NewProfile("ajones", ClinicId, EncoreRoleType.Therapist), Password).IsValid);
            UserPersonProfile user = Facade.GetProfile("ajones");
            user.WhoAmI.LastName = "Jones";

            // A null third argument updates the profile without setting a new password.
            Assert.True(Facade.UpdateUser(user, "ajones", null).IsValid);
            Assert.Equal("Jones", Facade.GetPersonByUserId(user.WhoAmI.Id).LastName);

            Facade.DeleteUser("ajones");
            Assert.False(Facade.UserExists("ajones"));
        }

        [Fact]
        public void FacadeRefusesToRemoveTheLastActiveCompanyAdmin()
        {
            UserPersonProfile admin = Create("admin", ClinicId, EncoreRoleType.CompanyAdmin);
            // Only the in-memory profile changes: the sole CompanyAdmin becomes an Administrator.
            // The refused update stores nothing, so the same profile is retried once a second
            // CompanyAdmin exists.
            admin.WhoAmI.Roles.Clear();
            admin.WhoAmI.Roles.Add(new EncorePersonRole(EncoreRoleType.Administrator));

            Assert.Equal(new[] { "errCantRemoveLastCoAdmin" }, Messages(Facade.UpdateUser(admin, "admin", null)));

            Create("second", ClinicId, EncoreRoleType.CompanyAdmin);
            Assert.True(Facade.UpdateUser(admin, "admin", null).IsValid);
        }

        [Fact]
        public void FacadeLooksUpUsersAndClinicians()
        {
            Create("admin", ClinicId, EncoreRoleType.Administrator);
            UserPersonProfile therapist = Create("ajones", ClinicId, EncoreRoleType.Therapist);
            UserPersonProfile physician = NewProfile("bsmith", BillingId, EncoreRoleType.Physician);
            physician.Status = UserStatus.Inactive;
            // Created through Users instead of Create so that the profile can be made Inactive
            // before it is stored.
            Assert.True(Users.CreateUser(physician, Password, false).IsValid);
            int pageCount;

            // Unspecified does not filter by status, so the inactive physician is counted among
            // the three users.
            Assert.Equal(3, Facade.GetAllUsers(UserStatus.Unspecified).Count);
            Assert.Equal(new[] { "admin", "ajones" }, Facade.GetUsersByStatus(UserStatus.Active));
            Assert.Equal(therapist.WhoAmI.Id, Facade.LookupIdentity("ajones").UserId);
            Assert.True(Facade.GetUser(new GenericIdentity("ajones", "Forms")).IsInRole("Therapist"));
            Assert.Throws<SecurityException>(() => Facade.GetUser(new GenericIdentity("nobody")));
            Assert.Equal("ajones", Facade.GetProfile(therapist.WhoAmI.Id).Username);
            Assert.Equal(CompanyId, Facade.GetCompanyIDByUsername("ajones"));
            // The role can also be given as a lower-case name string.
            Assert.Single(Facade.GetUsersByRole("physician", UserStatus.Unspecified));
            Assert.Empty(Facade.GetUsersByRole(EncoreRoleType.Physician, UserStatus.Active));
            Assert.Single(Facade.GetUsersByRole(EncoreRoleType.Physician, OfficeTypes.BillingOffice, UserStatus.Inactive));
            // An empty filter finds the two clinicians but not the administrator. Sorted by last
            // name descending, "Lbsmith" comes before "Lajones", and two rows fit on one page of
            // five.
            Assert.Equal(new[] { "bsmith", "ajones" },
                Facade.GetClinicianSearchResults("", 1, 5, "LastName", "DESC", out pageCount).Select(c => c.Username));
            Assert.Equal(1, pageCount);
            // A user who is not a clinician gets 0 instead of an id.
            Assert.Equal((therapist.WhoAmI.Id, 0), (Facade.GetClinicianIDByUser("ajones"), Facade.GetClinicianIDByUser("admin")));
        }

        [Fact]
        public void UsernamesAreMadeUniqueAndAddUserStoresTheClinician()
        {
            // Only "Northside", the "T" of "Therapy" and the "Admin" suffix remain. The leading
            // space, the hyphen, the comma and "Inc." are all gone.
            Assert.Equal("NorthsideTAdmin", Facade.CreateCompanyAdminUsername(" North-side Therapy, Inc."));
            UserPersonProfile user = new UserPersonProfile { Username = "NorthsideTAdmin" };

            // The username comes from the profile passed by ref, which AddUser fills with the
            // external id, an Active status and the given roles. The person comes from another
            // profile.
            Facade.AddUser(NewProfile("x", ClinicId).WhoAmI, ref user, Password, new List<EncoreRoleType> { EncoreRoleType.Therapist }, true, "E7");

            Assert.Equal(("E7", UserStatus.Active, true), (user.ExternalId, user.Status, user.WhoAmI.IsA(EncoreRoleType.Therapist)));
            // With NorthsideTAdmin now taken, both calls return the name with 1 appended.
            Assert.Equal("NorthsideTAdmin1", Facade.CreateCompanyAdminUsername("Northside Therapy"));
            Assert.Equal("NorthsideTAdmin1", Facade.GetUniqueUsername("NorthsideTAdmin"));
        }
    }
}
