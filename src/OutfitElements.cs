 /*
  * Exposes an outfit prefab's animators, win holder and notes group to the hero.
  */
 using UnityEngine;

public class OutfitElements : MonoBehaviour
{
    public Animator DefaultAnimator;
    public Animator HoverBoardAnimator;
    public Transform winHeroHolder;
    public GameObject musicNotesGroup;
}
