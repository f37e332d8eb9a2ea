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

    /// <summary>
    /// Assistant (the standard Core), BacnetMstp and Returns (the room controller) are other names
    /// of Core, CoreMstp and RoomController, by their deployment rings.
    /// </summary>
    [System.Serializable]
    public enum AzureIotEdgeProduct
    {
        None = 0,
        Core = 1,
        Assistant = Core,
        CoreMstp = 2,
        BacnetMstp = CoreMstp,
        RevPi = 3,
        RoomController = 4,
        Returns = RoomController
    }
}
