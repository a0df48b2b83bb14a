/*
 * On first Show, spawns a soldier for the last consecutively unlocked singleplayer level and names
 * it in the text; Update plays its attack animation once the window is fully visible.
 */
using System;
using UnityEngine;

public class KnightRescuedWindow : Window
{
	public TextMesh textMesh;
	public string text = "You rescued /name";
	public Transform spawn;
	public Soldier soldierPrefab;
	
	private Soldier s = null;
	
	private bool animationShown = true;
	
	public override void Show ()
	{
		base.Show ();
		
		// A soldier already exists, so later Shows keep it and reset neither text nor animation.
		if (s != null)
			return;
		
		SceneID[] levels = new SceneID[] {SceneID.LocalSingleplayerScene1, SceneID.LocalSingleplayerScene2, SceneID.LocalSingleplayerScene3, SceneID.LocalSingleplayerScene4, SceneID.LocalSingleplayerScene5, SceneID.LocalSingleplayerScene6};
		int m = 0;
		// Counts unlocked levels from the first until one is locked: levels 1 to 3 unlocked give m
		// = 3 and k = 2.
		for (; m <= 5; m++)
		{
			if (LocalPlayer.IsLevelUnlocked(levels[m]) == false)
				break;
		}
		int k = m - 1;
		
		s = (Soldier) Instantiate(soldierPrefab, spawn.transform.position, Quaternion.identity);
		
		s.gameObject.transform.parent = spawn;
		s.Load(k);
		s.SetHeadAndRotation(true, false);
        s.transform.localPosition = Vector3.zero;
        s.transform.localScale = new Vector3(1, 1, 1);
		
        s.rigidbody2D.isKinematic = true;
        Obstacle.SetLayerRecursively(s.gameObject, 8);
		
		textMesh.text = text.Replace("/name", s.Description);
		
		animationShown = false;
	}
	
	public override void Update()
	{
		base.Update();
		
		if (animationShown == false && IsCompleteVisible() && s != null)
		{
			s.PlayAttackAnimationOnce();
			animationShown = true;
		}
	}
}
