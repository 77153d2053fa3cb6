// Stand-in for the SQL Server user data access (SQL Server can't be had here): reads and writes the
// in-memory store, building new objects on each read as rows read from a database would be.
using System;
using System.Collections.Generic;
using System.Linq;
using Encore.DAL.Interface;
using Encore.DAL.Interface.ProductSupport;
using Encore.DataContainers;
using Encore.DataContainers.BusinessUnits;
using Encore.DataContainers.Communications;
using Encore.DataContainers.Entity;
using Encore.DataContainers.People;
using Encore.DataContainers.Security;
using Encore.Exception;
using Encore.Security;

namespace Encore.DAL.InMemory
{
    /// <summary>
    /// The user data access, registered as "UserDataAccess"; also the product support searches.
    /// </summary>
    public class UserDataAccess : IUserDataAccess, IProductSupportUserDataAccess
    {
        private static readonly EncoreRoleType[] clinicianRoles = { EncoreRoleType.Therapist, EncoreRoleType.ClinicalAssist, EncoreRoleType.Physician };
        private readonly InMemoryStore store;

        /// <summary>Creates the data access over the store.</summary>
        public UserDataAccess(InMemoryStore store)
        {
            this.store = store;
        }

        private Tables Data
        {
            get { return store.Data; }
        }

        #region Physicians

        public void InsertPhysicianInvitation(PhysicianInvitation physicianInvitation)
        {
            UserRow sender = Data.Users.Find(u => u.Id == physicianInvitation.SendingUserId);
            if (sender == null)
            {
                throw new DataAccessException("Unknown sending user " + physicianInvitation.SendingUserId, null);
            }
            physicianInvitation.OfficeId = sender.OfficeId;
            Data.Invitations.Add(new InvitationRow(physicianInvitation.InvitationGuid, sender.Id, sender.OfficeId,
                physicianInvitation.Email, physicianInvitation.UserId));
        }

        public PhysicianInvitation GetPhysicianInvitation(Guid invitationGuid)
        {
            InvitationRow row = Data.Invitations.Find(i => i.InvitationGuid == invitationGuid);
            return row == null ? null : new PhysicianInvitation { InvitationGuid = row.InvitationGuid,
                SendingUserId = row.SendingUserId, OfficeId = row.OfficeId, Email = row.Email, UserId = row.UserId };
        }

        public bool ConfirmPhysicianInvitation(PhysicianInvitation physicianInvitation)
        {
            int index = Data.Invitations.FindIndex(i => i.InvitationGuid == physicianInvitation.InvitationGuid);
            if (index < 0 || !Data.Users.Exists(u => u.Id == physicianInvitation.UserId))
            {
                return false;
            }
            Data.Invitations[index] = Data.Invitations[index] with { UserId = physicianInvitation.UserId };
            return true;
        }

        public bool CreatePhysicianFromProfile(UserPersonProfile profile)
        {
            Physician physician = profile.WhoAmI.GetPersonRole(EncoreRoleType.Physician) as Physician;
            OfficeRow office = OfficeOf(profile.WhoAmI);
            if (physician == null || office == null)
            {
                return false;
            }
            physician.Id = store.NextId();
            Data.Physicians.Add(new PhysicianRow(physician.Id, office.CompanyId, physician.FirstName, physician.LastName));
            UserRow user = store.FindUser(profile.Username);
            if (user != null)
            {
                store.Replace(user, user with { PhysicianId = physician.Id });
            }
            return true;
        }

        public bool UpdatePhysicianFromProfile(string oldUserName, UserPersonProfile profile)
        {
            UserRow user = store.FindUser(oldUserName);
            Physician physician = profile.WhoAmI.GetPersonRole(EncoreRoleType.Physician) as Physician;
            int index = user == null ? -1 : Data.Physicians.FindIndex(p => p.Id == user.PhysicianId);
            if (index < 0 || physician == null)
            {
                return false;
            }
            Data.Physicians[index] = Data.Physicians[index] with { FirstName = physician.FirstName, LastName = physician.LastName };
            return true;
        }

        public IList<Physician> GetAuthorizedPhysicians(string username)
        {
            return Data.Authorizations.Where(a => string.Equals(a.Username, username, StringComparison.OrdinalIgnoreCase))
                .Select(a => GetPhysician(a.PhysicianId)).ToList();
        }

        public void AuthorizePhysician(string username, int physicianId, bool authorize)
        {
            Data.Authorizations.RemoveAll(a => a.PhysicianId == physicianId && string.Equals(a.Username, username, StringComparison.OrdinalIgnoreCase));
            if (authorize)
            {
                Data.Authorizations.Add((store.RequireUser(username).Username, physicianId));
            }
        }

        public Physician GetPhysician(int physicianId)
        {
            PhysicianRow row = Data.Physicians.Find(p => p.Id == physicianId);
            return row == null ? null : new Physician { Id = row.Id, FirstName = row.FirstName, LastName = row.LastName };
        }

        public IList<Physician> GetPhysiciansByFilter(PhysicianSearchType searchType, string searchText)
        {
            return Data.Physicians.Where(p => StartsWith(p.LastName, searchText)).Select(p => GetPhysician(p.Id)).ToList();
        }

        public List<Physician> GetPhysicians(int companyId)
        {
            return Data.Physicians.Where(p => p.CompanyId == companyId).Select(p => GetPhysician(p.Id)).ToList();
        }

        #endregion

        #region Users

        public bool CreateUserPerson(UserPersonProfile profile, int passwordExpiration)
        {
            if (store.FindUser(profile.Username) != null || OfficeOf(profile.WhoAmI) == null)
            {
                return false;
            }
            UserRow user = NewUser(profile.Username, profile.Password, profile.WhoAmI) with
            {
                Expired = passwordExpiration == -1,
                Status = StoredStatus(profile.Status),
                Locked = profile.Locked,
                ExternalId = profile.ExternalId
            };
            Data.Users.Add(user);
            profile.WhoAmI.Id = user.Id;
            return true;
        }

        public void AddUser(Person clinician, ref UserPersonProfile clinicianUser, string password, List<EncoreRoleType> userRoles, bool active, string externalID)
        {
            if (store.FindUser(clinicianUser.Username) != null || OfficeOf(clinician) == null)
            {
                throw new DataAccessException("Can't add user " + clinicianUser.Username, null);
            }
            UserRow user = NewUser(clinicianUser.Username, password, clinician) with
            {
                Roles = new List<EncoreRoleType>(userRoles),
                Status = active ? UserStatus.Active : UserStatus.Inactive,
                ExternalId = externalID
            };
            Data.Users.Add(user);
            clinicianUser = ToProfile(user);
        }

        public bool UpdateUserPerson(string originalUsername, UserPersonProfile profile, bool isNewPassword, byte[] newPasswordHash)
        {
            UserRow user = store.FindUser(originalUsername);
            UserRow namesake = store.FindUser(profile.Username);
            if (user == null || (namesake != null && namesake.Id != user.Id) || OfficeOf(profile.WhoAmI) == null)
            {
                return false;
            }
            UserRow updated = WithPerson(user, profile.WhoAmI) with
            {
                Username = profile.Username,
                Status = StoredStatus(profile.Status),
                ExternalId = profile.ExternalId
            };
            store.Replace(user, isNewPassword && newPasswordHash != null ? InMemoryStore.WithPassword(updated, newPasswordHash) : updated);
            return true;
        }

        public void DeleteUser(string username)
        {
            UserRow user = store.FindUser(username);
            if (user != null)
            {
                Data.Users.Remove(user);
                Data.Authorizations.RemoveAll(a => a.Username == user.Username);
            }
        }

        public IList<UserPersonProfile> GetAllUsers(UserStatus userStatus)
        {
            return Data.Users.Where(u => HasStatus(u, userStatus)).Select(ToProfile).ToList();
        }

        public IList<string> GetUsersByStatus(UserStatus userStatus)
        {
            return Data.Users.Where(u => HasStatus(u, userStatus)).Select(u => u.Username).ToList();
        }

        public EncoreIdentity GetIdentity(string username)
        {
            UserRow user = store.FindUser(username);
            return user == null ? null : new EncoreIdentity { Name = user.Username, UserId = user.Id,
                CompanyId = Office(user.OfficeId).CompanyId, UserPreferences = GetUserPreferences(user.Id) };
        }

        public UserPersonProfile GetProfile(string username)
        {
            UserRow user = store.FindUser(username);
            return user == null ? null : ToProfile(user);
        }

        public UserPersonProfile GetProfile(int userId)
        {
            UserRow user = Data.Users.Find(u => u.Id == userId);
            return user == null ? null : ToProfile(user);
        }

        public Person GetPersonByUserId(int userId)
        {
            UserPersonProfile profile = GetProfile(userId);
            return profile == null ? null : profile.WhoAmI;
        }

        public bool HasAssignedPatients(string username)
        {
            UserRow user = store.FindUser(username);
            return user != null && Data.PatientAssignments.Exists(a => a.UserId == user.Id);
        }

        public int GetCompanyIDByUsername(string username)
        {
            UserRow user = store.FindUser(username);
            return user == null ? 0 : Office(user.OfficeId).CompanyId;
        }

        public IList<UserPersonProfile> GetUsersByRole(EncoreRoleType roleType)
        {
            return Data.Users.Where(u => u.Roles.Contains(roleType)).Select(ToProfile).ToList();
        }

        public IList<UserPersonProfile> GetUsersByOfficeAndRole(int officeId, EncoreRoleType roleType)
        {
            return Data.Users.Where(u => u.OfficeId == officeId && u.Roles.Contains(roleType)).Select(ToProfile).ToList();
        }

        public IList<EncoreRoleType> GetUserRoles(string username)
        {
            UserRow user = store.FindUser(username);
            return user == null ? new List<EncoreRoleType>() : new List<EncoreRoleType>(user.Roles);
        }

        public bool UserExists(string username)
        {
            return store.FindUser(username) != null;
        }

        public byte[] GetPasswordHash(string username)
        {
            UserRow user = store.FindUser(username);
            return user == null ? null : (byte[])user.PasswordHash.Clone();
        }

        public bool IsPasswordInHistory(string username, byte[] passwordHash)
        {
            UserRow user = store.FindUser(username);
            return user != null && user.History.Any(h => h.SequenceEqual(passwordHash));
        }

        public int GetClinicianIDByUser(string username)
        {
            UserRow user = store.FindUser(username);
            return user != null && IsClinician(user) ? user.Id : 0;
        }

        public IList<ClinicianSearchResult> GetClinicianSearchResults(string filterValue, int page, int resultsPerPage, string orderBy, string sortOrder, out int pageCount)
        {
            Func<UserRow, string> key = u => u.LastName;
            if (orderBy == "FirstName")
            {
                key = u => u.FirstName;
            }
            else if (orderBy == "Username")
            {
                key = u => u.Username;
            }
            IEnumerable<UserRow> found = Data.Users.Where(u => IsClinician(u)
                && (StartsWith(u.FirstName, filterValue) || StartsWith(u.LastName, filterValue) || StartsWith(u.Username, filterValue)));
            List<UserRow> ordered = (string.Equals(sortOrder, "DESC", StringComparison.OrdinalIgnoreCase)
                ? found.OrderByDescending(key, StringComparer.OrdinalIgnoreCase)
                : found.OrderBy(key, StringComparer.OrdinalIgnoreCase)).ToList();
            pageCount = (ordered.Count + resultsPerPage - 1) / resultsPerPage;
            return Page(ordered, page, resultsPerPage).Select(u => new ClinicianSearchResult { ClinicianId = u.Id,
                Username = u.Username, FirstName = u.FirstName, LastName = u.LastName }).ToList();
        }

        public List<UserSearchResult> GetUsersSearchResultsByOffice(int officeId, List<EncoreRoleType> rolesToExclude, int page, int pageSize, GridView view, out int results)
        {
            List<UserRow> found = Data.Users.Where(u => u.OfficeId == officeId && !u.Roles.Any(rolesToExclude.Contains)
                    && (view == GridView.All || u.Status == (view == GridView.Active ? UserStatus.Active : UserStatus.Inactive)))
                .OrderBy(u => u.LastName, StringComparer.OrdinalIgnoreCase).ThenBy(u => u.FirstName, StringComparer.OrdinalIgnoreCase).ToList();
            results = found.Count;
            return Page(found, page, pageSize).Select(u => new UserSearchResult { UserId = u.Id, UserName = u.Username,
                FirstName = u.FirstName, LastName = u.LastName }).ToList();
        }

        public string GetUniqueUsername(string username)
        {
            string candidate = username;
            for (int i = 1; UserExists(candidate); i++)
            {
                candidate = username + i;
            }
            return candidate;
        }

        public bool IsUserExternalIDUnique(string externalId, int companyId)
        {
            return FindByExternalId(externalId, companyId) == null;
        }

        public void GetUserMappingByExternalID(string externalId, int companyId, out Guid userGuid, out int userId, out string userName)
        {
            UserRow user = FindByExternalId(externalId, companyId);
            userGuid = user == null ? Guid.Empty : user.Guid;
            userId = user == null ? 0 : user.Id;
            userName = user == null ? null : user.Username;
        }

        public bool UpdateUsersOffice(int newOfficeId, List<int> userIds)
        {
            if (Office(newOfficeId) == null || !userIds.All(id => Data.Users.Exists(u => u.Id == id)))
            {
                return false;
            }
            foreach (UserRow user in Data.Users.Where(u => userIds.Contains(u.Id)).ToList())
            {
                store.Replace(user, user with { OfficeId = newOfficeId });
            }
            return true;
        }

        public IDictionary<int, object> GetUserPreferences(int userId)
        {
            return Data.Preferences.Where(p => p.Key.UserId == userId).ToDictionary(p => p.Key.Preference, p => p.Value);
        }

        public void UpdateUserPreference(int userId, int userPreference, object preferenceValue)
        {
            Data.Preferences[(userId, userPreference)] = preferenceValue;
        }

        #endregion

        #region Product support searches

        public IList<UserPersonProfile> SearchUsersByUserName(string searchValue)
        {
            return Search(searchValue, u => u.Username);
        }

        public IList<UserPersonProfile> SearchUsersByShipToNumber(string searchValue)
        {
            return Search(searchValue, u => Office(u.OfficeId).ShipToNumber);
        }

        public IList<UserPersonProfile> SearchUsersByPostalCode(string searchValue)
        {
            return Search(searchValue, u => Office(u.OfficeId).PostalCode);
        }

        public IList<UserPersonProfile> SearchUsersByOffice(string searchValue)
        {
            return Search(searchValue, u => Office(u.OfficeId).Name);
        }

        public IList<UserPersonProfile> SearchUsersByLastName(string searchValue)
        {
            return Search(searchValue, u => u.LastName);
        }

        public IList<UserPersonProfile> SearchUsersByFirstName(string searchValue)
        {
            return Search(searchValue, u => u.FirstName);
        }

        public IList<UserPersonProfile> SearchUsersByCompany(string searchValue)
        {
            return Search(searchValue, u => Data.Companies.Find(c => c.Id == Office(u.OfficeId).CompanyId).Name);
        }

        #endregion

        #region Rows and containers

        private IList<UserPersonProfile> Search(string searchValue, Func<UserRow, string> field)
        {
            return Data.Users.Where(u => StartsWith(field(u), searchValue)).Select(ToProfile).ToList();
        }

        private static bool StartsWith(string value, string text)
        {
            return string.IsNullOrEmpty(text) || (value ?? string.Empty).StartsWith(text, StringComparison.OrdinalIgnoreCase);
        }

        private static IEnumerable<T> Page<T>(List<T> rows, int page, int pageSize)
        {
            return rows.Skip((page - 1) * pageSize).Take(pageSize);
        }

        private static bool HasStatus(UserRow user, UserStatus status)
        {
            return status == UserStatus.Unspecified || status == UserStatus.All || user.Status == status;
        }

        // The store knows active and inactive users only.
        private static UserStatus StoredStatus(UserStatus status)
        {
            return status == UserStatus.Inactive ? UserStatus.Inactive : UserStatus.Active;
        }

        private static bool IsClinician(UserRow user)
        {
            return user.Roles.Any(clinicianRoles.Contains);
        }

        private UserRow FindByExternalId(string externalId, int companyId)
        {
            return Data.Users.Find(u => u.ExternalId == externalId && Office(u.OfficeId).CompanyId == companyId);
        }

        private OfficeRow Office(int officeId)
        {
            return Data.Offices.Find(o => o.Id == officeId);
        }

        private OfficeRow OfficeOf(Person person)
        {
            return person.PersonsOffice == null ? null : Office(person.PersonsOffice.Id);
        }

        private UserRow NewUser(string username, string password, Person person)
        {
            UserRow user = new UserRow { Id = store.NextId(), Guid = Guid.NewGuid(), Username = username,
                PasswordHash = InMemoryStore.Hash(password), History = new List<byte[]>() };
            return WithPerson(user, person);
        }

        private static UserRow WithPerson(UserRow user, Person person)
        {
            Physician physician = person.GetPersonRole(EncoreRoleType.Physician) as Physician;
            return user with
            {
                FirstName = person.FirstName,
                MiddleName = person.MiddleName,
                LastName = person.LastName,
                Title = person.Title,
                OfficeId = person.PersonsOffice.Id,
                Roles = person.Roles.Select(r => r.RoleType).ToList(),
                PhysicianId = physician != null && physician.Id > 0 ? physician.Id : user.PhysicianId
            };
        }

        private UserPersonProfile ToProfile(UserRow user)
        {
            OfficeRow office = Office(user.OfficeId);
            CompanyRow company = Data.Companies.Find(c => c.Id == office.CompanyId);
            Person person = new Person { Id = user.Id, FirstName = user.FirstName, MiddleName = user.MiddleName,
                LastName = user.LastName, Title = user.Title,
                PersonsOffice = new Office { Id = office.Id, Name = office.Name, Type = office.Type,
                    ShipToNumber = office.ShipToNumber, PostalCode = office.PostalCode,
                    ParentCompany = new Company { Id = company.Id, Name = company.Name } } };
            foreach (EncoreRoleType role in user.Roles)
            {
                // The physician role carries the physician's record; a user without one is a physician by its own name.
                person.Roles.Add(role != EncoreRoleType.Physician ? new EncorePersonRole(role)
                    : GetPhysician(user.PhysicianId) ?? new Physician { FirstName = user.FirstName, LastName = user.LastName });
            }
            return new UserPersonProfile { Username = user.Username, WhoAmI = person, Status = user.Status,
                Locked = user.Locked, ExternalId = user.ExternalId };
        }

        #endregion
    }
}
