namespace Encore.DataContainers.People
{
    /// <summary>
    /// One clinician found by a clinician search.
    /// </summary>
    public class ClinicianSearchResult
    {
        /// <summary>The clinician's key.</summary>
        public int ClinicianId { get; set; }

        /// <summary>The clinician's username.</summary>
        public string Username { get; set; }

        /// <summary>The first name.</summary>
        public string FirstName { get; set; }

        /// <summary>The last name.</summary>
        public string LastName { get; set; }
    }
}
