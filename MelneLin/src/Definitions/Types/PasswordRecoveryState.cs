namespace MelneLin.Definitions.Types
{
    /// <summary>
    /// Steps of password recovery, in the order of the flow.
    /// </summary>
    public enum PasswordRecoveryState
    {
        Initial,
        /// <summary>
        /// Other names of Initial: the e-mail is being entered.
        /// </summary>
        None = Initial,
        Entering = Initial,
        SendingEmail,
        EmailSent
    }
}
