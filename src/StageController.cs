using UnityEngine;
/// <summary>
/// Marks the root of a map's stage, which GameController keeps and destroys.
/// </summary>
public class StageController : MonoBehaviour
{
}
