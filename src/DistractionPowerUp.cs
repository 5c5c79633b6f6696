/*
 * Drives the dog character of the ODIE power-up through a timed run-in, unpack, idle, pack and
 * run-out sequence. The power-up started and finished signals set the state. Each state assignment
 * replaces the per-frame updater delegate with DoNothing plus that state's handler, and Update
 * invokes whatever is installed. Intro and Outro move toward a fixed target, while Unpack, Idle
 * and Pack count time in the shared counter field. Reaching the watcher also dispatches the
 * arrival signal.
 */
using UnityEngine;
using TabTale;

public class DistractionPowerUp : GameView
{
	private enum State { NONE, INTRO, UNPACK, IDLE, PACK, OUTRO }

	private delegate void VoidDelegate();

	/// <summary>
	/// Holds the current state's per-frame work. Start and the state setter keep DoNothing
	/// attached, so the Invoke call in Update has a target.
	/// </summary>
	private VoidDelegate updater;

	private Vector3 _leftDirection = Vector3.one;
	private Vector3 _rightDirection = new Vector3(-1f, 1f, 1f);

  	public Animator animator;
	public Transform visual;
	public float runSpeed = 1f;

  	private float step;
    private float counter;

  	private Vector3 startPosition = new Vector3(10, 15.5f, 95.08f);
    private Vector3 watcherPosition = new Vector3(1.5f, 15.5f, 90);
    private Vector3 endPosition = new Vector3(20, 15.5f, 95.08f);

    private Vector3 desiredPosition;

	State _state;

    [Inject]
	public PowerUpStarted powerUpStarted { get;  set; }
    [Inject]
	public PowerUpFinished powerUpFinished { get;  set; }
    [Inject]
	public OdieArrived odieArrived { get;  set; }
    [Inject]
	public SoundManager soundManager { get; set; }
    
    // Use this for initialization
    protected override void Start()
    {
		base.Start();
		updater += DoNothing;
		visual.localScale = _leftDirection;
		powerUpStarted.AddListener(OnPowerStart);
		powerUpFinished.AddListener(OnPowerEnd);
    }
    
    protected override void OnDestroy()
    {
		base.OnDestroy();
		updater -= DoNothing;
		powerUpStarted.RemoveListener(OnPowerStart);
		powerUpFinished.RemoveListener(OnPowerEnd);
    }
    
	private void OnPowerStart(Powerup power)
	{
		// Other power-up types also reach this listener and are ignored.
		if (power.powerType == PowerupConfigData.Type.ODIE)
		{
			visual.localScale = _leftDirection;
			state = State.INTRO;
		}
	}

	private void OnPowerEnd(Powerup power)
	{
		if (power.powerType == PowerupConfigData.Type.ODIE)
		{
			state = State.PACK;
		}
	}

	private void Update()
	{
		updater.Invoke();
	}

	private State state
	{
		get { return _state; }
		set 
		{
			// Resetting the delegate to DoNothing first drops the previous state's handler, so
			// only one state handler runs per frame.
			updater = null;
			updater += DoNothing;
			switch (value)
			{
			case State.INTRO:
				transform.position = startPosition;
				desiredPosition = watcherPosition;
				animator.SetTrigger("run");
				updater += Intro;
				break;
			case State.UNPACK:
				animator.SetTrigger("distract");
				updater += Unpack;
				break;
			case State.IDLE:
				updater += Idle;
				break;
			case State.PACK:
				animator.SetTrigger("nodistract");
				updater += Pack;
				break;
			case State.OUTRO:
				desiredPosition = endPosition;
				visual.localScale = _rightDirection;

				transform.position = watcherPosition;
				updater += Outro;
				break;
			default:
				updater = null;
				updater += DoNothing;
				break;
			}

			_state = value;
		}
	}

	private void DoNothing() {}

    private void Intro()
    {
        step = runSpeed * Time.deltaTime;
        transform.position = Vector3.MoveTowards(transform.position, desiredPosition, step);

        if (Vector3.Distance(transform.position, desiredPosition) == 0)
		{
			state = State.UNPACK;
			counter = 0;
            odieArrived.Dispatch();
		}
    }

	private void Unpack()
	{
		counter += Time.deltaTime;
		// After 0.53 s of accumulated frame time the dog moves to IDLE, and counter restarts for
		// the idle timer.
		if (counter >= 0.53f)
		{
			state = State.IDLE;
			counter = 0;
		}
	}

	private void Idle()
	{
		counter += Time.deltaTime;
		if (counter >= 0.93f)
		{
			counter = 0f;
			// The int overload of Random.Range excludes its maximum, so every 0.93 s the selector
			// is set to 0, 1 or 2.
			animator.SetFloat("distractSelector", Random.Range(0, 3));
		}
	}

	private void Pack()
	{
		counter += Time.deltaTime;
		if (counter >= 0.53f)
		{
			state = State.OUTRO;
			counter = 0;
		}
	}

    private void Outro()
    {
        step = runSpeed * Time.deltaTime;
        transform.position = Vector3.MoveTowards(transform.position, desiredPosition, step);

        if (Vector3.Distance(transform.position, desiredPosition) == 0)
        {
			animator.SetTrigger("sit");
			// NONE falls to the default case, which leaves only DoNothing installed until the next
			// ODIE power-up starts.
			state = State.NONE;
        }
    }
}
