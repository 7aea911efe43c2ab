/*
 * AutoMapper profile that converts stored push-notification entities to and from notification
 * models, maps external service responses to app models, maps scan setting types in both
 * directions, and builds list items for scans and projects with a date-and-size label. The JSON
 * converter and humanizer given to the constructor are captured in mapping lambdas, so they are
 * called each time a map runs, not when the profile is built. The generic notification map reuses
 * the base map and then fills its payload.
 */
using System;
using System.Globalization;
using System.Linq;
using MelneLin.Definitions.Models;
using MelneLin.Definitions.PushNotifications;
using MelneLin.Definitions.Types;
using MelneLin.Services;
using MelneLin.Services.Interfaces;
using MelneLin.ViewModels.Alrinor;
using AutoMapper;
using Business.Definitions.Responses.MyBrinotro;
using Business.Definitions.Responses.Zendesk;
using SolbeRio.Definitions.Responses;
using Newtonsoft.Json;
using SelteDex.Definitions.Requests;
using SelteDex.Definitions.Responses;
using Storage.Definitions.Data;
using Storage.Definitions.Entities;

namespace MelneLin.Definitions
{
	public class AppMapperProfile: Profile
    {
        public AppMapperProfile(JsonConverterService converterService, IHumanizerService humanizerService)
        {
            // Push notfiications

            CreateMap<PushNotificationEntity, PushNotification>()
                .ForMember(model => model.Identifier, expr => expr.MapFrom(entity => entity.Id))
                .ForMember(model => model.Type, expr => expr.MapFrom((entity, _) =>
                {
                    // Enum.TryParse without an ignore-case flag is case-sensitive, so a type
                    // string that does not parse gives a null Type instead of throwing.
                    return Enum.TryParse<PushNotificationType>(entity.Type, out var type) ? type : default(PushNotificationType?);
                }));

            // IsSeen and the timestamps are ignored, so they keep the destination's values, and
            // Type is stored as the enum name, or null when unset.
            CreateMap<PushNotification, PushNotificationEntity>()
                .ForMember(entity => entity.IsSeen, expr => expr.Ignore())
                .ForMember(entity => entity.CreatedAt, expr => expr.Ignore())
                .ForMember(entity => entity.UpdatedAt, expr => expr.Ignore())
                .ForMember(entity => entity.Id, expr => expr.MapFrom(model => model.Identifier))
                .ForMember(entity => entity.Type, expr => expr.MapFrom((model, _) => model.Type?.ToString()));

            CreateMap<PushNotificationEntity, PushNotification<ZendeskTicketNewCommentPayload>>()
                .IncludeBase<PushNotificationEntity, PushNotification>()
                .ForMember(model => model.Payload, expr => expr.Ignore())
                .AfterMap((entity, notification) => {
                    // AfterMap runs after the included base members, including Type, are mapped.
                    // Payload stays null unless the type is a new Zendesk comment and the JSON
                    // deserializes.
                    notification.Payload = (notification.Type == PushNotificationType.ZendeskTicketNewComment)
                        && converterService.TryDeserializeObject(entity.Payload, out ZendeskTicketNewCommentPayload payload)
                        ? payload : null;
                });

            CreateMap<PushNotification<ZendeskTicketNewCommentPayload>, PushNotificationEntity>()
                .IncludeBase<PushNotification, PushNotificationEntity>()
                .ForMember(entity => entity.Payload, expr => expr.MapFrom(model => JsonConvert.SerializeObject(model.Payload)));

            // Models

            CreateMap<UserResponse, ZendeskUser>();
            CreateMap<AddressItem, MyBrinotroAddressItem>();
            CreateMap<PartnerItemResponse, MyBrinotroResellerItem>();
            // AuthToken is left out of this map and keeps the destination's value.
            CreateMap<InfoResponse, MyBrinotroUser>().ForMember(user => user.AuthToken, expr => expr.Ignore());

            // Ray

            CreateMap<ScanModeParamsResponse, ScanModeParamsRequest>();

            // Configuration validation checks that every source member is mapped rather than every
            // destination member, and ReverseMap adds the opposite direction.
            CreateMap<RtcScanPreferenceSettings, RtcScanSettings>().ValidateMemberList(MemberList.Source).ReverseMap();
            CreateMap<ScanSettings, RayScanSettings>().ReverseMap();

            // Alrinor

            CreateMap<SolbeRio.Definitions.Responses.ThumbItem, ViewModels.Alrinor.ThumbItem>();

            CreateMap<ScanItemResponse, ScanItem>()
                .ForMember(item => item.Thumb, expr => expr.MapFrom(response => response.Thumbnail))
                .ForMember(item => item.DateAndSizeStr, expr => expr.MapFrom(response => $"{response.CreatedAt.ToString("d MMM yyyy", CultureInfo.InvariantCulture)} • {humanizerService.GetSizeString((ulong)response.Size)}"));

            CreateMap<ProjectItemResponse, ProjectItem>()
                .ForMember(item => item.Thumb, expr => expr.MapFrom(response => response.Thumbnail))
                .ForMember(item => item.DateAndSizeStr, expr => expr.MapFrom((response, _, __) =>
                    response.CreatedAt.ToString("d MMM yyyy", CultureInfo.InvariantCulture) + " • " + humanizerService.GetSizeString((ulong)(response.Scans?.Sum(s => s.Size) ?? 0))));
        }
    }
}
