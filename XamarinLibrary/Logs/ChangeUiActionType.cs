namespace XamarinLibrary.Logs
{
    /// <summary>
    /// What happened to a screen element, for the navigation log. open/close are kept beside
    /// Open/Close because both spellings are in use.
    /// </summary>
    public enum ChangeUiActionType
    {
        open,
        close,
        Open,
        Close,
        Create,
        Destoy,
        Show,
        Hide,
        Pop,
        Button,
        ButtonPopuped,
        ButtonPopupedRemoved,
        OnClick,
        PushButton,
        Select,
        Switch,
        Switching,
    }
}
