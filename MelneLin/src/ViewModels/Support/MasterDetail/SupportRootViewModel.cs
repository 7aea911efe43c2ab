/*
 * Coordinates the master-detail support screen. Prepare loads the master list and detail view
 * models, then wires messenger and command streams. These streams keep list selection, the detail
 * content and State (which pane shows) in step when tickets are tapped, drafted, created or loaded
 * from a push. A push tap refreshes the open ticket, opens a listed one, or loads it through the
 * detail. Master and Detail stay null until Prepare runs, so the push methods and ViewCreated
 * depend on it.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using MelneLin.Definitions.Messages;
using MelneLin.Definitions.PushNotifications;
using MelneLin.Definitions.Types;
using MelneLin.Services.Interfaces;
using DynamicData;
using Microsoft.Extensions.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using ReactiveUI;

namespace MelneLin.ViewModels.Support.MasterDetail
{
    public class SupportRootViewModel : PageViewModel<BaseSupportTicketsViewModel.NavParameter>
    {
        private readonly IMvxViewModelLoader _viewModelLoader;
        private readonly IMvxMessenger _messenger;
        
        /// <summary>
        /// Backs State; SetProperty raises change notification so the view can switch panes.
        /// </summary>
        private SupportRootState _state;

        public SupportRootViewModel(
            IPushNotificationHandler pushNotificationHandler,
            IMvxViewModelLoader viewModelLoader,
            IMvxMessenger messenger,
            IMvxNavigationService navigationService,
            ILogger<SupportRootViewModel> logger) : base(navigationService, logger)
        {
            PushNotificationHandler = pushNotificationHandler;
            _viewModelLoader = viewModelLoader;
            _messenger = messenger;
        }

        public IPushNotificationHandler PushNotificationHandler { get; }

        public SupportRootState State
        {
            get => _state;
            set => SetProperty(ref _state, value);
        }

        public SupportMasterViewModel Master { get; private set; }
        public SupportDetailViewModel Detail { get; private set; }

        public async Task ProcessPushTapAsync(ZendeskTicketNewCommentPayload payload)
        {
            // If the pushed ticket is already open in the detail, it is only refreshed, with no
            // reselection or pane change.
            if (Detail.Ticket?.Id == payload.TicketId)
            {
                await Detail.ProcessPushAsync();
                return;
            }

            // A ticket found in the list is selected and opened. Otherwise the detail loads it
            // from the payload, and the LoadTicketFromPushTapCommand subscription in Prepare then
            // adds it to the list and selects it.
            var targetTicket = Master.FindTicketById(payload.TicketId);
            if (targetTicket != null)
            {
                Master.TicketsCollection.Select(targetTicket);
                Master.RaisePushTicketSelectedInteraction(targetTicket);
                await Detail.OpenTicketCommand.Execute(targetTicket);

                State = SupportRootState.Detail;
            }
            else
            {
                await Detail.LoadTicketFromPushTapCommand.Execute(payload);
            }
        }

        public Task ProcessPushAsync()
        {
            return Detail.ProcessPushAsync();
        }
        
        public bool ShouldProcessPush(ZendeskTicketNewCommentPayload payload)
        {
            // Uses the same match as the first branch of ProcessPushTapAsync.
            return Detail.Ticket?.Id == payload.TicketId;
        }
        
        public override void Prepare()
        {
            base.Prepare();

            // Both view models must exist before the subscriptions below, because those read their
            // commands and properties.
            var master = CreateMaster();
            var detail = CreateDetail();

            Master = master;
            Detail = detail;

            Subscriptions.AddRange(new IDisposable[]
            {
                _messenger.Subscribe<ZendeskNewTicketCreatedMessage>(message =>
                {
                    Master.AddNewTicket(message.Ticket);

                    // Only a newly created ticket that is also the one shown in the detail brings
                    // the detail pane forward.
                    if (message.Ticket.Id == Detail.Ticket?.Id)
                    {
                        State = SupportRootState.Detail;
                    }
                }),
                Master.TicketTapCommand.Subscribe(item =>
                {
                    // State changes before the type check, so tapping the ticket that is already
                    // open still shows the detail pane.
                    State = SupportRootState.Detail;

                    switch (item)
                    {
                        case TicketItemViewModel ticketItemViewModel:
                            // Re-tapping the current ticket does not reload it. Subscribe is
                            // required because a ReactiveCommand's Execute does nothing until it
                            // is subscribed to.
                            if (ticketItemViewModel.Item.Id != Detail.Ticket?.Id)
                            {
                                Detail.OpenTicketCommand.Execute(ticketItemViewModel).Subscribe();
                            }
                            break;
                        // A draft tap opens a new draft only when the detail is not already in the
                        // new-request state. It passes the CCs from the navigation parameter, or
                        // null if there is none.
                        case DraftTicketItemViewModel _ when Detail.DetailState != SupportDetailState.NewRequest:
                            Detail.OpenDraftCommand.Execute(NavigationParameter?.EmailCcs).Subscribe();
                            break;
                    }
                }),
                Master.NewRequestCommand
                    .Do(_ => State = SupportRootState.Detail)
                    .Where(_ => Detail.DetailState != SupportDetailState.NewRequest)
                    .Select(_ => NavigationParameter?.EmailCcs)
                    .InvokeCommand(Detail.OpenDraftCommand),
                Detail.LoadTicketFromPushTapCommand.WhereNotNull().Subscribe(ticketResponse =>
                {
                    // A ticket loaded from a push always ends up in the list, either found or
                    // added. It is selected only if it is the ticket the detail now shows.
                    var ticketModel = Master.FindTicketById(ticketResponse.Id) ?? Master.AddTicket(ticketResponse);

                    if (ticketResponse.Id == Detail.Ticket?.Id)
                    {
                        Master.TicketsCollection.Select(ticketModel);
                        Master.RaisePushTicketSelectedInteraction(ticketModel);
                        
                        State = SupportRootState.Detail;
                    }
                }),
                Detail.WhenAnyValue(x => x.IsCreatingNewTicket).Skip(1).Subscribe(isCreating =>
                {
                    Master.Draft.Value.IsCreating = isCreating;
                })
            });
        }
        
        public override async void ViewCreated()
        {
            base.ViewCreated();

            // ViewCreated runs after Prepare, so Detail already exists when a payload from
            // navigation is loaded here.
            if (NavigationParameter?.PushPayload != null)
            {
                await Detail.LoadTicketFromPushTapCommand.Execute(NavigationParameter.PushPayload);
            }
        }

        private SupportMasterViewModel CreateMaster()
        {
            // The master is loaded with no parameter. The detail below gets an empty NavParameter,
            // and both are cast to their concrete types.
            var viewModel = _viewModelLoader.LoadViewModel(
                new MvxViewModelInstanceRequest(typeof(SupportMasterViewModel)), null, null);

            return (SupportMasterViewModel) viewModel;
        }

        private SupportDetailViewModel CreateDetail()
        {
            var viewModel = _viewModelLoader.LoadViewModel(
                new MvxViewModelInstanceRequest(typeof(SupportDetailViewModel)), new SupportDetailViewModel.NavParameter(), null, null);

            return (SupportDetailViewModel) viewModel;
        }
    }
}
