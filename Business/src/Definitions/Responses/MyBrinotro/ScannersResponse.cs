/*
 * Wraps the scanner list that GetScannersAsync returns.
 */
using System.Collections.Generic;

namespace Business.Definitions.Responses.MyBrinotro
{
    public class ScannersResponse
    {
        public IEnumerable<ScannerItemResponse> Scanners { get; set; }
    }
}
