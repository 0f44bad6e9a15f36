using UnityEngine;
/// <summary>
/// The prefabs that the game instantiates. allBus is indexed by car id - 1, allStage and
/// allCarStage by map id - 10000.
/// </summary>
public class PrefabController : MonoBehaviour
{
    public GameObject goldPrefab;
    public GameObject fallPrefab;
    public GameObject audioPrefab;
    public GameObject shopPopUp;
    public GameObject[] allBus;
    public GameObject[] allStage;
    public GameObject[] allCarStage;
}
