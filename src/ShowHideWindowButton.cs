/// <summary>
/// Shows or hides its one window on click, as chosen by action; the enum has only these two values.
/// </summary>
public class ShowHideWindowButton : Button
{
    public Window window;
    public VisibleAction action;

    public enum VisibleAction
    {
        Show, Hide
    }

    public override void Click()
    {
        switch (action)
        { 
            case VisibleAction.Hide:
                window.Hide();
                break;
            case VisibleAction.Show:
                window.Show();
                break;
        }
    }
}
