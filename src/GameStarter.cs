/*
 * Singleton that loads the title scene once player data exists; LocalPlayer.Create calls
 * TryToStartGame again after writing a new profile.
 */
using UnityEngine;

public class GameStarter : MonoBehaviour {
	
	public Window[] waitingWindows;
	
	/// <summary>
	/// Static, so the title scene loads at most once per run, even across instances.
	/// </summary>
	private static bool started=false;

	public static GameStarter Instance;
	
	public void TryToStartGame()
	{
		if(LocalPlayer.ExistsPlayerData)
		{
			StartGame();
		}
	}
	
	void Start () {
		TryToStartGame();
	}
	
	void StartGame()
	{
		if(!started)
		{
			started=true;
			SceneLoader.Instance.LoadScene(SceneID.TitleScene);
		}
	}
	
	void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
		} 
		else
		{
			Destroy(gameObject);     
		}
	}
	
	void OnDestroy () {
		if (Instance == this) 
		{
			Instance = null; 
		}
	}
}
