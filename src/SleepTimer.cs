/*
 * A singleton countdown: ResetTimer loads time seconds and starts it, Update subtracts the scaled
 * frame time, and on reaching zero it stops and calls GameObjectManager.Instance.SetAllSleep once.
 * Calling ResetTimer again before expiry restarts the full duration, so with time 3 everything
 * sleeps three seconds after the last reset.
 */
using UnityEngine;

public class SleepTimer : MonoBehaviour
{
    public float time;
    public static SleepTimer Instance;
    private float timeLeft;
    private bool running;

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

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    void Update()
    {
        if (running)
        {
            timeLeft -= Time.deltaTime;
            if (timeLeft <= 0)
            {
                // Stopping here makes SetAllSleep run once per reset, not every frame.
                running = false;
                timeLeft = 0;
                GameObjectManager.Instance.SetAllSleep();
            }
        }
    }

    public void ResetTimer()
    {
        timeLeft = time;
        running = true;
    }
}
