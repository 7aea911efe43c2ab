using System;

namespace SelteDex.Definitions.Responses
{
    /// <summary>
    /// Calibration coefficients of the scanner's camera: scale factors, decentering, distortion
    /// terms and the date they were set.
    /// </summary>
    public class GetCalibrationCoefficientsResponse
    {
        public string Key { get; set; }
        public float XFactor { get; set; }
        public float YFactor { get; set; }
        public float XDecenter { get; set; }
        public float YDecenter { get; set; }
        public double[] Distortion { get; set; }
        public DateTime CalibrationDate { get; set; }
    }
}
