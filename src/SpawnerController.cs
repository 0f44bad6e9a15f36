using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// A bus stop with a group of waiting passengers. While the bus stands in its trigger with the door
/// open, one passenger boards each physics step until the seats are full.
/// </summary>
public class SpawnerController : MonoBehaviour
{
    public GameObject humanPrefab;
    public int humanCount;
    public BoxCollider boxCollider;
    public List<HumanController> humans = new List<HumanController>();

    /// <summary>
    /// Removes the passengers still waiting and puts a fresh group at the stop.
    /// </summary>
    public void Init()
    {
        foreach (HumanController human in humans)
        {
            if (human != null) Destroy(human.gameObject);
        }
        humans.Clear();
        for (int i = 0; i < humanCount; i++)
        {
            GameObject human = Instantiate(humanPrefab, transform);
            human.transform.position = GameController.RandomPointInBounds(boxCollider.bounds);
            humans.Add(human.GetComponent<HumanController>());
        }
    }

    void OnTriggerStay(Collider other)
    {
        PlayerController bus = other.GetComponent<PlayerController>();
        if (bus == null || !bus.isPlay || !bus.isDoorOpen || humans.Count == 0 || bus.humans.Count >= bus.seats) return;

        HumanController human = humans[0];
        humans.RemoveAt(0);
        human.CatchTheBus(GameController.RandomPointInBounds(bus.boxCollider.bounds));
        human.transform.SetParent(bus.transform);
        bus.humans.Add(human);
        bus.RefreshText();
        Singleton<GameController>.Instance.PlaySoundEffect("People0" + Random.Range(1, 5));
    }
}
