/*
 * Names three navigation strategies: main, account and support tickets, with Main as the default
 * 0.
 */
namespace MelneLin.Definitions.Types
{
    public enum IdiomNavigationStrategyType
    {
        Main,
        Account,
        SupportTickets
    }
}
