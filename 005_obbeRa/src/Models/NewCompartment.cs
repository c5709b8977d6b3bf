namespace obbeRa.Models
{
    /// <summary>
    /// Holds the name and integer capacity entered for a compartment being added.
    /// </summary>
    public class NewCompartment
    {
        public NewCompartment()
        {
        }

        public string CompartmentName { get; set; }

        public int Capacity { get; set; }
    }
}
