using System;
using System.Linq;
using System.Reactive;
using AutoMapper;
using Business.Definitions.Responses.Zendesk;
using Business.Interfaces.Zendesk;
using MelneLin.Definitions.Interactions;
using Microsoft.Extensions.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using ReactiveUI;
using Storage.Interfaces;

namespace MelneLin.ViewModels.Support.MasterDetail
{
    /// <summary>
    /// Tablet master list: the draft of a new request on top, then the tickets; the item shown in
    /// the detail is the selected one.
    /// </summary>
    public class SupportMasterViewModel : BaseSupportTicketsViewModel<SupportSelectableItem>
    {
        private readonly ExtendedInteraction<SupportPushTicketSelectedResult> _pushTicketSelectedInteraction =
            new ExtendedInteraction<SupportPushTicketSelectedResult>();

        public SupportMasterViewModel(
            ITicketsService ticketsService,
            IMvxNavigationService navigationService,
            IMvxMessenger messenger,
            IPushNotificationRepository pushNotificationRepository,
            IMapper mapper,
            ILogger<SupportMasterViewModel> logger)
            : base(ticketsService, navigationService, messenger, pushNotificationRepository, mapper, logger)
        {
            Draft = new Lazy<DraftTicketItemViewModel>(() => new DraftTicketItemViewModel());

            // The tapped item becomes the selected one and is handed on to the root.
            TicketTapCommand = ReactiveCommand.Create<SupportSelectableItem, SupportSelectableItem>(item =>
            {
                TicketsCollection.Select(item);
                return item;
            });

            // The draft is put on top of the list (if it is not there yet) and selected.
            NewRequestCommand = ReactiveCommand.Create(() =>
            {
                ShowDraft();
                TicketsCollection.Select(Draft.Value);
            });
        }

        public Lazy<DraftTicketItemViewModel> Draft { get; }

        public ReactiveCommand<SupportSelectableItem, SupportSelectableItem> TicketTapCommand { get; }

        public ReactiveCommand<Unit, Unit> NewRequestCommand { get; }

        public IExtendedInteraction<SupportPushTicketSelectedResult> PushTicketSelectedInteraction => _pushTicketSelectedInteraction;

        /// <summary>
        /// A ticket created from the draft goes right below it, and is selected when the draft
        /// was, since the detail then shows the new ticket.
        /// </summary>
        public void AddNewTicket(TicketItemResponse ticket)
        {
            if (!CheckIfUnique(ticket.Id))
            {
                return;
            }

            var item = AddTicket(ticket);

            if (Draft.IsValueCreated && Draft.Value.IsSelected)
            {
                TicketsCollection.Select(item);
            }
        }

        /// <summary>
        /// Adds a ticket to the top of the tickets (below the draft) and returns its item.
        /// </summary>
        public TicketItemViewModel AddTicket(TicketItemResponse ticket)
        {
            var item = new TicketItemViewModel(ticket);
            TicketsCollection.Insert(TicketsCollection.FirstOrDefault() is DraftTicketItemViewModel ? 1 : 0, item);

            return item;
        }

        public override TicketItemViewModel FindTicketById(long id) =>
            TicketsCollection.OfType<TicketItemViewModel>().FirstOrDefault(x => x.Item.Id == id);

        /// <summary>
        /// Tells the view the index of a ticket selected for a push, so it can scroll to it.
        /// </summary>
        public void RaisePushTicketSelectedInteraction(TicketItemViewModel item)
        {
            _pushTicketSelectedInteraction.Raise(new SupportPushTicketSelectedResult(TicketsCollection.IndexOf(item)));
        }

        protected override void OnFirstPageLoaded()
        {
            ShowDraft();
        }

        protected override bool CanLoadMore() => !IsLoadingMore && IsPossibleToLoadMore && NetworkObserver.HasInternet;

        protected override bool CheckIfUnique(long id) =>
            TicketsCollection.OfType<TicketItemViewModel>().All(t => t.Item.Id != id);

        private void ShowDraft()
        {
            if (!TicketsCollection.Contains(Draft.Value))
            {
                TicketsCollection.Insert(0, Draft.Value);
            }
        }
    }
}
