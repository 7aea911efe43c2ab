/*
 * Simulates the calibration part of the maintenance operations service in memory. Most commands
 * wait a fixed delay and then change private fields, and the query methods report those fields
 * back. The order of calls decides what later calls see; for example,
 * CheckAndSetCalibrationCoefficientsAsync changes what CalibrationStartAsync returns. Stage
 * progress is a small state machine on _stageIndex. Preparing, capturing planes or ending
 * calibration resets it to 0. Each GetCurrentStageIndexAsync advances it, and
 * CancelCalibrationAsync parks it at -1. Delays that receive the token throw TaskCanceledException
 * on cancellation before any field changes.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using SelteDex.Definitions.Requests;
using SelteDex.Definitions.Responses;
using SelteDex.Interfaces;

namespace MelneLin.Services.Mocks
{
    public partial class MockMaintenanceOperationsService : IMaintenanceOperationsService
    {
        #region IMaintenanceServiceClient implementation
        public Task CancelCalibrationAsync(CancellationToken token)
        {
            // The delay itself ignores the token, which reaches only ContinueWith. If the token is
            // cancelled within the second, the continuation never runs, _stageIndex keeps its
            // value, and the returned task ends cancelled. Otherwise -1 is stored, a value
            // GetCurrentStageIndexAsync leaves unchanged.
            return Task.Delay(1000).ContinueWith(_ => _stageIndex = -1, token);
        }

        public async Task CheckAndSetCalibrationCoefficientsAsync(CancellationToken token)
        {
            // Check coefficients has some issues and we need to recalibrate
            await Task.Delay(1000, token);
            // These three values are what CalibrationStartAsync and
            // CheckPersonalCalibrationAndGetStartParamsAsync report afterwards.
            _isGermanyDefaultParameter = false;
            _dfvRadiusParameter = 5.0f;
            _dfvAntiAliasParameter = 2.5f;
        }

        public Task ClearCalibrationCoefficientsAsync(CancellationToken token)
        {
            // The token reaches both the delay and the continuation, so the flag returns to true
            // only when the delay completes. This undoes the false written by
            // CheckAndSetCalibrationCoefficientsAsync.
            return Task.Delay(500, token).ContinueWith(_ => _isGermanyDefaultParameter = true, token);
        }

        public async Task EndCalibrationAsync(CancellationToken token)
        {
            await Task.Delay(750, token);
            // Resetting to 0 restarts the stage cycle, so the next GetCurrentStageIndexAsync
            // returns 2.
            _stageIndex = 0;
        }

        public Task<GetCalibrationCoefficientsResponse> GetCalibrationCoefficientsAsync(CancellationToken token)
        {
            // Returns the same fixed coefficient set on every call, whatever the state or token.
            // Only CalibrationDate differs, because it is read from DateTime.Now each time.
            return Task.FromResult(new GetCalibrationCoefficientsResponse
            {
                Key = "SKL_CS_Ver3_BW_RC11",
                XFactor = 1.08944678f,
                YFactor = 1.09425056f,
                XDecenter = 2.64498067f,
                YDecenter = -8.65786171f,
                Distortion = new double[]
                {
                    0,
                    0,
                    -9.6407779234967554E-06,
                    -7.5557255979952133E-15,
                    1.7519699408807955E-08,
                    -6.8937339210369238E-23,
                    -8.5911770144612571E-18,
                    6.4653547921489493E-09,
                    1.6130871360125221E-25,
                    4.5357314033463689E-16,
                    -9.659924238308034E-21,
                    -2.1326603830962687E-09,
                    -5.811979693927988E-20,
                    3.7580782366075561E-13,
                    -2.4717958746688014E-25,
                    -3.2715858275865336E-23,
                    7.5592856765053676E-19,
                    7.2234102333276262E-13,
                    1.4061951235386276E-25,
                    2.4270274171331038E-13,
                    -8.2280431595114236E-23,
                    -7.7634426394526855E-24,
                    -1.02382744587916E-18,
                    -1.5822490845759266E-21,
                    8.1868436789524085E-23,
                    -8.6601222705047262E-26,
                    8.4816023053075113E-29,
                    -1.8845429775648277E-24,
                    -5.3556614161527059E-28,
                    1.3170602291322946E-26,
                    7.0682402099155863E-24,
                    -6.2944520682596878E-25,
                    -1.0614206816001385E-26,
                    5.9157113238103695E-29,
                    -2.811125067566629E-31,
                    1.5574955853688022E-31,
                    -5.0263874700768296E-28,
                    8.6576684563667172E-31,
                    -1.4412275485192144E-29,
                    -1.5709372453399089E-29,
                    6.875754733318068E-31,
                    -2.8816184585815238E-33,
                    1.5027956740172378E-33,
                    -5.8524093085233055E-31,
                    8.150225126280403E-34,
                    7.0296359668945299E-34
                },
                CalibrationDate = DateTime.Now
            });
        }

        public Task PrepareForPlanesCalibrationAsync(CancellationToken token)
        {
            // Like EndCalibrationAsync, this leaves the stage at 0, so polling starts again from
            // 2. A cancelled token skips the reset.
            return Task.Delay(1500, token).ContinueWith(_ => _stageIndex = 0, token);
        }

        public async Task<CapturePlanesResponse> CapturePlanesAsync(int planesCount, CancellationToken token)
        {
            // planesCount is ignored. After the delay the call records 10 captured planes for
            // GetResultOfCapturePlanesAsync, resets the stage cycle, and reports PASSED.
            await Task.Delay(1000, token);

            _planesCaptured = 10;
            _stageIndex = 0;
            return new CapturePlanesResponse
            {
                DebugMessage = "PASSED"
            };
        }

        public Task<CaptureWithColorAndAngularValueResponse> CaptureAndGetResultsAsync(long position, int colorIndex, int angularIndex, double angularValue, CancellationToken token)
        {
            // Ignores every argument and returns an empty item list at once.
            return Task.FromResult(new CaptureWithColorAndAngularValueResponse
            {
                Items = Array.Empty<GetMatrixResponse>()
            });
        }

        public Task ClearBlackAndWhiteMatricesSavedDataAsync(CancellationToken token)
        {
            return Task.CompletedTask;
        }

        public async Task RecalibrateBlackAndWhiteMatricesAsync(CancellationToken token)
        {
            await Task.Delay(500, token);
            // Sets the history flag to false, the opposite of what
            // RecalculateBlackAndWhiteMatricesAsync does.
            _isShowBwCalibrationHistory = false;
        }

        public async Task RecalculateBlackAndWhiteMatricesAsync(CancellationToken token)
        {
            await Task.Delay(500, token);
            _isShowBwCalibrationHistory = true;
        }

        public Task<CalibrationPreviewResponse> GetCalibrationPreviewAsync(CancellationToken token)
        {
            return Task.FromResult(new CalibrationPreviewResponse());
        }

        public async Task CheckAndSetBlackAndWhiteMatricesAsync(CancellationToken token)
        {
            await Task.Delay(500, token);
            // Clearing this flag makes HasRecentCalibrationMatricesAsync and CalibrationStartAsync
            // report no black-and-white calibration.
            _isBwCalibrationParameter = false;
        }

        public async Task<CalibrationZFausZSShotingResponse> CalibrateZFausZSShootingAsync(CancellationToken token)
        {
            await Task.Delay(500, token);
            // Returns a fixed Z_FAUS value after the delay. No field is read or written.
            return new CalibrationZFausZSShotingResponse { Z_FAUS = 23.458 };
        }

        public async Task CheckAndSetTimeZoneCalibrationCoefficientsAsync(CancellationToken token)
        {
            await Task.Delay(500, token);
            // IsSetGermanyTimeZoneOptionAsync reports the false set here.
            _isGermanyTimeZoneParameter = false;
            _isDstFixParameter = true;
            _isDst2FixParameter = true;
        }

        public async Task<CalibrationTimeZoneShotingResponse> CalibrateTimeZoneShootingAsync(CancellationToken token)
        {
            await Task.Delay(750, token);
            // IsDfvActive mirrors the toggle kept by SetDfvOptionAsync. The shooting time is
            // fixed.
            return new CalibrationTimeZoneShotingResponse { IsDfvActive = _dfvOption, TimeOfDfvShoting = 0.7 };
        }

        public async Task<CurrentStageIndexResponse> GetCurrentStageIndexAsync(CancellationToken token)
        {
            // Each poll advances the stage after one second: 0 becomes 2, 2 becomes 3, and 3
            // becomes -1. Any other value, such as -1 after cancellation, stays as it is. Starting
            // from a reset, three polls return 2, 3 and -1.
            await Task.Delay(1000, token);
            if (_stageIndex == 0)
                _stageIndex = 2;
            else if (_stageIndex == 2)
                _stageIndex = 3;
            else if (_stageIndex == 3)
                _stageIndex = -1;
            return new CurrentStageIndexResponse { Index = _stageIndex };
        }

        public Task<HasRecentCalibrationMatricesResponse> HasRecentCalibrationMatricesAsync(CancellationToken token)
        {
            return Task.FromResult(new HasRecentCalibrationMatricesResponse { IsHaveRecentBlackAndWhiteMatrices = _isBwCalibrationParameter });
        }

        public Task<IsScanImageAfterPC6100UpdateResponse> IsScanImageAfterPC6100UpdateAsync(string selectedFile, CancellationToken token)
        {
            return Task.FromResult(new IsScanImageAfterPC6100UpdateResponse { IsScanAfterPC6100Update = false });
        }

        public Task<IsSetGermanyTimeZoneOptionResponse> IsSetGermanyTimeZoneOptionAsync(CancellationToken token)
        {
            return Task.FromResult(new IsSetGermanyTimeZoneOptionResponse { IsSetGermanyTimeZoneOption = _isGermanyTimeZoneParameter });
        }

        public Task<CalibrationTimeZoneOptionResponse> GetTimeZoneOptionAsync(CancellationToken token)
        {
            // An index of -1 means no zone has been chosen yet.
            return Task.FromResult(new CalibrationTimeZoneOptionResponse { IsSetTimeZoneOption = _timeZoneOption, TimeZoneOption = _currentTimeZoneIndex });
        }

        public async Task SetTimeZoneOptionAsync(CancellationToken token)
        {
            await Task.Delay(500, token);
            // Each call flips the option. Turning it on while the index is still -1 selects zone
            // 0, so the first enabled report shows 0. Turning it off keeps the last index.
            _timeZoneOption = !_timeZoneOption;

            if (_timeZoneOption && _currentTimeZoneIndex < 0)
                _currentTimeZoneIndex = 0;
        }

        public async Task SetTimeZoneMapIndexAsync(int timeZone, CancellationToken token)
        {
            await Task.Delay(500, token);
            // The index is stored as given, with no range check, so a negative value is reported
            // back unchanged.
            _currentTimeZoneIndex = timeZone;
        }

        public Task<CalibrationStageParameterResponse> GetCurrentStageParameterAsync(CancellationToken token)
        {
            return Task.FromResult(new CalibrationStageParameterResponse { IndexParameter = _indexParameter });
        }

        public Task<CalibrationStartResponse> CalibrationStartAsync(CancellationToken token)
        {
            // Returns a snapshot of the current fields without delay. The personal stage pair is
            // fixed.
            return Task.FromResult(new CalibrationStartResponse
            {
                GermanyDefaultParameter = _isGermanyDefaultParameter,
                PersonalCalibrationStageParameter = new[] { 23.332, 4.555 },
                DfvRadiusParameter = _dfvRadiusParameter,
                DfvAntiAliasParameter = _dfvAntiAliasParameter,
                BlackAndWhiteCalibrationParameter = _isBwCalibrationParameter
            });
        }

        public Task<GetPersonalCalibrationResponse> GetPersonalCalibrationAsync(CancellationToken token)
        {
            return Task.FromResult(new GetPersonalCalibrationResponse { PersonalCalibrationPhotosTakenCount = _personalCalibrationPhotosTakenCount });
        }

        public Task<GetResultOfCapturePlanesResponse> GetResultOfCapturePlanesAsync(CancellationToken token)
        {
            return Task.FromResult(new GetResultOfCapturePlanesResponse { PlanesCaptured = _planesCaptured, ErrorDebug = 0 });
        }

        public async Task<CalibrationStartResponse> CheckPersonalCalibrationAndGetStartParamsAsync(CancellationToken token)
        {
            // Check coefficients has some issues and we need to recalibrate
            await Task.Delay(1000, token);
            // Unlike CalibrationStartAsync, this reports both flags as false whatever the fields
            // hold, and it changes no state.
            return new CalibrationStartResponse
            {
                GermanyDefaultParameter = false,
                BlackAndWhiteCalibrationParameter = false,
                PersonalCalibrationStageParameter = new[] { 23.332, 4.555 },
                DfvRadiusParameter = _dfvRadiusParameter,
                DfvAntiAliasParameter = _dfvAntiAliasParameter
            };
        }

        public Task<SetDSTFixOffResponse> SetDSTFixOffAsync(CancellationToken token)
        {
            // Both DST calls return constants (true here, false in the next method) and touch no
            // field.
            return Task.FromResult(new SetDSTFixOffResponse { IsDstFixParameter = true });
        }

        public Task<SetDST2FixOffResponse> SetDST2FixOffAsync(CancellationToken token)
        {
            return Task.FromResult(new SetDST2FixOffResponse { IsDst2FixParameter = false });
        }

        public Task<SetDfvOptionResponse> SetDfvOptionAsync(CancellationToken token)
        {
            // The toggle happens synchronously before the completed task is returned, so it takes
            // effect even when the token is already cancelled.
            _dfvOption = !_dfvOption;
            return Task.FromResult(new SetDfvOptionResponse { IsDfvCaptureOption = _dfvOption });
        }

        public async Task<BeginCaptureResponse> BeginCaptureAsync(long startStepTime, CancellationToken token)
        {
            // startStepTime is ignored and the response is empty.
            await Task.Delay(1000, token);
            return new BeginCaptureResponse();
        }

        public Task<GetResultBeginCaptureResponse> GetResultBeginCaptureAsync(CancellationToken token)
        {
            // IsZFaus comes from _isZFaus, which starts true.
            return Task.FromResult(new GetResultBeginCaptureResponse
            {
                IsZFaus = _isZFaus,
                ErrorDebug = 0
            });
        }

        #endregion

        #region Private helpers
        /// <summary>
        /// Starts true. CheckAndSetCalibrationCoefficientsAsync clears it, and
        /// ClearCalibrationCoefficientsAsync sets it again.
        /// </summary>
        private bool _isGermanyDefaultParameter = true;
        private double _dfvRadiusParameter;
        private double _dfvAntiAliasParameter;

        /// <summary>
        /// Holds the stage cycle value: 0 after a reset, then 2, 3 and -1 as it is polled.
        /// </summary>
        private int _stageIndex;

        private int _indexParameter;
        private bool _dfvOption;

        private bool _isShowBwCalibrationHistory;
        private bool _isBwCalibrationParameter;
        private byte _planesCaptured;
        private byte _personalCalibrationPhotosTakenCount;

        private bool _isZFaus = true;
        private bool _isGermanyTimeZoneParameter;
        private bool _isDstFixParameter;
        private bool _isDst2FixParameter;

        private bool _timeZoneOption;
        /// <summary>
        /// Stays -1 until SetTimeZoneOptionAsync or SetTimeZoneMapIndexAsync chooses a zone.
        /// </summary>
        private int _currentTimeZoneIndex = -1;
        #endregion
    }
}
