/*
 * Declares a change-notifying user context: nullable MyBrinotro and Zendesk users, an
 * authentication flag, asynchronous storing of either user and restoring, plus a synchronous
 * Reset.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using MelneLin.Definitions.Models;

namespace MelneLin.Services.Interfaces
{
    public interface IUserContext : INotifyPropertyChanged
    {
        MyBrinotroUser? MaUser { get; }
        ZendeskUser? ZendeskUser { get; }
        Boolean IsAuthenticated { get; }
        Task StoreAsync(MyBrinotroUser user);
        Task StoreAsync(ZendeskUser user);
        void Reset();
        Task RestoreAsync();
    }
}
