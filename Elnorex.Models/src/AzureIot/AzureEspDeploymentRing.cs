/*
 * Deployment rings by number; here Beta is 2 and QA is 3, the reverse of
 * AzureIotEdgeDeploymentRing.
 */
namespace Elnorex.Models.AzureIot
{
    [System.Serializable]
    public enum AzureEspDeploymentRing
    {
        None = 0,
        Debug = 1,
        Beta = 2,
        QA = 3,
        Canary = 4,
        Public = 5
    }
}
