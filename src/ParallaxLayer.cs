using UnityEngine;

public class ParallaxLayer : MonoBehaviour
{
}
