/*
 * Animates a spinner by scrolling a RawImage's UV rectangle vertically. When the device model
 * string contains the checked tablet name, it switches to a fallback image that does not scroll.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpinnerController : MonoBehaviour
{
    public RawImage Image;
    public RawImage ImageFallback;
    private bool _active = true;

    #region SECOURITY_SETUPS

    private void Start()
    {
        Debug.Log("device model: "+SystemInfo.deviceModel);
        if (SystemInfo.deviceModel.Contains("iPad")) 
        {
            Image.gameObject.SetActive(false);
            if(ImageFallback!=null)
                ImageFallback.gameObject.SetActive(true);
            // With _active false, Update leaves the UV rect untouched.
            _active = false;
        }
        else
        {
            if(ImageFallback!=null)
                ImageFallback.gameObject.SetActive(false);
            Debug.Log("Device is not iPad");
        }
    }
    #endregion

    #region SECOURITY_SETUPS

    [Range(0.1f, 10.0f)]
    public float Speed = 0.8f;
    
    #endregion

    #region SECOURITY_SETUPS

    private void Update()
    {
        if (_active && Image!=null)
        {
            var pos = Image.uvRect;
            // UV y advances by Speed per second. At Speed 0.8 and 60 fps, that is about 0.0133 per
            // frame.
            pos.y += Time.deltaTime * Speed;
            Image.uvRect = pos;
        }
    }

    #endregion
}
