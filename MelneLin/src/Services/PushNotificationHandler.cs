/*
 * Turns received push notifications into stored records, tray notifications and in-app updates,
 * and later handles taps on them, marks them seen or removes them. ProcessPushNotification does
 * nothing while no user is authenticated. A notification whose type does not parse is shown as
 * sent and never stored. A parsed ticket-comment push is handed to the top view model when that
 * screen already covers it; otherwise it is broadcast through the messenger, stored and shown. The
 * repository assigns each stored record an identifier, which the tap, seen and remove methods
 * later take to find it, and the last two publish counts grouped per ticket.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelneLin.Definitions.Messages;
using MelneLin.Definitions.PushNotifications;
using MelneLin.Definitions.Types;
using MelneLin.Services.Interfaces;
using MelneLin.ViewModels.Support;
using MelneLin.ViewModels.Support.MasterDetail;
using AutoMapper;
using Microsoft.Extensions.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using Storage.Definitions.Entities;
using Storage.Interfaces;

namespace MelneLin.Services
{
    public class PushNotificationHandler : IPushNotificationHandler
    {
        private readonly IPlatformDeviceInfo _platformDeviceInfo;
        private readonly IPlatformAppLifecycleService _platformAppLifecycleService;
        private readonly IPushNotificationRepository _pushNotificationRepository;
        private readonly IPushNotificationPlatformService _pushNotificationPlatformService;
        private readonly IHumanizerService _humanizerService;
        private readonly IMvxMessenger _messenger;
        private readonly IMvxNavigationService _navigationService;
        private readonly INavigationServiceHelper _navigationServiceHelper;
        private readonly IMapper _mapper;
        private readonly JsonConverterService _jsonConverterService;
        private readonly IUserContext _userContext;
        private readonly ILogger<PushNotificationHandler> _logger;
        private readonly INetworkObserver _networkObserver;
        private readonly IXamarinEssentialsDeviceInfo _xamarinEssentialsDeviceInfo;

        public PushNotificationHandler(IPlatformAppLifecycleService platformAppLifecycleService,
            IPushNotificationRepository pushNotificationRepository,
            IPushNotificationPlatformService pushNotificationPlatformService, IHumanizerService humanizerService,
            IMvxMessenger messenger,
            IMvxNavigationService navigationService, INavigationServiceHelper navigationServiceHelper, IMapper mapper,
            JsonConverterService jsonConverterService, IUserContext userContext, IPlatformDeviceInfo platformDeviceInfo,
            INetworkObserver networkObserver, IXamarinEssentialsDeviceInfo xamarinEssentialsDeviceInfo,
            ILogger<PushNotificationHandler> logger)
        {
            _networkObserver = networkObserver;
            _xamarinEssentialsDeviceInfo = xamarinEssentialsDeviceInfo;
            _platformDeviceInfo = platformDeviceInfo;
            _platformAppLifecycleService = platformAppLifecycleService;
            _pushNotificationRepository = pushNotificationRepository;
            _pushNotificationPlatformService = pushNotificationPlatformService;
            _humanizerService = humanizerService;
            _messenger = messenger;
            _navigationService = navigationService;
            _navigationServiceHelper = navigationServiceHelper;
            _mapper = mapper;
            _jsonConverterService = jsonConverterService;
            _userContext = userContext;
            _logger = logger;
        }

        /// <summary>
        /// The incoming title is kept only when the type fails to parse; otherwise the humanizer's
        /// title for the type replaces it. The body fills both Body and BigBody.
        /// </summary>
        public void ProcessPushNotification(string title, string body, string stringPayload, string pushNotificationType)
        {
            if (!_userContext.IsAuthenticated)
                return;

            var pushNotification = new PushNotification
            {
                Title = title,
                Body = body,
                BigBody = body,
                Payload = stringPayload
            };

            // A null or unknown type string ends here: the notification is shown with the sender's
            // title and gets no stored record. Enum.TryParse also accepts numeric strings, so a
            // number with no named member passes and reaches the default case below.
            if (!Enum.TryParse(pushNotificationType, out PushNotificationType pushNotificationTypeEnum))
            {
                ShowNotification(pushNotification);
                return;
            }

            pushNotification.Title = _humanizerService.GetPushNotificationTitle(pushNotificationTypeEnum);
            pushNotification.Type = pushNotificationTypeEnum;

            // Both flags start true, so any push that no open screen consumes is stored and shown.
            // SetFlags is called only when a screen takes the push: it is then never stored and
            // reaches the tray only while the app is in the background.
            var willShow = true;
            var willStore = true;

            void SetFlags()
            {
                willShow = !_platformAppLifecycleService.IsForeground();
                willStore = false;
            }

            switch (pushNotification.Type)
            {
                case PushNotificationType.ZendeskTicketNewComment:

                    // A payload that cannot be deserialized drops the notification completely, so
                    // nothing is stored or shown.
                    if (!_jsonConverterService.TryDeserializeObject<ZendeskTicketNewCommentPayload>(pushNotification.Payload, out var payload))
                        return;

                    switch (_navigationServiceHelper.GetTopViewModel())
                    {
                        // Only a ticket screen showing the same ticket id takes the push on
                        // receipt; a ticket screen for another ticket falls to the default branch.
                        case TicketViewModel ticketViewModel when ticketViewModel.Ticket?.Id == payload?.TicketId:
                            SetFlags();
                            ticketViewModel.PushPayload = payload;
                            ticketViewModel.ProcessPushAsync();
                            break;

                        case SupportRootViewModel supportRootViewModel when supportRootViewModel.ShouldProcessPush(payload):
                            SetFlags();
                            supportRootViewModel.ProcessPushAsync();
                            break;

                        // No screen took the push, so subscribers are told through the messenger,
                        // and the flags stay true, so it is stored and shown as well.
                        default:
                            PublishPubSubNotificationMessage(PushNotificationType.ZendeskTicketNewComment, payload);
                            break;
                    }
                    break;

                // Other parsed types are only logged, but they are still stored and shown under
                // the default flags.
                default:
                    _logger.LogDebug($"Processing for notifications of type {pushNotification.Type} is not implemented");
                    break;
            }

            if (willStore)
            {
                // Mapping runs after Type and the humanized title are set, so the stored record
                // holds them. The id returned by Insert is set before ShowNotification, so the
                // notification passed to the platform service carries it.
                var notificationId = _pushNotificationRepository.Insert(_mapper.Map<PushNotification, PushNotificationEntity>(pushNotification));
                pushNotification.Identifier = notificationId;
            }

            if (willShow)
                ShowNotification(pushNotification);
        }
        
        /// <summary>
        /// Looks up the record stored on receipt. An unknown identifier, a stored Type string that
        /// does not parse, or an unreadable payload ends the method silently.
        /// </summary>
        public void ProcessPushNotificationTap(int identifier)
        {
            var entity = _pushNotificationRepository.Get(x => x.Id == identifier)?.FirstOrDefault();

            if (entity is null || !Enum.TryParse(entity.Type, out PushNotificationType pushNotificationTypeEnum))
                return;

            switch (pushNotificationTypeEnum)
            {
                case PushNotificationType.ZendeskTicketNewComment:
                    if (!_jsonConverterService.TryDeserializeObject<ZendeskTicketNewCommentPayload>(entity.Payload, out var payload))
                        return;

                    // Only on Android is the network observer started, and it happens before any
                    // screen is told about the tap.
                    if (_xamarinEssentialsDeviceInfo.Platform == Xamarin.Essentials.DevicePlatform.Android)
                        _networkObserver.Start();

                    switch (_navigationServiceHelper.GetTopViewModel())
                    {
                        // Unlike on receipt, an open ticket or support screen takes the tap
                        // whatever ticket it shows, and the payload carries the target ticket.
                        case TicketViewModel ticketViewModel:
                            ticketViewModel.PushPayload = payload;
                            ticketViewModel.ProcessPushTapAsync();
                            break;

                        case SupportRootViewModel supportRootViewModel:
                            supportRootViewModel.ProcessPushTapAsync(payload);
                            break;

                        // When neither screen is on top, phones navigate straight to the single
                        // ticket screen, and other devices open the support root with the payload.
                        default:
                            if (_platformDeviceInfo.IsPhone())
                            {
                                _navigationService.Navigate<TicketViewModel, TicketViewModel.NavParameter>(new TicketViewModel.NavParameter(payload));
                            }
                            else
                            {
                                _navigationService.Navigate<SupportRootViewModel, BaseSupportTicketsViewModel.NavParameter>(new BaseSupportTicketsViewModel.NavParameter(payload));
                            }
                            break;
                    }
                    break;

                default:
                    _logger.LogDebug($"Processing tap for notifications of type {pushNotificationTypeEnum} is not implemented");
                    break;
            }
        }

        /// <summary>
        /// Marks the stored notifications seen, takes them from the tray and tells listeners how
        /// many were seen per ticket. A null list marks nothing.
        /// </summary>
        public void MarkAsSeenPushNotifications(int[] identifiers)
        {
            var entities = GetStoredNotifications(identifiers);

            foreach (var entity in entities)
            {
                entity.IsSeen = true;
                _pushNotificationRepository.Update(entity);
            }

            // Tray removal uses only the ids of records that were found, so identifiers missing
            // from the repository are neither updated nor removed from the tray.
            _pushNotificationPlatformService.RemoveNotificationsFromTray(entities.Select(x => x.Id));

            // Records are mapped back to PushNotification so their Type and Payload can be read.
            // For example, three records, two for ticket 7 and one for ticket 9, publish two
            // messages with counts 2 and 1.
            foreach (var (ticketId, notifications) in CollectSpecificNotifications(entities.Select(x => _mapper.Map<PushNotification>(x))))
                _messenger.Publish(new ZendeskTicketNotificationSeenMessage(this, ticketId, notifications.Count));
        }

        /// <summary>
        /// Deletes the stored notifications, takes them from the tray and tells listeners how many
        /// were removed per ticket. A null list removes nothing.
        /// </summary>
        public void RemovePushNotifications(int[] identifiers)
        {
            var entities = GetStoredNotifications(identifiers);

            foreach (var entity in entities)
                _pushNotificationRepository.Delete(entity.Id);

            _pushNotificationPlatformService.RemoveNotificationsFromTray(entities.Select(x => x.Id));

            foreach (var (ticketId, notifications) in CollectSpecificNotifications(entities.Select(x => _mapper.Map<PushNotification>(x))))
                _messenger.Publish(new ZendeskTicketNotificationsRemovedMessage(this, ticketId, notifications.Count));
        }

        /// <summary>
        /// Clears every stored record and the whole tray without publishing any message, unlike the
        /// overload that takes identifiers.
        /// </summary>
        public void RemovePushNotifications()
        {
            _pushNotificationRepository.DeleteAll();
            _pushNotificationPlatformService.RemoveNotificationsFromTray();
        }

        /// <summary>
        /// Groups ticket-comment notifications by ticket id, in order of each ticket's first
        /// appearance. Other types and unreadable payloads are left out of the result.
        /// </summary>
        private IEnumerable<(long, IList<PushNotification>)> CollectSpecificNotifications(IEnumerable<PushNotification> pushNotifications)
        {
            IList<(long ticketId, IList<PushNotification> pushNotifications)> ticketGroups = new List<(long, IList<PushNotification>)>();

            foreach (var pushNotification in pushNotifications)
            {
                switch (pushNotification.Type)
                {
                    case PushNotificationType.ZendeskTicketNewComment:
                        if (_jsonConverterService.TryDeserializeObject<ZendeskTicketNewCommentPayload>(pushNotification.Payload, out var payload))
                        {
                            var ticketPair = ticketGroups.FirstOrDefault(x => x.ticketId == payload.TicketId);

                            // The default tuple is (0, null), so any found pair differs from it
                            // even for ticket id 0. The tuple is a copy, but Item2 refers to the
                            // same list, so Add grows the stored group.
                            if (ticketPair != default)
                            {
                                ticketPair.Item2.Add(pushNotification);
                            }
                            else
                            {
                                ticketGroups.Add((payload.TicketId, new List<PushNotification> { pushNotification }));
                            }
                        }

                        break;
                    default:
                        _logger.LogDebug($"Collecting for notifications of type {pushNotification.Type} is not implemented");
                        break;
                }
            }

            return ticketGroups;
        }

        /// <summary>
        /// Turns null into an empty list and removes duplicates, so each record is updated or
        /// deleted once. A null result from Get counts as no match. For example, [4, 4, 9] with
        /// only record 4 stored gives one entity.
        /// </summary>
        private IList<PushNotificationEntity> GetStoredNotifications(int[] identifiers)
        {
            return (identifiers ?? Array.Empty<int>())
                .Distinct()
                .SelectMany(id => _pushNotificationRepository.Get(x => x.Id == id) ?? Enumerable.Empty<PushNotificationEntity>())
                .ToList();
        }

        private void ShowNotification(PushNotification pushNotification)
        {
            _pushNotificationPlatformService.ShowNotification(pushNotification);
        }

        /// <summary>
        /// The message is generic over TPayload, so subscribers have to subscribe to the matching
        /// closed type, here PushNotificationMessage&lt;ZendeskTicketNewCommentPayload&gt;.
        /// </summary>
        private void PublishPubSubNotificationMessage<TPayload>(PushNotificationType pushNotificationType, TPayload payload)
        {
            _messenger.Publish(new PushNotificationMessage<TPayload>(this, pushNotificationType)
            {
                Payload = payload
            });
        }
    }
}
