/*
 * Wraps one SoftAPSetupResult value so it can be passed around as an object.
 */
namespace Particle.Setup.Models
{
    public class SoftAPResult
    {
        public SoftAPSetupResult Result { get; set; }
    }
}
