using UnityEngine;

public class AnimationGroupOptimizer : MonoBehaviour
{
}
