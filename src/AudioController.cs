/*
 * Plays this object's AudioSource after a delay in seconds, using a coroutine that DelayPlay
 * starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class AudioController : MonoBehaviour
{
    public void DelayPlay(float timer)
    {
        StartCoroutine(PlaySoundEffect(timer));
    }
    IEnumerator PlaySoundEffect(float timer)
    {
        yield return new WaitForSeconds(timer);
        // Once the wait ends, an object that is inactive in the hierarchy plays nothing.
        if (!gameObject.activeInHierarchy) yield break;
        if (GetComponent<AudioSource>() != null)
        {
            GetComponent<AudioSource>().Play();
        }
    }
}
