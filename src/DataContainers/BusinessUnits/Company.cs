namespace Encore.DataContainers.BusinessUnits
{
    /// <summary>
    /// A company, owner of offices.
    /// </summary>
    public class Company
    {
        /// <summary>The company's key.</summary>
        public int Id { get; set; }

        /// <summary>The company's name.</summary>
        public string Name { get; set; }
    }
}
