namespace SolbeRio.Definitions.Responses
{
    /// <summary>
    /// Visual-tracking link of a scan: scans with the same GroupId are linked.
    /// </summary>
    public class VisData
    {
        public string GroupId { get; set; }
    }
}
