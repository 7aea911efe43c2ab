/*
 * Account list row for finding a reseller, able to show loading.
 */
namespace MelneLin.ViewModels.Account
{
    public class AccountInfoFindResellerItem : AccountInfoLoadableItem
    {
    }
}
