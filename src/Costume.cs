/*
 * Serializable pairing of a powerup type with its animators and costume flags.
 */
using UnityEngine;
[System.Serializable]
public class Costume
{
    public PowerupConfigData.Type PowerupType;
    public Animator animator;
    public Animator hoverboardAnimator;
    public bool replacesHero;
    public bool hasAllAnimations;
}
