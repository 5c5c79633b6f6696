/*
 * Plays a randomly chosen animation on this object's Animator when a collider whose name contains
 * "Wheel" enters its trigger, or when PlayAnim is called directly.
 */
using UnityEngine;

public class PapersController : MonoBehaviour
{
    private Animator _animator;

    private void Start()
    {
        _animator = GetComponent<Animator>();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!_animator)
        {
            return;
        }

        if (other.name.Contains("Wheel"))
        {
            PlayAnim();
        }
    }

    public void PlayAnim()
    {
        if (!_animator)
        {
            return;
        }

        // Id is set to 1, 2 or 3 before the Play trigger fires.
        _animator.SetInteger("Id", Random.Range(1, 4)); // The second value is exclusive
        _animator.SetTrigger("Play");
    }
}
