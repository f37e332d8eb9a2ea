namespace Elnorex.Models.AzureIotEdge
{
    /// <summary>
    /// The product an edge device runs and the deployment ring it takes updates from, read from its device tags.
    /// </summary>
    public class AzureIotEdgeDeploymentDetails
    {
        public AzureIotEdgeProduct Product { get; set; }
        public string Version { get; set; }
        public AzureIotEdgeDeploymentRing DeploymentRing { get; set; }
        public byte? DeploymentRingSegment { get; set; }
        public string DeploymentRingValue { get; set; }
    }

    public static class ExtendAzureIotEdgeProduct
    {
        /// <summary>
        /// The product's name as the device tags carry it.
        /// </summary>
        public static string GetName(AzureIotEdgeProduct product)
        {
            return product.ToString();
        }
    }
}
