namespace Elnorex.Models.Operational
{
    /// <summary>
    /// A customer's grant to read his Nest cameras.
    /// </summary>
    public class NestAccessToken : Entity
    {
    }
}
