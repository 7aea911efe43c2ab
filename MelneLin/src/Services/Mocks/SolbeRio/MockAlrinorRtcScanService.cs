/*
 * Simulates a scan run by publishing progress through the mock events service from a background
 * task. Scan starts a run with a new cancellation source. The task waits 5 s, then adds a fixed
 * step each second until it reaches the final value. Stop cancels the run and jumps straight to
 * that value. GetState derives the state from the cancellation source and the shared progress
 * field.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using SolbeRio.Definitions.Requests;
using SolbeRio.Definitions.Types;
using SolbeRio.Interfaces;

namespace Services.Mocks.SolbeRio
{

    public class MockAlrinorRtcScanService : IScanService
    {
        private readonly MockAlrinorRtcEventsService _eventsService;

        private readonly int _estimationSeconds;
        private readonly int _finalProgress;

        private int _progress;
        private CancellationTokenSource _scanCts;

        public MockAlrinorRtcScanService(IEventsService eventsService)
        {
            _estimationSeconds = 26;
            _finalProgress = 25_000;
            // Null unless the given service is a MockAlrinorRtcEventsService, and SetProgress
            // needs it.
            _eventsService = eventsService as MockAlrinorRtcEventsService;
        }

        public void Scan(ScanRequest request)
        {
            _scanCts = new CancellationTokenSource();
            // A new scan is running from here on, even before its first progress event.
            _progress = 0;

            Task.Run(() =>
                {
                    Task.Delay(5000, _scanCts.Token).Wait();
                    // 25,000 / 26 truncates to 961 per second, so progress reads 961, 1,922 and so
                    // on. At step 25 it reaches 24,025 and passes 95% (23,750), so that step waits
                    // 7 s more. Step 27 is capped at 25,000 and ends the loop, about 39 s after
                    // Scan.
                    var progressPerSecond = _finalProgress / _estimationSeconds;
                    var lastIteration = false;
                    SetProgress(0);

                    while (!_scanCts.IsCancellationRequested && _progress != _finalProgress)
                    {
                        Task.Delay(1000, _scanCts.Token).Wait();

                        var newProgress = Math.Min(_progress + progressPerSecond, _finalProgress);
                        if (!lastIteration && newProgress >= 0.95 * _finalProgress)
                        {
                            lastIteration = true;
                            Task.Delay(7000, _scanCts.Token).Wait();
                        }

                        SetProgress(newProgress);
                    }
                });
        }

        public void Stop()
        {
            _scanCts?.Cancel();
            // Runs even when no scan was started, so Stop always publishes a finished progress
            // event.
            SetProgress(_finalProgress);
        }

        public TimeSpan GetEstimation(GetEstimationRequest estimationRequest)
        {
            return TimeSpan.FromSeconds(_estimationSeconds);
        }

        public ScanningState GetState()
        {
            // Waiting (idle) before any scan, after Stop and once progress reaches its final
            // value. Between them NotStarted, which the app counts as scanning.
            return _scanCts is { IsCancellationRequested: false } && _progress != _finalProgress
                ? ScanningState.NotStarted
                : ScanningState.Waiting;
        }

        public double GetProgress()
        {
            return 0;
        }

        private void SetProgress(int newProgress)
        {
            _progress = newProgress;
            _eventsService.InvokeProgressChanged(new MockProgressEventArgs(newProgress, _finalProgress));
        }
    }

}
