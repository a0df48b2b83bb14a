using UnityEngine;

public class DestroyOnTriggerEnter : MonoBehaviour
{
    /// <summary>
    /// The object is destroyed once it has been alive longer than lifeTime seconds, one second by
    /// default.
    /// </summary>
    private float timeLiving = 0f;
    //Time until the object is destroyed
    private float lifeTime = 1f;

    void Update()
    {
        timeLiving += Time.deltaTime;
        if (timeLiving > lifeTime)
        {
            //Destroy this game object
            Destroy(this.gameObject);
        }
    }

    public void SetTime(float time)
    {
        this.lifeTime = time;
    }
}
