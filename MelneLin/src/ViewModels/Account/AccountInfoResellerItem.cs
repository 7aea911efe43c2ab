/*
 * Account row for one of the user's resellers, keeping the reseller model given at construction so
 * a tap can open it.
 */
using MelneLin.Definitions.Models;

namespace MelneLin.ViewModels.Account
{
    public class AccountInfoResellerItem : AccountInfoItem
    {
        public AccountInfoResellerItem(MyBrinotroResellerItem resellerItem)
        {
            ResellerItem = resellerItem;
        }

        public MyBrinotroResellerItem ResellerItem { get; }
    }
}
