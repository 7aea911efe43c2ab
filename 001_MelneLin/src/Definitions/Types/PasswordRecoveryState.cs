namespace MelneLin.Definitions.Types
{
    /// <summary>
    /// Steps of password recovery, in the order of the flow.
    /// </summary>
    public enum PasswordRecoveryState
    {
        Initial,
        SendingEmail,
        EmailSent
    }
}
