/*
 * Each frame while layer 0 of the animator is in the Walking state, this component turns the
 * navigation agent's moving direction into an angle and picks one of four facing sectors. It sends
 * that sector to the animator as x and y floats and, unless isOutfit is set, flips the parent
 * transform for the two horizontal sectors. Start looks up both the agent and the flip target on
 * the parent, so this object must sit under a PolyNavAgent.
 */
using System;
using System.Collections.Generic;
using TabTale;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CharacterMovement : MonoBehaviour
{
	enum Direction
	{
		LEFT,
		RIGHT,
		UP,
		DOWN
	};

	public bool isOutfit;
	private List<GameObject> directionGOs = new List<GameObject>();
	private Animator animator;
	private PolyNavAgent agent;
	private Transform flippingGOTransf;
	private Direction direction;
	private Vector3 leftFacingScale = new Vector3(-1, 1, 1);
	private Vector3 rightFacingScale = new Vector3(1, 1, 1);

	private static int walkState = Animator.StringToHash("Walking");
	private static int begState = Animator.StringToHash("Spray");

	void Start ()
	{
		animator = GetComponent<Animator>();
		agent = transform.GetComponentInParent<PolyNavAgent>();
		flippingGOTransf = transform.parent;
	}

	void Update ()
	{	
		Vector2 movingDirection = agent.movingDirection;

		if (animator.GetCurrentAnimatorStateInfo(0).shortNameHash == walkState)
		{
			
			// Atan2 gives an angle from -180 to 180 degrees after conversion, and negatives are
			// folded into 0..360 below (for example, -90 becomes 270).
			float reverseRad = (float) Math.Atan2 ((double) movingDirection.y, (double) movingDirection.x);
			float reverseDeg = (float) (reverseRad * 180.0 / Math.PI);

			if (reverseDeg < 0) 
			{
				reverseDeg = 360 - Mathf.Abs (reverseDeg);
			}

			string facingDirection = string.Empty;
			float directionX = 0;
			float directionY = 0;
			// Sectors are tested in this order: [340,360) or [0,20) sets x to -1, [200,340) sets y
			// to -1, [160,200) sets x to 1, and [20,160) sets y to 1. Diagonals such as 45 degrees
			// therefore use a vertical animation.
			if( reverseDeg >= 340  || reverseDeg < 20 )
			{
				directionX = -1;
				// right
				if (!isOutfit) {
					flippingGOTransf.localScale = rightFacingScale;
				}
			}
			else if( reverseDeg >= 200 )
			{
				directionY = -1;
			}
			else if( reverseDeg >= 160 )
			{
				directionX = 1;
				// left
				if (!isOutfit) {
					flippingGOTransf.localScale = leftFacingScale;
				}
			}
			else if( reverseDeg >= 20 )
			{
				directionY = 1;
			}

			animator.SetFloat ("x", directionX);
			animator.SetFloat ("y", directionY);
		}
		
	}

}
