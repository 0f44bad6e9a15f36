/*
 * Counts timer down each frame; at zero it deactivates the object for type 0 or destroys it for
 * type 1.
 */
using UnityEngine;
public class AutoController : MonoBehaviour
{
    float saveTimer;
    public float timer;
    public int type;
    public bool isNoRepeat;
    private void Awake()
    {
        saveTimer = timer;
    }
    private void Update()
    {
        timer -= Time.deltaTime;
        if (timer <= 0)
        {
            if(type == 0)
            {
                gameObject.SetActive(false);
            }
            else if(type == 1)
            {
                Destroy(gameObject);
            }
            // With isNoRepeat the timer stays at or below zero, so this branch repeats on every
            // later frame.
            if(!isNoRepeat) ResetTimer();
        }
    }
    public void ResetTimer()
    {
        timer = saveTimer;
    }
}
