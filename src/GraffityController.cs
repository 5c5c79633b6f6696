    /*
     * Manages a graffiti built from stacked SpriteRenderer children, each child being one level,
     * and can be driven from inspector buttons or at runtime. Initialize collects the children and
     * their sprites, finds the enclosing SpriteMask and records its parent's name, then shows only
     * the first level. ShowNextLevel reveals the first hidden level and HideLastLevel hides the
     * last visible one, so levels build up and peel off in child order. Show and Hide fade the
     * sprite's alpha with a Go tween when EnableAnimation is on in play mode, and otherwise toggle
     * the renderer directly.
     */
    using System.Collections.Generic;
    using System.Linq;
    using Sirenix.OdinInspector;
    using UnityEngine;

public class GraffityController : MonoBehaviour
{
    [FoldoutGroup("Animation")]
    [InfoBox("Can be tested only in play mode\n (defaults to simpe show/hide when not playing)", InfoMessageType.Warning)]
    public bool EnableAnimation;


    [SerializeField]
    private SpriteMask _owner;

    [HorizontalGroup("Data", 0.5f)]
    [InlineEditor(InlineEditorModes.SmallPreview), SerializeField]
    private List<SpriteRenderer> _graffitiLevels = new List<SpriteRenderer>();


    [HorizontalGroup("Data", 0.5f)]
    [InlineEditor(InlineEditorModes.LargePreview), SerializeField]
    private List<Sprite> _graffitiSprites = new List<Sprite>();

    [HideLabel, Title("Owner information:")]
    [DisplayAsString]
    [SerializeField]
    private string _ownerInfo = "N/A";

    [ShowIf("EnableAnimation", true)]
    [FoldoutGroup("Animation")]
    public GoEaseType EaseType = GoEaseType.QuadInOut;

    [ShowIf("EnableAnimation", true)]
    [FoldoutGroup("Animation")]
    [Range(0.01f, 2f)]
    public float AnimationDuration = 0.3f;


    [Button("Initialize", ButtonSizes.Medium)]
    public void Initialize()
    {
        _graffitiLevels.Clear();
        _graffitiSprites.Clear();
        // GetComponentsInChildren includes a SpriteRenderer on this object itself and returns
        // renderers in hierarchy order, which sets the level order.
        _graffitiLevels = GetComponentsInChildren<SpriteRenderer>().ToList();
        foreach (var g in _graffitiLevels)
        {
            _graffitiSprites.Add(g.sprite);
        }
        _owner = GetComponentInParent<SpriteMask>();
        if (_owner != null)
        {
            _owner.update();
            // The mask's object needs a parent, because that parent's name is shown as the owner
            // label in the inspector.
            _ownerInfo = _owner.transform.parent.name;            
        }

        // Level 0 is shown and all others hidden, so the graffiti starts at its first level.
        for (int i = 0; i < _graffitiLevels.Count; i++)
        {
            if (i != 0)
                Hide(_graffitiLevels[i]);
            else
                Show(_graffitiLevels[i]);
        }
    }

    [HorizontalGroup("Commands", 0.5f)]
    [Button("Show Next Level", ButtonSizes.Medium)]
    public void ShowNextLevel()
    {
        // Visibility is read from renderer.enabled, so a level that is still fading out counts as
        // shown until its tween completes.
        var graffitiLevel = _graffitiLevels.FirstOrDefault(g => g.GetComponent<Renderer>().enabled == false);
        if (graffitiLevel != null)
            Show(graffitiLevel);
    }

    [HorizontalGroup("Commands", 0.5f)]
    [Button("Hide Last Level", ButtonSizes.Medium)]
    public void HideLastLevel()
    {
        var graffitiLevel = _graffitiLevels.LastOrDefault(g => g.GetComponent<Renderer>().enabled == true);
        if (graffitiLevel != null)
            Hide(graffitiLevel);
    }

    private void Show(SpriteRenderer graffitiLevel)
    {
        if (graffitiLevel != null)
        {

            if (this.EnableAnimation && Application.isPlaying)
            {
                // Alpha is set to zero before the renderer is enabled, so the level fades in from
                // transparent to an opaque white tint.
                graffitiLevel.color = new Color(1f, 1f, 1f, 0f);
                graffitiLevel.GetComponent<Renderer>().enabled = true;
                Go.to(graffitiLevel, this.AnimationDuration, new GoTweenConfig().colorProp("color", new Color(1f, 1f, 1f, 1f)).setEaseType(this.EaseType));
            }
            else
            {
                graffitiLevel.GetComponent<Renderer>().enabled = true;
            }
        }
    }

    private void Hide(SpriteRenderer graffitiLevel)
    {
        if (graffitiLevel != null)
        {


            if (this.EnableAnimation && Application.isPlaying)
            {
                // The renderer stays enabled during the fade and is disabled only in the
                // completion handler, so calling HideLastLevel again mid-fade targets the same
                // level.
                Go.to(graffitiLevel, this.AnimationDuration, new GoTweenConfig().colorProp("color", new Color(1f, 1f, 1f, 0f)).setEaseType(this.EaseType))
                    .setOnCompleteHandler(
                        t =>
                        {
                            graffitiLevel.GetComponent<Renderer>().enabled = false;
                        });
            }
            else
            {
                graffitiLevel.GetComponent<Renderer>().enabled = false;
            }
        }
    }

    public void Clear()
    {
    }
}
