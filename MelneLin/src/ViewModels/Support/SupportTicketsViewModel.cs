/*
 * Lists support tickets and handles navigation to create a new ticket or open an existing one.
 * Pages come from the base class through LoadTicketsAsync and Page. A refresh resets to the first
 * page and replaces the collection, and load-more is blocked while a refresh or a load runs. A
 * messenger subscription puts newly created tickets at the top of the list.
 */
using System.Collections.Generic;
using System.Linq;
using Business.Interfaces.Zendesk;
using MelneLin.Definitions;
using MelneLin.Definitions.Messages;
using DynamicData;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using Storage.Interfaces;
using AutoMapper;
using Microsoft.Extensions.Logging;

namespace MelneLin.ViewModels.Support;

public class SupportTicketsViewModel : BaseSupportTicketsViewModel<TicketItemViewModel>
{
    private bool _isRefreshing;

    public SupportTicketsViewModel(
        ITicketsService ticketsService,
        IMvxNavigationService navigationService,
        IMvxMessenger messenger,
        IPushNotificationRepository pushNotificationRepository,
        IMapper mapper,
        ILogger<SupportTicketsViewModel> logger)
        : base(ticketsService, navigationService, messenger, pushNotificationRepository, mapper, logger)
    {
        NewRequestCommand = new MvxAsyncCommand(async () =>
        {
            var parameter = new TicketViewModel.NavParameter();
            // CC emails passed to this screen are forwarded to the new-ticket screen; a null or
            // empty list leaves the parameter's own list as it was created.
            var emailList = NavigationParameter?.EmailCcs;

            if (emailList is not null && emailList.Count > 0)
            {
                parameter.EmailCcs.AddRange(emailList);
            }

            await navigationService.Navigate<TicketViewModel, TicketViewModel.NavParameter>(parameter);
        });

        // Opens the ticket screen with the tapped item's response data.
        TicketTapCommand = new MvxAsyncCommand<TicketItemViewModel>(async item => await navigationService.Navigate<TicketViewModel, TicketViewModel.NavParameter>(new TicketViewModel.NavParameter(item.Item)));

        // The can-execute check stops a refresh from starting while paging or another refresh is
        // running.
        RefreshTicketsCommand = new MvxAsyncCommand(async () =>
        {
            IsRefreshing = true;
            await PerformAsync(new ViewModelHandledAction.Builder()
                .SetAction(async () =>
                {
                    // Resetting Page keeps the page counter in step with the list that replaces
                    // the old one.
                    Page = 1;

                    var loadedTickets = (await LoadTicketsAsync(Page)).ToList();

                    // The clear happens only after the load returns, so the old tickets stay
                    // visible during loading and stay in place if the load throws.
                    TicketsCollection.Clear();
                    TicketsCollection.AddRange(loadedTickets);
                })
                .Build());

            IsRefreshing = false;
        }, () => !IsLoadingMore && !IsRefreshing);

        // Keeping the token in Subscriptions keeps the subscription alive, because MvvmCross
        // messenger subscriptions are released once their token is collected.
        Subscriptions.Add(messenger.Subscribe<ZendeskNewTicketCreatedMessage>(OnNewTicketCreated));
    }

    public IMvxAsyncCommand<TicketItemViewModel> TicketTapCommand { get; }

    public IMvxAsyncCommand NewRequestCommand { get; }

    public IMvxAsyncCommand RefreshTicketsCommand { get; }

    public bool IsRefreshing
    {
        get => _isRefreshing;
        set => SetProperty(ref _isRefreshing, value);
    }

    public override TicketItemViewModel FindTicketById(long id) => TicketsCollection.FirstOrDefault(x => x.Item.Id == id);

    /// <summary>
    /// Needs both busy flags clear, the base's IsPossibleToLoadMore, and a connection reported by
    /// NetworkObserver.
    /// </summary>
    protected override bool CanLoadMore() => !IsLoadingMore && !IsRefreshing && IsPossibleToLoadMore && NetworkObserver.HasInternet;

    protected override bool CheckIfUnique(long id)
    {
        // True when no shown ticket has this id, so an empty list accepts any id.
        return TicketsCollection.All(t => t.Item.Id != id);
    }

    private void OnNewTicketCreated(ZendeskNewTicketCreatedMessage message)
    {
        // Newly created tickets appear first, ahead of the loaded pages.
        TicketsCollection.Insert(0, new TicketItemViewModel(message.Ticket));
    }
}
