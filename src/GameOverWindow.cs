/*
 * Fills in the end-of-game window when it is shown. GameLogic.GetResultOfLastGame picks the
 * headline, whether the star or skull renderer is visible, which effect plays and whether bonus
 * points appear. In local multiplayer a loss is presented like a win, credited to player two.
 * Every result except a running game stops the background music. A running game spawns no effect
 * and shows no bonus.
 */
using UnityEngine;

public class GameOverWindow : Window {

    public GameObject star;
    public GameObject skull;
    public Effect gameWonEffect; 
    public Effect gameLostEffect;
    public TextMesh textMesh;
    public TextMesh bonusPointsTextMesh;
	
    public override void Show()
    {
        base.Show();

        switch (GameLogic.GetResultOfLastGame())
        {
            case GameResult.win:
                textMesh.text = "You win!";
                // In local multiplayer, a win result is announced as player one's victory.
                if (GameLogic.Instance is LocalMultiplayerGameLogic)
                {
                    textMesh.text = "Player 1 wins!";
                }
                // Star and skull are optional. These checks skip them when they are unassigned or
                // have no renderer.
                if (star && star.renderer)
                {
                    star.renderer.enabled = true;
                }
                if (skull && skull.renderer)
                {
                    skull.renderer.enabled = false;
                }

                BackgroundMusic.Stop();
                gameWonEffect.Instantiate(transform);
                bonusPointsTextMesh.text = GameLogic.Instance.ComputeBonusPoints().ToString();
                break;
            case GameResult.loss:
                // In local multiplayer a loss result is shown as player two winning, with the same
                // star, win effect and bonus text as a win.
                if (GameLogic.Instance is LocalMultiplayerGameLogic)
                {
                    textMesh.text = "Player 2 wins!";
                    if (star && star.renderer)
                    {
                        star.renderer.enabled = true;
                    }
                    if (skull && skull.renderer)
                    {
                        skull.renderer.enabled = false;
                    }

                    BackgroundMusic.Stop();
                    gameWonEffect.Instantiate(transform);
                    bonusPointsTextMesh.text = GameLogic.Instance.ComputeBonusPoints().ToString();
                        
                }
                else
                {
                    // Otherwise a loss shows the skull and the lost effect, and still shows bonus
                    // points.
                    textMesh.text = "You loose!";
                    if (star && star.renderer)
                    {
                        star.renderer.enabled = false;
                    }
                    if (skull && skull.renderer)
                    {
                        skull.renderer.enabled = true;
                    }

                    BackgroundMusic.Stop();
                    gameLostEffect.Instantiate(transform);
                    bonusPointsTextMesh.text = GameLogic.Instance.ComputeBonusPoints().ToString();
                }
                break;
            // A tie shows neither icon, but it still computes bonus points and plays the lost
            // effect.
            case GameResult.tie:
                textMesh.text = "Tie!";
                if (star && star.renderer)
                {
                    star.renderer.enabled = false;
                }
                if (skull && skull.renderer)
                {
                    skull.renderer.enabled = false;
                }

                BackgroundMusic.Stop();
                bonusPointsTextMesh.text = GameLogic.Instance.ComputeBonusPoints().ToString();
                gameLostEffect.Instantiate(transform);
                break;
            // The game is not over yet, so the music keeps playing, no effect is spawned and the
            // bonus text is blanked.
            case GameResult.running:
                textMesh.text = "Continue later";
                if (star && star.renderer)
                {
                    star.renderer.enabled = false;
                }
                if (skull && skull.renderer)
                {
                    skull.renderer.enabled = false;
                }
                bonusPointsTextMesh.text = string.Empty;
                break;
            // An aborted match stops the music and plays the lost effect, but it shows no bonus
            // text.
            case GameResult.aborted:
                textMesh.text = "Match Aborted!";
                if (star && star.renderer)
                {
                    star.renderer.enabled = false;
                }
                if (skull && skull.renderer)
                {
                    skull.renderer.enabled = false;
                }

                BackgroundMusic.Stop();
                bonusPointsTextMesh.text = string.Empty;
                gameLostEffect.Instantiate(transform);
                break;
        }
    }
}
