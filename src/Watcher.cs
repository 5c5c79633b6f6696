using UnityEngine;

public class Watcher : MonoBehaviour
{
}
