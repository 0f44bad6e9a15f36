// Stand-in for MSCameraController, a third-party camera script: a small replacement, written from
// what GameController calls, that keeps its camera behind and above its target.
using UnityEngine;

public class MSCameraController : MonoBehaviour
{
    public Transform target;
    public float distance = 12, height = 5;

    public void RefreshAwake()
    {
        Follow();
    }
    public void RefreshStart()
    {
        Follow();
    }
    void LateUpdate()
    {
        Follow();
    }
    void Follow()
    {
        if (target == null) return;
        transform.position = target.position - target.forward * distance + Vector3.up * height;
        transform.rotation = target.rotation;
    }
}
