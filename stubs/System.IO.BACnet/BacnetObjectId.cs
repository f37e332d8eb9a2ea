/*
 * Stand-in for the BacnetObjectId struct of the BACnet protocol library (System.IO.BACnet), which no registry
 * here serves: an object's type and instance number, with the members the project calls.
 */
namespace System.IO.BACnet
{
    public struct BacnetObjectId
    {
        public BacnetObjectId(BacnetObjectTypes type, uint instance)
        {
            Type = type;
            Instance = instance;
        }

        public BacnetObjectTypes Type { get; }

        public uint Instance { get; }
    }
}
