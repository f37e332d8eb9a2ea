/*
 * Internal wrapper for the /scan-ap reply; the client unwraps it into its scans sequence.
 */
using System.Collections.Generic;

namespace Elnorex.Services.SoftAp.Models
{
   internal class ScanApResponse
   {
      public IEnumerable<Scan> scans { get; set; }
   }
}
