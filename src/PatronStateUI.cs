/*
 * Shows a patron's state as text on this object's Text component; Init must run before ChangeText
 * because it caches that component and writes the initial mood.
 */
using UnityEngine;

public class PatronStateUI : MonoBehaviour
{
    Patron patron;
    UnityEngine.UI.Text text;

    void Start()
    {
    }

    public void Init(Patron patron)
    {
        this.patron = patron;
        text = GetComponent<UnityEngine.UI.Text>();
        text.text = patron.data.mood.ToString();
    }

    public void ChangeText(string newText)
    {
        text.text = newText;
    }

    void Update()
    {
    }
}
