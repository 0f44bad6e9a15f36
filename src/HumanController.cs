/*
 * Handles one passenger: CatchTheBus seats it on the bus, LeaveTheBus delivers it for gold, and
 * ground contact while seated, or a call to FallOffTheBus, loses it. Both leaving paths set
 * isFallOff and destroy the object after four seconds, and the flag keeps a passenger from falling
 * off after delivery or falling twice. Score, timer and prefabs live on GameController.Instance.
 */
using UnityEngine;

public class HumanController : MonoBehaviour
{
    public bool isFallOff;
    /// <summary>
    /// Set once seated; only seated passengers react to ground contact.
    /// </summary>
    public bool isSeat;
    public int minGold;
    public int maxGold;

    private void OnCollisionEnter(Collision collision)
    {
        if (!isFallOff && isSeat)
        {
            if (collision.gameObject.tag == "ground")
            {
                FallOffTheBus();
            }
        }
    }

    public void CatchTheBus(Vector3 position)
    {
        // Places the passenger at the seat position, clears its velocity, and turns physics and
        // collision back on.
        isSeat = true;
        transform.position = position;
        GetComponent<Rigidbody>().velocity = Vector3.zero;
        GetComponent<Rigidbody>().isKinematic = false;
        GetComponent<Collider>().enabled = true;
    }

    public void LeaveTheBus(Vector3 position)
    {
        GameController.Instance.playerDataVO.peopleSend++;
        transform.position = position;
        GetComponent<Rigidbody>().velocity = Vector3.zero;
        GetComponent<Rigidbody>().mass = 0;
        isFallOff = true;
        Destroy(gameObject, 4);

        // Integer Random.Range excludes maxGold, so min 5 and max 10 give 5 to 9.
        int gold = Random.Range(minGold, maxGold);
        GameController.Instance.score += gold;
        GameController.Instance.scoreText.text = GameController.Instance.score.ToString();

        Vector3 goldPos = GameController.RandomPointInBounds(GameController.Instance.playerController.boxCollider.bounds);
        GameObject goldGameObject = Instantiate(GameController.Instance.prefabController.goldPrefab, goldPos, GameController.Instance.playerController.transform.rotation);
        goldGameObject.GetComponent<TextMesh>().text = "+" + gold;

        // In mode 1 each delivery adds one second to the round.
        if (GameController.Instance.mode == 1)
        {
            GameController.Instance.timer += 1;
            GameController.Instance.timerText.text = GameController.Instance.timer.ToString("f0");
        }
    }


    public void FallOffTheBus()
    {
        if (isFallOff)
            return;

        // With the magnet on, the passenger is put back at a random point inside the bus collider
        // instead of being lost.
        if (GameController.Instance.playerController != null && GameController.Instance.playerController.isHumanMagnetic)
        {
            transform.position = GameController.RandomPointInBounds(GameController.Instance.playerController.boxCollider.bounds);
            GetComponent<Rigidbody>().velocity = Vector3.zero;
            return;
        }

        Instantiate(GameController.Instance.prefabController.fallPrefab, transform.position, Quaternion.identity);
        GetComponent<Rigidbody>().mass = 0;

        // Checked on its own since the bus may be absent; the fall effect and destroy still
        // happen.
        if (GameController.Instance.playerController != null)
        {
            GameController.Instance.playerController.FallOffTheBus(gameObject);
        }

        isFallOff = true;
        Destroy(gameObject, 4);
    }



}
