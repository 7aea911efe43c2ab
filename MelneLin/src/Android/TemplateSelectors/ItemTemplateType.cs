namespace MelneLin.Android.TemplateSelectors
{
    /// <summary>
    /// View types of ticket comments: one received from support, or one sent by the user.
    /// </summary>
    public enum ItemTemplateType
    {
        Received,
        Sent,
    }
}
