/*
 * Shows a character on the map in one of two looks. Locked, every mesh uses BlackMaterial.
 * Unlocked, meshes use ColorMaterial, the unlocked isle is shown and the model's Animator runs.
 * The unlocked state is a PlayerPrefs int keyed by the GameObject's name: Start reads it to pick
 * the look, and OnLevelCompleteCheck, called through the LevelCompleted signal, sets it to 1 once
 * the required level has stars. Start must have run before that check can colour the model,
 * because Start fills the renderer lists.
 */
using System.Collections.Generic;
using TabTale;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class CharacterUnlockMap : GameView
{
    public Material BlackMaterial;
    public Material ColorMaterial;
    public ParticleSystem Particle;
    public Transform ModelTransform;
    public Transform TextHolder;
    public Text LevelNumberText;
    public Transform LockedIsle;
    public Transform UnlockedIsle;

    MapConfigData _mapData;
    GameElementData _gameData;

    [Inject]
    public LevelStateModel LevelStateModel { get; set; }

	[Inject]
	public MapConfigModel MapConfigModel { get; set; }

    [Inject]
    public LevelCompletedMapUI LevelCompleted { get; set; }

    /// <summary>
    /// The label shows UnlockLevel + 1, while the check reads levelNames[UnlockLevel - 1]. With the
    /// default of 4, the label reads 5 and levelNames[3] is tested. The value must be at least 1
    /// and below the number of level names.
    /// </summary>
    public int UnlockLevel = 4;

    List<MeshRenderer> _meshRenderers;
    List<SkinnedMeshRenderer> _skinMeshRenderers;
    Animator _animator;

    void OnEnable()
    {
        LevelCompleted.AddListener(OnLevelCompleteCheck);
    }

    void OnDisable()
    {
        LevelCompleted.RemoveListener(OnLevelCompleteCheck);
    }

	protected override void Start () 
	{
        base.Start();
        _meshRenderers = ModelTransform.gameObject.GetComponentsInChildren<MeshRenderer>().ToList();
        _skinMeshRenderers = ModelTransform.gameObject.GetComponentsInChildren<SkinnedMeshRenderer>().ToList();
        _animator = ModelTransform.GetComponent<Animator>();
        if (_animator != null)
            _animator.enabled = false;

        LevelNumberText.text = (UnlockLevel + 1).ToString();

        // Objects with the same name share one flag; a new key starts at 0, meaning locked.
        if (!PlayerPrefs.HasKey(gameObject.name))
        {
            PlayerPrefs.SetInt(gameObject.name, 0);
        }

        if (PlayerPrefs.GetInt(gameObject.name) == 1)
        {
            _mapData = MapConfigModel.GetMapConfigById("Default");

            SetToColor();
            SetIsle(true);
            TextHolder.gameObject.SetActive(false);

            if (_animator != null)
                _animator.enabled = true;
        }

        else
        {
            SetToBlack();
        }

        
	}

    void SetToColor()
    {
        foreach (MeshRenderer mesh in _meshRenderers)
        {
            mesh.material = ColorMaterial;
        }

        foreach (SkinnedMeshRenderer mesh in _skinMeshRenderers)
        {
            mesh.material = ColorMaterial;
        }
    }

    void SetToBlack()
    {
        foreach (MeshRenderer mesh in _meshRenderers)
        {
            mesh.material = BlackMaterial;
        }

        foreach (SkinnedMeshRenderer mesh in _skinMeshRenderers)
        {
            mesh.material = BlackMaterial;
        }
    }
    public void OnLevelCompleteCheck()
    {
        // Once unlocked, later level completions do nothing, so the particle plays only on the
        // first unlock.
        if (PlayerPrefs.HasKey(gameObject.name))
        {
            if (PlayerPrefs.GetInt(gameObject.name) == 1)
            {
                return;
            }
        }

        _mapData = MapConfigModel.GetMapConfigById("Default");
        _gameData = LevelStateModel.GetLevelProgress(_mapData.levelNames[UnlockLevel-1], Game.LevelProgress.LEVEL_STARS);
        //if level completed
        if (_gameData.value > 0)
        {
            TextHolder.gameObject.SetActive(false);
            Particle.Play();
            SetToColor();
            SetIsle(true);
            if (_animator != null)
                _animator.enabled = true;

            PlayerPrefs.SetInt(gameObject.name, 1);
        }
    }
   
    void SetIsle(bool visible)
    {
        if (visible)
        {
            UnlockedIsle.gameObject.SetActive(true);
            LockedIsle.gameObject.SetActive(false);
        }
        else
        {
            UnlockedIsle.gameObject.SetActive(false);
            LockedIsle.gameObject.SetActive(true);
        }
    }
}
