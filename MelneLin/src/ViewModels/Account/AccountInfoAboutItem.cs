/*
 * Marks the account list row that leads to the about page.
 */
namespace MelneLin.ViewModels.Account
{
    public class AccountInfoAboutItem : AccountInfoItem
    {
    }
}
