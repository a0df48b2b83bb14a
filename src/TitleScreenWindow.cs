using UnityEngine;

/// <summary>
/// The title screen: when the title scene loads it opens the menu that showOnMenu names, then returns
/// showOnMenu to title.
/// </summary>
public class TitleScreenWindow : Window {

	public static showOnMenu showOnMenu;

	public Window[] titleWindows;
	public Window[] rescuedKnightWindows;
	public Window[] highscoreWindows;
	public Window[] playerlistWindows;

	void Start()
	{
		Window[] menu = titleWindows;
		switch (showOnMenu)
		{
			case showOnMenu.rescuedKnight:
				menu = rescuedKnightWindows;
				break;
			case showOnMenu.highscore:
				menu = highscoreWindows;
				break;
			case showOnMenu.playerlist:
				menu = playerlistWindows;
				break;
		}
		showOnMenu = showOnMenu.title;
		Window.SwitchWindows("TitleScreenWindow", menu, true);
	}
}
