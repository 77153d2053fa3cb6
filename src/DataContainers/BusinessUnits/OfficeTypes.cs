namespace Encore.DataContainers.BusinessUnits
{
    /// <summary>
    /// The kinds of office.
    /// </summary>
    public enum OfficeTypes
    {
        /// <summary>Not known.</summary>
        Undefined,
        /// <summary>An office that provides care.</summary>
        Provider,
        /// <summary>An office that bills.</summary>
        BillingOffice
    }
}
