/*
 * Wraps the partner list of one reply.
 */
using System.Collections.Generic;

namespace Business.Definitions.Responses.MyBrinotro
{
    public class PartnersResponse
    {
        public IEnumerable<PartnerItemResponse> Partners { get; set; }
    }
}
