/*
 * Outcome of saving the unit of work; handlers read Error only when Successful is false.
 */
namespace Ixdalin.Alarms.Domain.Models
{
    public class SaveEntitiesResult
    {
        public bool Successful { get; set; }
        public SaveEntitiesError Error { get; set; }
    }
}
