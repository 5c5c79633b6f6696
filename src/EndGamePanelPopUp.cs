/*
 * Fires the cached Animator's AnimationIn trigger every time this object is enabled.
 */
using UnityEngine;

public class EndGamePanelPopUp : MonoBehaviour 
{
  private Animator anim;

  private void Awake() 
  {
    anim = this.gameObject.GetComponent<Animator>();
  }

  private void Start() 
  {
  }

  private void OnEnable() 
  {
    anim.SetTrigger("AnimationIn");
  }
}
