/*
 * Holds a room's optional id and name; its text form is the name alone.
 */
namespace Elnorex.Mobile.Areas.AccountSetup.ViewModels
{
    public class RoomToRegister
    {
        public System.Guid? RoomId { get; set; }
        public string RoomName { get; set; }

        public override string ToString()
        {
            return this.RoomName;
        }
    }
}
