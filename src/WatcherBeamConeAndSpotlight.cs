using UnityEngine;

public class WatcherBeamConeAndSpotlight : MonoBehaviour
{
}
