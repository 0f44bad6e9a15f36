/*
 * Moves a car by physics while the game is playing: FixedUpdate pushes it forward at a speed
 * picked in Start and steers it while turnTimer is positive, and Update schedules random turns.
 */
using UnityEngine;
public class CarController : MonoBehaviour
{
    public bool isBoom;
    public float speed;
    public float minSpeed, maxSpeed;
    public float turnTimer, turnRateTimer;
    public bool isTurnLeft;
    public Rigidbody _rigidbody;
    public Transform forcePos;
    void Start()
    {
        speed = Random.Range(minSpeed, maxSpeed);
    }
    void FixedUpdate()
    {
        if (Singleton<GameController>.Instance.IsPlaying())
        {
            // Acceleration mode ignores the body's mass, and applying the force at forcePos rather
            // than the centre of mass can also add torque.
            _rigidbody.AddForceAtPosition(_rigidbody.transform.forward * speed * Time.fixedDeltaTime, forcePos.position, ForceMode.Acceleration);
            if (turnTimer > 0)
            {
                if (isTurnLeft)
                {
                    // Turn rate in degrees per second is a tenth of speed; e.g. speed 200 turns 20
                    // degrees each second.
                    _rigidbody.transform.Rotate(Vector3.down * (speed / 10) * Time.fixedDeltaTime);
                }
                else
                {
                    _rigidbody.transform.Rotate(Vector3.up * (speed / 10) * Time.fixedDeltaTime);
                }
            }
        }
    }
    void Update()
    {
        if (Singleton<GameController>.Instance.IsPlaying())
        {
            if (turnRateTimer < 0)
            {
                // Integer Random.Range excludes its max, so the next turn comes in 30 to 59
                // seconds and lasts 4 to 15.
                turnRateTimer = Random.Range(30, 60);
                turnTimer = Random.Range(4, 16);
                isTurnLeft = false;
                if (Random.Range(0, 2) == 0)
                {
                    isTurnLeft = true;
                }
            }
            else turnRateTimer -= Time.deltaTime;
            if (turnTimer > 0)
            {
                turnTimer -= Time.deltaTime;
            }
        }
    }
    public void Break()
    {
        _rigidbody.velocity = Vector3.zero;
        _rigidbody.angularVelocity = Vector3.zero;
        turnTimer = 0;
        turnRateTimer = 0;
    }
}
