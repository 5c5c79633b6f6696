using UnityEngine;
using Sirenix.OdinInspector;

/// <summary>
/// Holds an animator and exposes one inspector button per trigger (idle, cleaning, angry, happy) so
/// the cleaner's animations can be fired by hand. The poof effect and inside-position flag are
/// fields this class does not read.
/// </summary>
public class CleanerController : MonoBehaviour
{
    public Animator Animator;
    public GameObject poofEffect;
    public bool onInsidePosition=false;

    #region Animations testing buttons
    [Button("Idle", ButtonSizes.Medium)]
    public void Idle()
    {
        Animator.SetTrigger("idle");
    }

    [Button("Cleaning", ButtonSizes.Medium)]
    public void Cleaning()
    {
        Animator.SetTrigger("cleaning");
    }

    [Button("Angry", ButtonSizes.Medium)]
    public void Angry()
    {
        Animator.SetTrigger("angry");
    }

    [Button("Happy", ButtonSizes.Medium)]
    public void Happy()
    {
        Animator.SetTrigger("happy");
    }
    #endregion
}
