/*
 * Root of the data model response; only the devices branch is mapped.
 */
namespace Elnorex.Services.NestApi.Models
{
    public class NestDataModel
    {
        public NestDevices devices { get; set; }
    }
}
