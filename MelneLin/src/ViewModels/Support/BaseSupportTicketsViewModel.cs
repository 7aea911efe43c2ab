using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Business.Definitions.Requests.Zendesk;
using Business.Definitions.Responses.Zendesk;
using Business.Interfaces.Zendesk;
using MelneLin.Cache;
using MelneLin.Definitions;
using MelneLin.Definitions.Messages;
using MelneLin.Definitions.PushNotifications;
using MelneLin.Definitions.Types;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Storage.Interfaces;

namespace MelneLin.ViewModels.Support
{
    /// <summary>
    /// A screen listing the user's support tickets (phone list or tablet master).
    /// </summary>
    public abstract class BaseSupportTicketsViewModel : PageViewModel<BaseSupportTicketsViewModel.NavParameter>
    {
        protected BaseSupportTicketsViewModel(IMvxNavigationService navigationService, ILogger logger)
            : base(navigationService, logger)
        {
        }

        public class NavParameter
        {
            /// <summary>
            /// EmailCcs is always a non-null list, so callers can add recipients straight away.
            /// </summary>
            public NavParameter()
            {
                EmailCcs = new List<string>();
            }

            public NavParameter(ZendeskTicketNewCommentPayload pushPayload) : this()
            {
                PushPayload = pushPayload;
            }

            public IList<string> EmailCcs { get; }

            public ZendeskTicketNewCommentPayload PushPayload { get; }
        }
    }

    /// <summary>
    /// Loads the signed-in support-desk user's requested tickets page by page (the first page
    /// falls back to the cached copy when offline) and keeps each ticket's badge of unseen
    /// notifications up to date from the messenger.
    /// </summary>
    public abstract class BaseSupportTicketsViewModel<TItem> : BaseSupportTicketsViewModel
        where TItem : SupportSelectableItem
    {
        private readonly ITicketsService _ticketsService;
        private readonly IPushNotificationRepository _pushNotificationRepository;
        private readonly IMapper _mapper;

        private bool _isLoadingMore;
        private bool _isPossibleToLoadMore;

        protected BaseSupportTicketsViewModel(
            ITicketsService ticketsService,
            IMvxNavigationService navigationService,
            IMvxMessenger messenger,
            IPushNotificationRepository pushNotificationRepository,
            IMapper mapper,
            ILogger logger)
            : base(navigationService, logger)
        {
            _ticketsService = ticketsService;
            _pushNotificationRepository = pushNotificationRepository;
            _mapper = mapper;

            TicketsCollection = new SelectableCollection<TItem>();
            Page = 1;

            LoadMoreTicketsCommand = new MvxAsyncCommand(LoadMoreTicketsAsync, CanLoadMore);

            Subscriptions.Add(messenger.Subscribe<PushNotificationMessage<ZendeskTicketNewCommentPayload>>(message =>
            {
                if (message.Type != PushNotificationType.ZendeskTicketNewComment || message.Payload == null)
                {
                    return;
                }

                var ticket = FindTicketById(message.Payload.TicketId);
                if (ticket != null)
                {
                    ticket.BadgeCount++;
                }
            }));
            Subscriptions.Add(messenger.Subscribe<ZendeskTicketNotificationSeenMessage>(message =>
                DecreaseBadgeCount(message.TicketId, message.NotificationsSeen)));
            Subscriptions.Add(messenger.Subscribe<ZendeskTicketNotificationsRemovedMessage>(message =>
                DecreaseBadgeCount(message.TicketId, message.NotificationsRemoved)));
            Subscriptions.Add(messenger.Subscribe<ZendeskTicketUpdatedMessage>(OnTicketUpdated));
        }

        public SelectableCollection<TItem> TicketsCollection { get; }

        /// <summary>
        /// The last page loaded, starting at 1.
        /// </summary>
        public int Page { get; protected set; }

        public bool IsLoadingMore
        {
            get => _isLoadingMore;
            protected set => SetProperty(ref _isLoadingMore, value);
        }

        /// <summary>
        /// True while the service reports a next page.
        /// </summary>
        public bool IsPossibleToLoadMore
        {
            get => _isPossibleToLoadMore;
            protected set => SetProperty(ref _isPossibleToLoadMore, value);
        }

        public IMvxAsyncCommand LoadMoreTicketsCommand { get; }

        public abstract TicketItemViewModel FindTicketById(long id);

        /// <summary>
        /// The first page is loaded when the view is created; a failed load leaves the Error state.
        /// </summary>
        public override void ViewCreated()
        {
            base.ViewCreated();

            _ = LoadFirstPageAsync();
        }

        protected abstract bool CanLoadMore();

        protected abstract bool CheckIfUnique(long id);

        /// <summary>
        /// Called once the first page is in the list.
        /// </summary>
        protected virtual void OnFirstPageLoaded()
        {
        }

        /// <summary>
        /// Loads one page of tickets with their unseen-notification badges. A user with no
        /// support-desk account has no tickets.
        /// </summary>
        protected async Task<IEnumerable<TicketItemViewModel>> LoadTicketsAsync(int page)
        {
            var zendeskUser = UserContext.ZendeskUser;
            if (zendeskUser == null)
            {
                IsPossibleToLoadMore = false;
                return Enumerable.Empty<TicketItemViewModel>();
            }

            var request = new UsersRequestedTicketsRequest(zendeskUser.Id, page);
            var response = page == 1
                ? await FallbackToCachePolicyFactory.Create<TicketsResponse>()
                    .ExecuteAsync(token => _ticketsService.GetUsersRequestedTicketsAsync(request, token), CancellationToken)
                : await _ticketsService.GetUsersRequestedTicketsAsync(request, CancellationToken);

            IsPossibleToLoadMore = response?.NextPage != null;

            var badges = GetUnseenNotificationsCountByTicket();

            return (response?.Tickets ?? Enumerable.Empty<TicketItemResponse>())
                .Select(ticket => new TicketItemViewModel(ticket)
                {
                    BadgeCount = badges.TryGetValue(ticket.Id, out var count) ? count : 0
                })
                .ToList();
        }

        private async Task LoadFirstPageAsync()
        {
            State = PageStateType.Loading;

            var isLoaded = false;
            await PerformAsync(new ViewModelHandledAction.Builder()
                .SetAction(async () =>
                {
                    Page = 1;
                    var tickets = await LoadTicketsAsync(Page);

                    TicketsCollection.Clear();
                    TicketsCollection.AddRange(tickets.Cast<TItem>());
                    OnFirstPageLoaded();
                    isLoaded = true;
                })
                .SetIsWithInteraction(true)
                .Build());

            State = isLoaded ? PageStateType.Content : PageStateType.Error;
        }

        /// <summary>
        /// Tickets already listed (the order follows the last update, so pages can shift) are not
        /// added twice.
        /// </summary>
        private async Task LoadMoreTicketsAsync()
        {
            IsLoadingMore = true;

            await PerformAsync(new ViewModelHandledAction.Builder()
                .SetAction(async () =>
                {
                    var tickets = await LoadTicketsAsync(Page + 1);
                    Page++;

                    TicketsCollection.AddRange(tickets.Where(x => CheckIfUnique(x.Item.Id)).Cast<TItem>());
                })
                .SetIsWithInteraction(true)
                .Build());

            IsLoadingMore = false;
        }

        private IDictionary<long, int> GetUnseenNotificationsCountByTicket()
        {
            return (_pushNotificationRepository.GetUnseenNotifications() ?? Enumerable.Empty<Storage.Definitions.Entities.PushNotificationEntity>())
                .Select(x => _mapper.Map<PushNotification<ZendeskTicketNewCommentPayload>>(x))
                .Where(x => x.Payload != null)
                .GroupBy(x => x.Payload.TicketId)
                .ToDictionary(x => x.Key, x => x.Count());
        }

        /// <summary>
        /// Clamps at zero.
        /// </summary>
        private void DecreaseBadgeCount(long ticketId, int diff)
        {
            var ticket = FindTicketById(ticketId);
            if (ticket != null)
            {
                ticket.BadgeCount = Math.Max(0, ticket.BadgeCount - diff);
            }
        }

        /// <summary>
        /// The listed item is replaced by one built from the updated ticket, keeping its badge and
        /// selection.
        /// </summary>
        private void OnTicketUpdated(ZendeskTicketUpdatedMessage message)
        {
            var ticket = message.Ticket == null ? null : FindTicketById(message.Ticket.Id);
            if (ticket == null)
            {
                return;
            }

            var index = TicketsCollection.IndexOf((TItem)(SupportSelectableItem)ticket);
            TicketsCollection[index] = (TItem)(SupportSelectableItem)new TicketItemViewModel(message.Ticket)
            {
                BadgeCount = ticket.BadgeCount,
                IsSelected = ticket.IsSelected
            };
        }
    }

    /// <summary>
    /// A list of items of which at most one is selected.
    /// </summary>
    public class SelectableCollection<TItem> : MvxObservableCollection<TItem>
        where TItem : SupportSelectableItem
    {
        /// <summary>
        /// Selects the item and clears the selection of every other one.
        /// </summary>
        public void Select(TItem item)
        {
            foreach (var listed in this)
            {
                listed.IsSelected = ReferenceEquals(listed, item);
            }
        }
    }
}
