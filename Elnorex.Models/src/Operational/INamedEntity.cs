/*
 * Contract exposing a read-only Name on implementing types.
 */
namespace Elnorex.Models.Operational
{
    public interface INamedEntity
    {
        string Name { get; }
    }
}
