/*
 * Scan options: sensitivity, point and density counts, sound, texture and tilt flags, and a scan
 * file-name suffix.
 */
namespace Storage.Definitions.Data;

public class ScanSettings
{
	public int    Sensitivity        { get; set; }
	public int    PointsPerDegree    { get; set; }
	public int    HorizontalDensity  { get; set; }
	public int    VerticalDensity    { get; set; }
	public bool   IsSoundsEnabled    { get; set; }
	public bool   IsTexture          { get; set; }
	public bool   IsTiltCorrection   { get; set; }
	public string ScanFileNameSuffix { get; set; }
}
