namespace Dravafen.Common.Data
{
    /// <summary>
    /// What a vehicle identification number tells of a vehicle.
    /// </summary>
    public class ImportItem
    {
        public string Vin { get; set; }
        public string Make { get; set; }
        public string Country { get; set; }
        public int Year { get; set; }
    }
}
