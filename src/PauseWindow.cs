/*
 * Pause popup. On init it shows the Tom or Tammy picture for the selected character and sets the
 * sound and music icons. The Quit and Resume buttons record a close reason and then hide "Pause";
 * OnUnfocused acts on that reason, either dispatching GoToMap with QUIT or pushing the
 * BigCountdown modal and dispatching its start signal. The sound and music buttons flip the mute
 * state of the Main or Music layer and refresh the icons.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale;

public class PauseWindow : BaseWindow
{
    [Inject]
    public IShopManager ShopManager{ get; set;}

    [Inject]
    public SpriteStorage SpriteStorage { get; set; }

    [Inject]
    public SoundManager SoundManager { get; set; }

    [Inject]
    public IModalityManager ModalityManager { get; set; }

    [Inject]
    public GoToMap GoToMap { get; set; }

    [Inject]
    public BigCountdownModalStarted BigCountdownModalStarted { get; set; }

    public Image CharacterImage;
    public Image SoundIcon;
    public Image MusicIcon;

    public override void OnInit()
    {
        if (GameDefinitions.selectedCheater == GameDefinitions.Cheaters.TOM)
        {
            CharacterImage.sprite = this.SpriteStorage.Get("tom_pause");
        }
        else
        {
            CharacterImage.sprite = this.SpriteStorage.Get("tammy_pause");
        }
        RefreshButtons();
    }

    public enum ReasonForClose { NONE, RESUME, QUIT }
    
    /// <summary>
    /// Defaults to NONE, the enum's first value, so closing the popup without Quit or Resume only
    /// logs.
    /// </summary>
    private ReasonForClose _closeReason;

    public override void OnUnfocused()
    {

        switch (_closeReason)
        {
            case ReasonForClose.QUIT:
                Debug.Log("QUIT");
                GoToMap.Dispatch(global::GoToMap.ReasonForLeavingLevel.QUIT);
                break;
            case ReasonForClose.RESUME:
                Debug.Log("RESUME");
                // Resuming goes through a masked BigCountdown modal rather than returning straight
                // to play, and the signal is dispatched with 0.
                ModalityManager.Add(new AppModalHandle("Prefabs/Popup/Level/BigCountdown", IModalMaskType.Masked), true, false);
                BigCountdownModalStarted.Dispatch(0);
                break;
            case ReasonForClose.NONE:
                Debug.Log("NONE");
                break;
        }
    }

    public void OnSoundButton()
    {
        Debug.Log("OnSoundButton");
        // The tap sound plays on the Main layer before its mute state flips.
        SoundManager.PlaySound (CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
        if (SoundManager.IsLayerMuted (SoundLayer.Main))
        {
            SoundManager.UnMuteSoundLayer (SoundLayer.Main);
        }
        else
        {
            SoundManager.MuteSoundLayer (SoundLayer.Main);
        }

        RefreshButtons();
    }

    public void OnMusicButton()
    {
        Debug.Log("OnMusicButton");
        // The music button plays its tap on the Main layer too, not on Music.
        SoundManager.PlaySound (CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
        if (SoundManager.IsLayerMuted (SoundLayer.Music))
        {
            SoundManager.UnMuteSoundLayer (SoundLayer.Music);
        }
        else
        {
            SoundManager.MuteSoundLayer (SoundLayer.Music);
        }
        RefreshButtons();
    }

    public void OnQuitButton()
    {
		// Energy and analytics are handled before the popup is hidden.
		Game.game.ReduceEnergy();
        Game.game.ReportQuitToAnalytics();
        Game.game.ReportPowerupToAnalytics("ABANDONED");
        // The reason has to be set before HidePopup so that OnUnfocused finds it.
        _closeReason = ReasonForClose.QUIT;
        Gui.HidePopup("Pause");
        SoundManager.PlaySound (CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
    }

    public void OnResumeButton()
    {
        // Set before hiding so that OnUnfocused starts the countdown.
        _closeReason = ReasonForClose.RESUME;
        Gui.HidePopup("Pause");
    }

    public void OnBackButton()
    {
    }

    /// <summary>
    /// Each icon shows the current mute state of its layer, read from SoundManager every time this
    /// runs.
    /// </summary>
    private void RefreshButtons()
    {
        Debug.Log("RefreshButtons");
        if (SoundManager.IsLayerMuted (SoundLayer.Music))
        {
            MusicIcon.sprite = this.SpriteStorage.Get("music_off");
        }
        else
        {
            MusicIcon.sprite = this.SpriteStorage.Get("music_on");
        }
        if (SoundManager.IsLayerMuted (SoundLayer.Main))
        {
            SoundIcon.sprite = this.SpriteStorage.Get("sound_off");
        } else {
            SoundIcon.sprite = this.SpriteStorage.Get("sound_on");
        }
    }
}
