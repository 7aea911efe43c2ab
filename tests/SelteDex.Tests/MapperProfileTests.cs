/*
 * Builds one AutoMapper configuration with MapperProfile, checks that it is valid, and maps sample
 * values between the SelteDex request, device contract and response types. The tests cover the
 * time-zone text, scan and option fields renamed in both directions, battery flags, and rectangle
 * arrays. The configuration is static and shared, and each test instance creates its own mapper
 * from it.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using AutoMapper;
using AutoMapper.Configuration;
using SelteDex.Definitions.DataContracts;
using SelteDex.Definitions.Requests;
using SelteDex.Definitions.Responses;
using Xunit;

namespace SelteDex.Tests
{
    public class MapperProfileTests
    {
        // AutoMapper 10.1.1 tries every Enumerable extension method, private ones included, on each
        // mapped type; on .NET 10 the private MaxInteger<T> and the like reject types such as
        // Rectangle, so the configuration drops them first (the core must do the same).
        private static readonly MapperConfiguration Configuration = new MapperConfiguration(x =>
        {
            ((List<MethodInfo>)((IProfileConfiguration)x).SourceExtensionMethods).RemoveAll(m => !m.IsPublic);
            // The profile is added after the extension-method list is trimmed, within the same
            // configuration callback.
            x.AddProfile<MapperProfile>();
        });

        private readonly IMapper _mapper = Configuration.CreateMapper();

        [Fact]
        public void ConfigurationIsValid()
        {
            // AutoMapper throws here if any destination member in the profile's maps has no
            // source.
            Configuration.AssertConfigurationIsValid();
        }

        [Theory]
        [InlineData("/etc/localtime -> /usr/share/zoneinfo/Europe/Berlin", "Europe/Berlin")]
        [InlineData("UTC", "")]
        public void ZoneKeepsPathAfterZoneinfo(string zone, string expected)
        {
            // Only the part after zoneinfo/ is kept, and text without that part gives an empty
            // string, as the UTC row shows.
            var response = _mapper.Map<ZoneInfo, ZoneInfoResponse>(new ZoneInfo { Zone = zone });

            Assert.Equal(expected, response.Zone);
        }

        [Fact]
        public void ScanRequestRenamesDensitiesAndFlags()
        {
            var request = new ScanModeParamsRequest
            {
                HorizontalDensity = 0.1,
                VerticalDensity = 0.2,
                IsAllowToTakeColor = true,
                IsSavePrecomputedStream = true,
                ConfigData = new ConfigModeParamsData { NPass = 2 },
                ScanCameraParameters = new CameraParamsData { IsMakeSeriesBeforeScan = true, Resolution = new Size(4, 3) }
            };

            // Request names with an Is prefix and spelled-out densities map to the short contract
            // names, such as HDens and VDens.
            var scanParams = _mapper.Map<ScanModeParams>(request);

            Assert.Equal(0.1, scanParams.HDens);
            Assert.Equal(0.2, scanParams.VDens);
            Assert.True(scanParams.AllowToTakeColor);
            Assert.True(scanParams.SavePrecomputedStream);
            Assert.Equal(2, scanParams.ConfigData.NPass);
            Assert.True(scanParams.ScanCameraParameters.MakeSeriesBeforeScan);

            // The response map renames back, so a request echoed by the device keeps its values.
            var response = _mapper.Map<ScanModeParamsResponse>(scanParams);

            // Resolution is not asserted on the contract but does come back on the response, so it
            // passes through both maps.
            Assert.Equal(0.1, response.HorizontalDensity);
            Assert.Equal(0.2, response.VerticalDensity);
            Assert.True(response.IsAllowToTakeColor);
            Assert.True(response.ScanCameraParameters.IsMakeSeriesBeforeScan);
            Assert.Equal(new Size(4, 3), response.ScanCameraParameters.Resolution);
        }

        [Fact]
        public void ParamsRoundTripKeepsOptionFlags()
        {
            var request = new SurphaserParamsRequest
            {
                IsParametersInitialized = true,
                SecondaryOptions = new ScanOptionsData { IsFansOn = true, IsPanRet = true, CalibrationType = "ONCE" }
            };

            // Maps request to contract and then to response in one expression; IsSoundOn was never
            // set and must come back false.
            var response = _mapper.Map<SurphaserParamsResponse>(_mapper.Map<SurphaserParams>(request));

            Assert.True(response.IsParametersInitialized);
            Assert.True(response.SecondaryOptions.IsFansOn);
            Assert.True(response.SecondaryOptions.IsPanRet);
            Assert.False(response.SecondaryOptions.IsSoundOn);
            Assert.Equal("ONCE", response.SecondaryOptions.CalibrationType);
        }

        [Fact]
        public void BatteryFlagsAreRenamed()
        {
            // Available and InUse gain an Is prefix; IsCalibrated has no source value here and
            // stays false.
            var data = _mapper.Map<BatteryInfoData>(new BatteryInfo { Available = true, InUse = true, Gauge = 0.5 });

            Assert.True(data.IsAvailable);
            Assert.True(data.IsInUse);
            Assert.False(data.IsCalibrated);
            Assert.Equal(0.5, data.Gauge);
        }

        [Fact]
        public void RectanglesMapToDeviceRectangles()
        {
            // The array of System.Drawing rectangles maps element by element to the device
            // rectangle type.
            var rectangles = _mapper.Map<SPCRectangle[]>(new[] { new Rectangle(1, 2, 3, 4) });

            Assert.Equal((1, 2, 3, 4), (rectangles[0].X, rectangles[0].Y, rectangles[0].Width, rectangles[0].Height));
        }
    }
}
