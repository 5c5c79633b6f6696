using UnityEngine;

public class StationController : MonoBehaviour
{
}
