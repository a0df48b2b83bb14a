/*
 * Loads the authenticated user's achievements through the Social API. For each one whose id is in
 * achievementIDs, it fills the text mesh, reward button and reward at the same index.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class SimpleAchievements : MonoBehaviour {

	public string[] achievementIDs;
	public TextMesh[] progressTextMesh;
	public CollectRevardButton[] rewardButtons;
	public int[] rewards;

	void Start () {
		if(Social.localUser == null || Social.localUser.authenticated == false){
			Debug.LogError("SimpleAchievements: User not authenticated, could not load achievements");
			return;
		}
		if(achievementIDs.Length != progressTextMesh.Length){
			Debug.LogError("SimpleAchievements: achievementIDs.Length != progressTextMesh.Length");
		}
		Social.LoadAchievements(ProcessAchievements);
	}

	/// <summary>
	/// Every text is reset to 0% first, so IDs missing from the result still show zero. Progress is
	/// truncated, so 99.7 shows as 99%, and only 100 or more counts as complete.
	/// </summary>
	void ProcessAchievements(IAchievement[] achievements){
		foreach(TextMesh t in progressTextMesh){
			t.text = "0%";
		}
		foreach(IAchievement achievement in achievements){
			for(int i= 0; i < achievementIDs.Length;i++){
				if(achievement.id.Equals(achievementIDs[i])){	
					progressTextMesh[i].text = ((int)achievement.percentCompleted).ToString()+"%";
					rewardButtons[i].Setup((achievement.percentCompleted >=100d),achievement.id,rewards[i]);
				}
			}
			
		}
	}

	public void ReLoad(){
		Social.LoadAchievements(ProcessAchievements);
	}
				
}
