/*
 * Tab button that passes its string Id to a callback set by Initialize and shows or hides an
 * optional highlight object. OnClick does nothing until Initialize has run, and a null Active
 * object makes Activate and Deactivate do nothing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TabTale;
public class TabButton : MonoBehaviour
{
    public string Id;
    public GameObject Active;
    public Button Button;

    void Awake()
    {
        Button = GetComponent<Button>();
    }

    public void Activate()
    {
        if (Active != null)
        {
            Active.SetActive(true);
        }
    }

    public void Deactivate()
    {
        if (Active != null)
        {
            Active.SetActive(false);
        }
    }
    private Action<string> OnClickAction;

    public void Initialize(Action<string> onClickAction)
    {
        OnClickAction = onClickAction;
    }

    public void OnClick()
    {
        if (OnClickAction != null)
        {
            OnClickAction(Id);
        }
    }
}
