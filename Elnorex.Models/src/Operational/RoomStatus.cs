/*
 * Byte room lifecycle states with explicit values 0 to 4; Idle = 0, so a room whose status is
 * never set reads as Idle. Values rise in the order Idle, Setup, RunningBlueprint, Active,
 * TearDown, but nothing in these values enforces moving between the states in that order.
 */
namespace Elnorex.Models.Operational
{
    /// <summary>
    /// Because each member has an explicit value, reordering the lines changes nothing, while
    /// editing a number changes what a stored or cast byte means; a new state can take 5 without
    /// disturbing the others.
    /// </summary>
    public enum RoomStatus : byte
    {
        /// <summary>
        /// A Room/Room without a ProductBatch in Idle status needs a ProductBatch created and the ProductBatch needs to be placed on the system first before it is ready for anything.
        /// </summary>
        Idle = 0,

        /// <summary>
        /// A room with this status exists only briefly after a room stops and no new batch is immediately added. System programming should set this flag or emit an error to technician.
        /// </summary>
        Setup = 1,

        /// <summary>
        /// A Room is actively running a Blueprint. Room is 'on blueprint' status indefinitely.
        /// </summary>
        RunningBlueprint = 2,

        /// <summary>
        /// Allows moving from RunningBlueprint status to Active status; can be a holding status for additional activities performed on a live, running room. Also is a convenience for people to be able to save and exit a Room setup without having to run a Blueprint.
        /// </summary>
        /// <remarks>
        /// ~Blueprint possibly remains in web server memory but is cached in db; Room remains 'on blueprint.' Blueprint stops front-ending set-points and facilitating room management.
        /// Active is a mostly inert state where planning for a next crop or batch can take place or what-if analysis via Room Editor. Setpoints are adjustable and can be saved, but are not processed or controlling of the room.
        /// Module firmware could be started/stopped/put into learning-only mode through Active status or within the Active status/Treatment environment; Modules could also be left alone during this state to continue on Maintenance programming.
        /// </remarks>
        Active = 3,

        /// <summary>
        /// Blueprint remaining in RSC memory is cleared when 'tear down' is performed.
        /// </summary>
        TearDown = 4
    }
}
