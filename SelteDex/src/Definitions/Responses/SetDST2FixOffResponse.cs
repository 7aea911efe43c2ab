namespace SelteDex.Definitions.Responses
{
    /// <summary>
    /// Second DST fix parameter after it is switched off.
    /// </summary>
    public class SetDST2FixOffResponse
    {
        public bool IsDst2FixParameter { get; set; }
    }
}
