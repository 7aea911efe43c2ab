/*
 * Registers AutoMapper conversions between service data contracts, API requests and API responses
 * for zone, scan mode, camera, configuration, battery, surphaser and scan option types. Most maps
 * only rename boolean flags between a bare form such as SavePrecomputedStream and an Is-prefixed
 * form, or turn VDens and HDens into VerticalDensity and HorizontalDensity; every other member is
 * matched by identical name. Scan mode parameters pass through two maps: a request becomes
 * ScanModeParams for the calculator service, and the ScanModeParams it returns becomes a response,
 * so those two rename lists must stay mirror images.
 */
using AutoMapper;
using SelteDex.Definitions.DataContracts;
using SelteDex.Definitions.Requests;
using SelteDex.Definitions.Responses;
using System.Drawing;
using System.Text.RegularExpressions;

namespace SelteDex
{
    /// <summary>
    /// All maps are declared in the constructor, which is where an AutoMapper Profile registers
    /// them.
    /// </summary>
    public class MapperProfile : Profile
    {
        public MapperProfile()
        {
            // Keeps only the path after the last /usr/share/zoneinfo/ segment, because the leading
            // .* is greedy: /usr/share/zoneinfo/Europe/Berlin gives Europe/Berlin. If the pattern
            // does not match, Groups[1].Value is an empty string, so Zone becomes empty rather
            // than null.
            CreateMap<ZoneInfo, ZoneInfoResponse>()
                .ForMember(
                    response => response.Zone,
                    expr => expr.MapFrom(info => Regex.Match(info.Zone, "^.*/usr/share/zoneinfo/(.*)$").Groups[1].Value));

            // Output side of the scan mode round trip; its four renames are the reverse of those
            // in the ScanModeParamsRequest map below, and any other member is matched by name.
            CreateMap<ScanModeParams, ScanModeParamsResponse>()
                .ForMember(
                    par => par.IsSavePrecomputedStream,
                    expr => expr.MapFrom(req => req.SavePrecomputedStream))
                .ForMember(
                    par => par.IsAllowToTakeColor,
                    expr => expr.MapFrom(req => req.AllowToTakeColor))
                .ForMember(
                    par => par.VerticalDensity,
                    expr => expr.MapFrom(req => req.VDens))
                .ForMember(
                    par => par.HorizontalDensity,
                    expr => expr.MapFrom(req => req.HDens));

            // System.Drawing Rectangle is copied onto SPCRectangle purely by matching member
            // names, so an SPCRectangle member is filled only if Rectangle has one with the same
            // name.
            CreateMap<Rectangle, SPCRectangle>();

            // ReverseMap also registers the ConfigModeParams to ConfigModeParamsData direction,
            // using the same name matching.
            CreateMap<ConfigModeParamsData, ConfigModeParams>()
                .ReverseMap();

            // Drops the Is prefix on five camera flags; ReverseMap adds the CameraParams to
            // CameraParamsData direction as well.
            CreateMap<CameraParamsData, CameraParams>()
                .ForMember(
                    par => par.MakeSeriesBeforeScan,
                    expr => expr.MapFrom(req => req.IsMakeSeriesBeforeScan))
                .ForMember(
                    par => par.ShowColor,
                    expr => expr.MapFrom(req => req.IsShowColor))
                .ForMember(
                    par => par.ForceHorizontalStep,
                    expr => expr.MapFrom(req => req.IsForceHorizontalStep))
                .ForMember(
                    par => par.AdjustEveryShot,
                    expr => expr.MapFrom(req => req.IsAdjustEveryShot))
                .ForMember(
                    par => par.ConnectEveryShot,
                    expr => expr.MapFrom(req => req.IsConnectEveryShot))
                .ReverseMap();

            // Input side of the scan mode round trip, used by both calculator service calls before
            // the parameters are sent.
            CreateMap<ScanModeParamsRequest, ScanModeParams>()
                .ForMember(
                    par => par.VDens,
                    expr => expr.MapFrom(req => req.VerticalDensity))
                .ForMember(
                    par => par.HDens,
                    expr => expr.MapFrom(req => req.HorizontalDensity))
                .ForMember(
                    par => par.AllowToTakeColor,
                    expr => expr.MapFrom(req => req.IsAllowToTakeColor))
                .ForMember(
                    par => par.SavePrecomputedStream,
                    expr => expr.MapFrom(req => req.IsSavePrecomputedStream));

            // SurphaserParams maps only toward the response and SurphaserParamsRequest only toward
            // SurphaserParams, so the ParametersInitialized rename appears once in each direction.
            CreateMap<SurphaserParams, SurphaserParamsResponse>()
                .ForMember(
                    par => par.IsParametersInitialized,
                    expr => expr.MapFrom(req => req.ParametersInitialized));

            // One-way map adding the Is prefix to four battery flags; this profile registers no
            // reverse map for BatteryInfoData.
            CreateMap<BatteryInfo, BatteryInfoData>()
                .ForMember(
                    par => par.IsAvailable,
                    expr => expr.MapFrom(req => req.Available))
                .ForMember(
                    par => par.IsCalibrated,
                    expr => expr.MapFrom(req => req.Calibrated))
                .ForMember(
                    par => par.IsInUse,
                    expr => expr.MapFrom(req => req.InUse))
                .ForMember(
                    par => par.IsBatteryStateChanged,
                    expr => expr.MapFrom(req => req.BatteryStateChanged));

            CreateMap<SurphaserParamsRequest, SurphaserParams>()
                .ForMember(
                    par => par.ParametersInitialized,
                    expr => expr.MapFrom(req => req.IsParametersInitialized));

            // Largest rename set: twelve scan option flags gain the Is prefix, and ReverseMap
            // registers the ScanOptionsData to ScanOptions direction too.
            CreateMap<ScanOptions, ScanOptionsData>()
                .ForMember(
                    par => par.IsDeletePreview,
                    expr => expr.MapFrom(req => req.DeletePreview))
                .ForMember(
                    par => par.IsDetailedLog,
                    expr => expr.MapFrom(req => req.DetailedLog))
                .ForMember(
                    par => par.IsFansOn,
                    expr => expr.MapFrom(req => req.FansOn))
                .ForMember(
                    par => par.IsInsertDate,
                    expr => expr.MapFrom(req => req.InsertDate))
                .ForMember(
                    par => par.IsMirrorDown,
                    expr => expr.MapFrom(req => req.MirrorDown))
                .ForMember(
                    par => par.IsPanCur,
                    expr => expr.MapFrom(req => req.PanCur))
                .ForMember(
                    par => par.IsPanRet,
                    expr => expr.MapFrom(req => req.PanRet))
                .ForMember(
                    par => par.IsSoundOn,
                    expr => expr.MapFrom(req => req.SoundOn))
                .ForMember(
                    par => par.IsForceFindZero,
                    expr => expr.MapFrom(req => req.ForceFindZero))
                .ForMember(
                    par => par.IsIgnoreCameraError,
                    expr => expr.MapFrom(req => req.IgnoreCameraError))
                .ForMember(
                    par => par.IsPreviewAutoExport,
                    expr => expr.MapFrom(req => req.PreviewAutoExport))
                .ForMember(
                    par => par.IsScanDelayOn,
                    expr => expr.MapFrom(req => req.ScanDelayOn))
                .ReverseMap();
        }
    }
}
