/*
 * Keeps the object listed in GameController's backController collection while it is enabled,
 * adding it on enable and removing it on disable.
 */
using System.Collections.Generic;
using UnityEngine;
public class BackController : MonoBehaviour
{
    void OnEnable()
    {
        Singleton<GameController>.Instance.backController.Add(this);
    }
    void OnDisable()
    {
        if (Singleton<GameController>.Instance.backController.Contains(this))
        {
            Singleton<GameController>.Instance.backController.Remove(this);
        }
    }
}
