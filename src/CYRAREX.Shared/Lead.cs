/*
 * Plain data holder: title, description, state and decimal estimated value.
 */
namespace CYRAREX.Shared
{
    public class Lead
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string State { get; set; }
        public decimal EstimatedValue { get; set; }
    }
}
