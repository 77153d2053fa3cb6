namespace Encore.DataContainers.Security
{
    /// <summary>
    /// The roles a user of Encore can hold.
    /// </summary>
    public enum EncoreRoleType
    {
        /// <summary>No role.</summary>
        NA,
        /// <summary>System administrator.</summary>
        SystemAdministrator,
        /// <summary>Product support.</summary>
        ProductSupport,
        /// <summary>Company administrator.</summary>
        CompanyAdmin,
        /// <summary>Office administrator.</summary>
        Administrator,
        /// <summary>Supervisor.</summary>
        Supervisor,
        /// <summary>Therapist.</summary>
        Therapist,
        /// <summary>Clinical assistant.</summary>
        ClinicalAssist,
        /// <summary>Physician.</summary>
        Physician,
        /// <summary>May run reports.</summary>
        Reports,
        /// <summary>May use the modem.</summary>
        Modem
    }
}
