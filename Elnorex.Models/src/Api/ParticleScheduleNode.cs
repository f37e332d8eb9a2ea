/*
 * One entry of ParticleModuleGroup's schedule list: an int and a byte.
 */
namespace Elnorex.Models.Api
{
    public class ParticleScheduleNode
    {
        public int x { get; set; }
        public byte y { get; set; }
    }
}
