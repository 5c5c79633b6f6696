/*
 * Moves a thrown food piece along a sine-shaped arc from a point offset in z from its spawn
 * position to a target, spinning it each frame. When the arc time runs out it checks whether the
 * hero is feeding, standing or has won, and whether this piece is the hero's active one. If both
 * hold, the piece is destroyed. Otherwise it keeps falling with the arc's end velocity until it
 * drops below floorY, spawns a random splat particle effect and hides its renderers. It is then
 * destroyed once those particles stop. StartFlyingTo sets the path that Update reads.
 */
using UnityEngine;
using System;
using System.Linq;
using TabTale;


public class Food : GameView 
{
	#region dependecies
	[Inject]
	public SoundManager soundManager { get; set; }
	#endregion

	private Vector3 startPos;
	private Vector3 endPos;
	private Quaternion angularSpeed;
	private float maxFlightTime;
	private float midTime;
	private float timeSinceLaunch;
	private float maxHeight = 5f;
	private float currentY;
	private float floorY;
	private float currentSpeed;
	private float startSpeed = 0.1f;
	private float acceleration = 0.00001f;
	private float lastY;
	private float destZ;
	private static float startZOffsetToPatron = 5f;
	
	private bool arcEnded;
	private bool missedMouth;
	private ParticleSystem splatParticleSystem;
	
	void Start()
	{
		base.Start();
		// With maxFlightTime 0.1, halfTime is 0.05, so acceleration becomes 0.1 / 0.05 = 2.
		maxFlightTime = 0.1f;
		float halfTime = maxFlightTime / 2;
		acceleration = startSpeed / halfTime;
		DevDebug.Log("START SPEED: " + startSpeed);
	}
	
	public void StartFlyingTo(Vector3 destPos, float floorY, float destZ)
	{
		DevDebug.Log("START FLYING TO: " + destPos.ToString() + " floorY: " + floorY);
		// The arc begins startZOffsetToPatron (5) units along z from where the piece currently
		// sits.
		startPos = new Vector3(transform.position.x, transform.position.y, transform.position.z + startZOffsetToPatron);
		this.floorY = floorY;
		this.destZ = destZ;
		currentY = 0f;
		lastY = 0f;
		currentSpeed = startSpeed;
		endPos = destPos;
		timeSinceLaunch = 0f;
		angularSpeed = new Quaternion();
		float randomAngle = UnityEngine.Random.Range(5f, 8f);
		// The z-axis spin sign depends on whether the target lies right or left of the start, so
		// the spin direction follows the throw.
		float angularDir = destPos.x > startPos.x ? -1f : 1f;
		angularSpeed.eulerAngles = new Vector3(0f, 0f, angularDir * randomAngle);
		missedMouth = false;
		arcEnded = false;
	}
	
	void Update()
	{
		timeSinceLaunch += Time.deltaTime;
		// fraction is 0 at launch and reaches 1 at maxFlightTime; after 0.05 s it is 0.5, the top
		// of the arc.
		float fraction = timeSinceLaunch / maxFlightTime;
		
		if (fraction > 1f && !arcEnded)
		{
			arcEnded = true;
			// The fall starts at endPos with the arc's downward slope at its end.
			currentY = 0f;
			// The slope of maxHeight * sin(pi * fraction) at fraction 1 is -maxHeight * pi per
			// unit of fraction, scaled here to one frame; at 60 fps that gives -5 * 3.14 * 0.0167
			// / 0.1, about -2.6 per frame.
			currentSpeed = -maxHeight * Mathf.PI * Time.deltaTime / maxFlightTime;
			bool heroReadyForFood = Game.game.hero.isFeeding() || Game.game.hero.isStanding() || Game.game.hero.hasWon();
			// The piece counts as missed if the hero is in none of the three ready states, or if
			// this transform is not the hero's active food piece.
			missedMouth = !heroReadyForFood || transform != Game.game.hero.activeFoodPiece;
		}
		bool destroyMe = false;
		
		// While no splat effect exists the piece is still moving; once one exists, only that
		// effect stopping ends the object.
		if (splatParticleSystem == null)
		{
			if (fraction <= 1f || missedMouth)
			{
				if (fraction <= 1f)
				{
					// The sine is 0 at both ends of the arc and equals maxHeight at fraction 0.5.
					currentY = maxHeight * Mathf.Sin(fraction * Mathf.PI);
					transform.position = Vector3.Lerp(startPos, endPos, fraction) + new Vector3(0f, currentY, 0f);
					// Per-frame height change along the arc.
					currentSpeed = currentY - lastY;
				}
				else
				{
					// Keeps the arc's end velocity, which is downward, so a missed piece drops
					// until below floorY.
					currentY += currentSpeed;
					transform.position = endPos + new Vector3(0f, currentY, 0f);
				}
				
				// The rotation step is applied once per frame, so the spin rate scales with the
				// frame rate.
				Quaternion nextRotation = transform.localRotation * angularSpeed;
				transform.localRotation = nextRotation;
				if (transform.position.y < floorY)
				{
					DevDebug.Log("SPLAT!");
					Splat();
				}
			}
			else 
			{
				Debug.Log("GULP!");
				Gulp();
				destroyMe = true;
			}
		}
		else if (splatParticleSystem.isStopped)
		{
			destroyMe = true;
		}
		
		
		if (destroyMe)
		{
			Destroy(gameObject);
		}
		
		// This is saved so the next in-arc frame can compute its per-frame height change.
		lastY = currentY;
	}
	
	
	
	private void Splat()
	{
		// During end animations no effect is spawned, so splatParticleSystem stays null and Update
		// keeps moving the piece.
		if( Game.game.state == Game.State.PLAYING_END_ANIMATIONS )
			return;
		
		Transform splatFxTemplateTransform = Game.game.foodSplatFXPrefabs[UnityEngine.Random.Range(0, Game.game.foodSplatFXPrefabs.Count)];
		Transform splatFxTransform = ((Transform)Instantiate(splatFxTemplateTransform)).transform;
		splatParticleSystem = splatFxTransform.GetComponent<ParticleSystem>();
		splatFxTransform.parent = transform;
		// The effect sits 0.1 in front of destZ, at the piece's current x and y.
		splatFxTransform.position = new Vector3(transform.position.x, transform.position.y, destZ - 0.1f);
		// Mathf.Sign is negative only for draws below zero, so the effect is mirrored in x roughly
		// one time in eleven.
		splatFxTransform.localScale = new Vector3(Mathf.Sign(UnityEngine.Random.Range(-0.1f, 1f)), 1f, 1f);
		// Hide children
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			// Children that carry a particle system stay visible, including the splat effect just
			// parented above.
			if (child.GetComponent<ParticleSystem>() == null)
				child.GetComponent<Renderer>().enabled = false;
		}
	}
	
	private void Gulp()
	{
	}
}
