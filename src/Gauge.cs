using UnityEngine;

/// <summary>
/// Scales the gauge texture horizontally and shifts it so the left edge stays where it was.
/// </summary>
public class Gauge : MonoBehaviour {
	private float originalScaleX;
	private float originalPosX;

	/// <summary>
	/// Captures the full-size scale and position. This must run before any SetGauge call, because
	/// every later size is computed from these values.
	/// </summary>
	void Awake(){
		this.originalScaleX = transform.localScale.x;
		this.originalPosX   = transform.localPosition.x;
	}
	/// <summary>
	/// Set Scaling and Position of Gauge Texture
	/// </summary>
	/// <param name="percentage">Percentage.</param>
	public void SetGauge(float percentage){
		if(percentage > 1f){
			percentage = 1f;		
		}
		if(percentage < 0f){
			percentage = 0f;		
		}
		this.transform.localScale    = new Vector3 (originalScaleX * percentage                  ,this.transform.localScale.y   ,this.transform.localScale.z );
		// Moves left by half the width removed. For example, an original scale of 2 at 0.5 gives
		// scale 1 and x shifted by 0.5.
		this.transform.localPosition = new Vector3 (originalPosX - ((originalScaleX-originalScaleX * percentage)/2f),this.transform.localPosition.y,this.transform.localPosition.z);
	}
	/// <summary>
	/// Return current Gauge in percent.
	/// </summary>
	/// <returns>The gauge.</returns>
	public float GetGauge(){
		// Returns the ratio to the original scale, the same unit SetGauge multiplies by.
		return this.transform.localScale.x / this.originalScaleX;
	}
}
