using UnityEngine;

public class SprayingLoading : MonoBehaviour
{
}
