/*
 * Holds a single string Key and has no behavior of its own.
 */
namespace GarroLix.Contracts
{
    public class AppDefinition
    {
        public string Key { get; set; }
    }
}
