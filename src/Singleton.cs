using UnityEngine;
/// <summary>
/// Base of the scene's one-of-a-kind controllers: Instance is the live instance of T in the scene,
/// looked up again once the one it held is destroyed.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    static T instance;
    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(T)) as T;
            }
            return instance;
        }
    }
}
