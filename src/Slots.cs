/*
 * Moves a strip of slots sideways. The slot methods clamp the index to 0..highestSlotIndex and set
 * a target x of the index times -slotSize, which Update eases toward each frame.
 */
using UnityEngine;

public class Slots : MonoBehaviour {

	public int highestSlotIndex = 2;
	private int currentSlot = 0;
	public float slotSize = 50f;
	public float speed = 1.5f;
	private Vector3 targetPos;
	
	void Update(){
		transform.localPosition = Vector3.Lerp(transform.localPosition,targetPos,speed*Time.deltaTime);
	}
	public void NextSlot(){
		if(currentSlot >=highestSlotIndex){
			return;
		}
		currentSlot++;
		CalcTarget();
	}
	
	public void PrevSlot(){
		if(currentSlot == 0){
			return;
		}
		currentSlot--;
		CalcTarget();
	}
	public void ShowSlot(int index){
		if(index < 0){
			index = 0;
		}
		if(index > highestSlotIndex){
			index = highestSlotIndex;
		}
		currentSlot = index;
		CalcTarget();
		
	}
	public int CurrentSlot(){
		return currentSlot;
	}
	public int HighestIndex(){
		return highestSlotIndex;
	}
	
	/// <summary>
	/// With slotSize 50, slot 2 gives x = -100; y and z are taken from the current position.
	/// </summary>
	private void CalcTarget(){
		float x = (currentSlot * -slotSize);
		targetPos = new Vector3(x,transform.localPosition.y,transform.localPosition.z); 
	}
	
}
