namespace Elnorex.Models.AzureIotEdge
{
    [System.Serializable]
    public enum AzureIotEdgeDeploymentRing
    {
        None = 0,
        Debug = 1,
        QA = 2,
        Beta = 3,
        Canary = 4,
        Public = 5
    }

    [System.Serializable]
    public enum AzureIotEdgeProduct
    {
        None = 0,
        Core = 1,
        CoreMstp = 2,
        RevPi = 3,
        RoomController = 4,

        /// <summary>
        /// Other names of the products above, by their deployment rings: Assistant is the standard
        /// Core, BacnetMstp the MS/TP Core, Returns the room controller.
        /// </summary>
        Assistant = Core,
        BacnetMstp = CoreMstp,
        Returns = RoomController
    }
}
