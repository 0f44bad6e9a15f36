using UnityEngine;
/// <summary>
/// A destination. While it is the marked one (its hint shown) and the bus stands in its trigger
/// with the door open, every passenger leaves the bus here.
/// </summary>
public class TriggerController : MonoBehaviour
{
    public GameObject hint;

    void OnTriggerStay(Collider other)
    {
        PlayerController bus = other.GetComponent<PlayerController>();
        if (bus == null || !hint.activeSelf || !bus.isPlay || !bus.isDoorOpen || bus.humans.Count == 0) return;

        foreach (HumanController human in bus.humans)
        {
            human.transform.SetParent(null);
            human.LeaveTheBus(transform.position);
        }
        bus.humans.Clear();
        bus.RefreshText();
        Singleton<GameController>.Instance.PlaySoundEffect("SendPeople");
    }
}
