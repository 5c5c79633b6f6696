/*
 * Plays the credits modal in and out and then closes it. An in signal fires the Animator's
 * in-trigger. The close button or the back button fires the out-trigger, and the out signal then
 * closes the AppModalView. Listeners exist only while the object is enabled, so signals sent while
 * it is disabled are missed.
 */
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using strange.extensions.injector;
using TabTale;

public class ModalCreditsPanel : BaseModalView, IBackButtonListener
{  
    [Inject]
    public ModalCreditsAnimationIN modalCreditsAnimationIN { get; set; }
    
    [Inject]
    public ModalCreditsAnimationOUT modalCreditsAnimationOUT { get; set; }
    
    [Inject]
    public GeneralParameterConfigModel generalParameterConfig{ get; set; }

     public Text Credits; 

    Animator anim;      
    public string DefaultCredits = string.Empty;

    bool _initialized;
    
    protected override void Awake()
    {
        base.Awake();
    }
    
    protected override void OnEnable()
    {
        base.OnEnable();
        modalCreditsAnimationIN.AddListener(OnAnimationIN);
        modalCreditsAnimationOUT.AddListener(OnAnimationOUT);
    }
    
    protected override void OnDisable()
    {
        base.OnDisable();
        modalCreditsAnimationIN.RemoveListener(OnAnimationIN);
        modalCreditsAnimationOUT.RemoveListener(OnAnimationOUT);
    }
    
    public void OnCloseClickButton()
    {
        PlayAnimationOUT();
    }

    void OnAnimationIN()
    {
        PlayAnimationIN();
    }

    void OnAnimationOUT()
    {
        ClosePanel();
    }

    private void PlayAnimationIN()
    {
        // The Animator is looked up lazily and cached, so either animation path can be the first
        // to run.
        if(anim == null)
        {
            anim = gameObject.GetComponent<Animator>();
        }
        anim.SetTrigger("AnimationIn");
    }

    private void PlayAnimationOUT()
    {
        if(anim == null)
        {
            anim = gameObject.GetComponent<Animator>();
        }
        anim.SetTrigger("AnimationOut");
    }

    private void ClosePanel()
    {
        gameObject.GetComponent<AppModalView>().Close();
    }

    public void SubscribeToBackButtonEvent()
    {
    }
    
    public void UnSubscribeFromBackButtonEvent()
    {
    }

    public bool HandleBackButtonPress()
    {
        // Back presses take the same animated path as the close button rather than closing at
        // once.
        PlayAnimationOUT();
        return true;
    }
}
