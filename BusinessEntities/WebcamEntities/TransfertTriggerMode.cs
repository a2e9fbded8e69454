/*
 * Plain Id and Name pair with no validation or constraints.
 */
namespace BusinessEntities.WebcamEntities
{
    public class TransfertTriggerMode
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
