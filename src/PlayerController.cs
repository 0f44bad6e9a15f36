using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// The bus. It drives by the held-key flags that Controller keeps, jumps, boosts once the turbo
/// bar is full, opens its door for passengers and counts the cars it hits.
/// </summary>
public class PlayerController : MonoBehaviour
{
    public bool isPlay;
    public bool isHumanMagnetic;
    public bool isDoorOpen;
    public BoxCollider boxCollider;
    public Rigidbody _rigidbody;
    public AudioSource engineAudioSource;
    public int seats;
    public float acceleration, brake, maxSpeed, turnSpeed, jumpPower;
    public float turboTime, boostTime, boostAcceleration;
    public List<HumanController> humans = new List<HumanController>();
    float turbo, boostTimer;
    int hits;

    /// <summary>
    /// The bus moves along its heading: W speeds it up, S brakes and then reverses, A and D turn
    /// it. A boost adds push and lifts the cap by half.
    /// </summary>
    void FixedUpdate()
    {
        if (!isPlay) return;
        Controller controller = Singleton<GameController>.Instance.controller;
        float speed = Vector3.Dot(_rigidbody.velocity, transform.forward);
        if (controller.isForwardKeyPress) speed += acceleration * Time.fixedDeltaTime;
        if (controller.isBackwardKeyPress) speed -= (speed > 0 ? brake : acceleration) * Time.fixedDeltaTime;
        if (boostTimer > 0) speed += boostAcceleration * Time.fixedDeltaTime;
        speed = Mathf.Clamp(speed, -maxSpeed / 2, boostTimer > 0 ? maxSpeed * 1.5f : maxSpeed);
        if (controller.isLeftKeyPress) transform.Rotate(Vector3.down * turnSpeed * Time.fixedDeltaTime);
        if (controller.isRightKeyPress) transform.Rotate(Vector3.up * turnSpeed * Time.fixedDeltaTime);
        _rigidbody.velocity = transform.forward * speed + Vector3.up * _rigidbody.velocity.y;
    }

    /// <summary>
    /// The turbo bar fills over turboTime seconds while no boost runs; a boost lasts boostTime.
    /// </summary>
    void Update()
    {
        if (!isPlay) return;
        if (boostTimer > 0)
        {
            boostTimer -= Time.deltaTime;
            if (boostTimer <= 0)
            {
                Singleton<GameController>.Instance.PlaySoundEffect("CarBoostCallback");
                Singleton<GameController>.Instance.turboGameObject.SetActive(false);
            }
        }
        else if (turbo < 1)
        {
            turbo = Mathf.Min(1, turbo + Time.deltaTime / turboTime);
            Singleton<GameController>.Instance.turboFill.fillAmount = turbo;
            if (turbo >= 1) Singleton<GameController>.Instance.PlaySoundEffect("TurboMax");
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        if (!isPlay || collision.gameObject.tag != "car") return;
        Singleton<GameController>.Instance.playerDataVO.carHit++;
        hits++;
        Singleton<GameController>.Instance.PlaySoundEffect(boostTimer > 0 ? "CarExplosion" : "CarHit");
        RefreshText();
    }

    public bool IsBusDriving()
    {
        return _rigidbody.velocity.magnitude > 0.5f;
    }

    /// <summary>
    /// Jumps only from the ground.
    /// </summary>
    public void JumpPress()
    {
        if (!isPlay || transform.position.y > 0.05f) return;
        _rigidbody.AddForce(Vector3.up * jumpPower, ForceMode.VelocityChange);
    }

    /// <summary>
    /// Stands the bus upright with the same heading, stopped.
    /// </summary>
    public void ResetTheBus()
    {
        Vector3 forward = transform.forward;
        transform.rotation = Quaternion.Euler(0, Mathf.Atan2(forward.x, forward.z) * Mathf.Rad2Deg, 0);
        _rigidbody.velocity = Vector3.zero;
        _rigidbody.angularVelocity = Vector3.zero;
    }

    public void BoostPress()
    {
        if (!isPlay || turbo < 1 || boostTimer > 0) return;
        boostTimer = boostTime;
        turbo = 0;
        Singleton<GameController>.Instance.turboFill.fillAmount = 0;
        Singleton<GameController>.Instance.playerDataVO.turboUsed++;
        Singleton<GameController>.Instance.PlaySoundEffect("CarBoost");
        Singleton<GameController>.Instance.turboGameObject.SetActive(true);
    }

    public void DoorPress()
    {
        if (!isPlay) return;
        isDoorOpen = !isDoorOpen;
        Singleton<GameController>.Instance.PlaySoundEffect("Door");
        RefreshText();
    }

    public void HornPress()
    {
        if (!isPlay) return;
        Singleton<GameController>.Instance.PlaySoundEffect("CarHorn" + Random.Range(1, 5));
    }

    /// <summary>
    /// A clean start for a round: door closed, turbo empty, no boost, no hits.
    /// </summary>
    public void CarReset()
    {
        isDoorOpen = false;
        turbo = 0;
        boostTimer = 0;
        hits = 0;
        Singleton<GameController>.Instance.turboFill.fillAmount = 0;
        Singleton<GameController>.Instance.turboGameObject.SetActive(false);
        RefreshText();
    }

    public void ClearHuman()
    {
        foreach (HumanController human in humans)
        {
            if (human != null) Destroy(human.gameObject);
        }
        humans.Clear();
        RefreshText();
    }

    public void FallOffTheBus(GameObject human)
    {
        humans.Remove(human.GetComponent<HumanController>());
        human.transform.SetParent(null);
        RefreshText();
    }

    public void RefreshText()
    {
        Singleton<GameController>.Instance.doorText.text = isDoorOpen ? "OPEN" : "CLOSED";
        Singleton<GameController>.Instance.seatText.text = humans.Count + "/" + seats;
        Singleton<GameController>.Instance.crashText.text = hits.ToString();
    }

    /// <summary>
    /// The engine follows the sound settings: silent with SFX off, else 0.3 x the volume.
    /// </summary>
    public void RefreshSound()
    {
        PlayerDataVO playerDataVO = Singleton<GameController>.Instance.playerDataVO;
        engineAudioSource.volume = playerDataVO.isSFXOff ? 0 : 0.3f * playerDataVO.volume;
    }
}
