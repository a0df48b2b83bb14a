/// <summary>
/// Changes the page of players sown to the left or right.
/// </summary>
public class ChangeLobbyNamesButton : Button
{
    /// <summary>
    /// Re-evaluated every frame, so the button enables or disables itself as the lobby window's
    /// paging changes; a direction matching neither case leaves Clickable untouched.
    /// </summary>
    public BrowseDirection direction;
    public LobbyWindow lobbyWindow;

    public override void Update()
    {
        base.Update();

        switch(direction)
        {
            case BrowseDirection.forward:
                Clickable = lobbyWindow.MoreEntriesAvailable();
                break;
            case BrowseDirection.backward:
                Clickable = lobbyWindow.PreviousEntriesAvailbale();
                break;
        }
    }

    /// <summary>
    /// Uses the same direction switch as Update, so each direction pages the way its availability
    /// check tests.
    /// </summary>
    public override void Click()
    {
        switch(direction)
        {
            case BrowseDirection.forward:
                lobbyWindow.ShowNextPlayers();
                break;
            case BrowseDirection.backward:
                lobbyWindow.ShowPreviousPlayers();
                break;
        }
    }
}
