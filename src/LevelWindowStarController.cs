/*
 * Shows a star rating by toggling an array of star images: Reset hides all of them, and
 * ActivateStars turns on the first count. ActivateStars never hides any image, so stars shown
 * earlier stay visible unless Reset runs first.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale;

public class LevelWindowStarController : GameView
{
    public Image[] FullStars;
    public bool IsChangeAllowed = true;

    public void Initialize()
    {
        Reset();
        IsChangeAllowed = true;
    }

    public void Reset()
    {
        FullStars.ForEach(i => i.gameObject.SetActive(false));
    }

    public void ActivateStars(int count)
    {
        // A count of 0 shows nothing; a count larger than FullStars.Length throws when the index
        // passes the end of the array.
        for (int i = 0; i < count; i++)
        {
            FullStars[i].gameObject.SetActive(true);
        }
    }
}
