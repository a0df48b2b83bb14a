using UnityEngine;

public class DestroyAfterTime : MonoBehaviour
{
    public float lifeTimeInSeconds;

    private void DestroyThis()
    {
        //Destroy this game object
        Destroy(this.gameObject);
    }

    //start countdown
    void Start()
    {
        // The timer starts on Start, so setting lifeTimeInSeconds afterwards has no effect.
        Invoke("DestroyThis", lifeTimeInSeconds);
    }
}
