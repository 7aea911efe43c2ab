namespace MelneLin.Presentation.Interactions
{
    /// <summary>
    /// Results of IDialogService.ShowSheetAsync: the index of the option chosen in the sheet.
    /// </summary>
    public static class SheetAction
    {
        public const int ActionAtIndex0 = 0;
    }
}
