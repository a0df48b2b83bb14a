/*
 * Turns a press, drag and release of the primary mouse button into a click on the Button of the
 * same object. On release, if the button is clickable and the drag along usedDirection is longer
 * than an eighth of the screen width, it clicks the button and unclicks it 0.3 seconds later.
 */
using UnityEngine;
using System.Collections;

public class Swipe : MonoBehaviour {
	public SwipeDirection usedDirection;

	private Button b;

	private float thresh = Screen.width/8;
	
	private Vector3 clickPos;

	private float timeButtonStayesClicked = 0.3f;

	void Start () {
		b = GetComponent<Button>();
	}
	
	void Update () {
		if(Input.GetMouseButtonDown(0)){
			clickPos = Input.mousePosition;
		}
		if(Input.GetMouseButtonUp(0) && b.Clickable){
			switch(usedDirection){
			case SwipeDirection.down:
				if(clickPos.y - Input.mousePosition.y > thresh){
					b.DoClick();
					StartCoroutine(UnSwipe());
				}
				break;
			case SwipeDirection.up:	
				if(Input.mousePosition.y - clickPos.y > thresh){
					b.DoClick();
					StartCoroutine(UnSwipe());
				}
				break;
			case SwipeDirection.right:	
				if(clickPos.x - Input.mousePosition.x > thresh){
					b.DoClick();
					StartCoroutine(UnSwipe());
				}
				break;
			case SwipeDirection.left:	
				if(Input.mousePosition.x - clickPos.x > thresh){
					b.DoClick();
					StartCoroutine(UnSwipe());
				}
				break;
			}
		}
	}
	
	IEnumerator UnSwipe(){
		yield return new WaitForSeconds(timeButtonStayesClicked);
		// The button may have been destroyed during the wait.
		if(b){
			b.UnClick();
		}
	}
}
