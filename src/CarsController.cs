/*
 * Spawns taxis from the injected object pool at StartPosition after a random delay, over and over,
 * through a coroutine wrapped in a Job. It relays sound play and stop calls to each spawned taxi's
 * TaxiController. Start preloads three cars into the pool, OnDisable removes the Car prefab from
 * the pool, and OnDestroy kills the spawn job. The first instance to wake is exposed as the static
 * Instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TabTale;

public class CarsController : GameView
{
	[Inject]
	public ObjectPool ObjectPool { get; set; }

	[Inject]
	public GameStorage GameStorage { get; set; }

	public GameObject Car;
	Job _carJob;
	public Vector3 StartPosition;


	public static CarsController Instance;

	/// <summary>
	/// Each allocated object is added only once, so reused pooled taxis are not duplicated; entries
	/// are never removed here.
	/// </summary>
	public List<GameObject> _taxiList = new List<GameObject>();

	protected override void Awake()
	{
		base.Awake();

		if (Instance == null)
		{
			Instance = this;
		}
	}

	protected override void Start()
	{
		base.Start();

		_carJob = Job.Make(SpawnCarCoroutine());
		_carJob.Start();

		ObjectPool.AddToPool(Car, 3);
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		ObjectPool.RemoveFromPool(Car);
	}

	private IEnumerator SpawnCarCoroutine()
	{
		while (true)
		{
			// The float Random.Range gives a delay from 12 to 18 seconds, and the first car
			// appears only after the first wait.
			yield return new WaitForSeconds(UnityEngine.Random.Range(12f, 18f));
			SpawnCar();
		}
	}

	private void OnDestroy()
	{
		if (_carJob != null)
		{
			_carJob.Kill();
		}
	}

	private void SpawnCar()
	{
		GameObject taxi = ObjectPool.Allocate(Car);
		taxi.transform.position = StartPosition;
		taxi.transform.rotation = new Quaternion(0, 180, 0, 0);
		taxi.transform.parent = transform;
		
		if (!_taxiList.Contains(taxi))
		{
			_taxiList.Add(taxi);
		}
	}

	public void PlaySound()
	{
		if (_taxiList != null)
		{
			_taxiList.ForEach(c => c.GetComponent<TaxiController>().PlaySound());
		}
	}

	public void StopSound()
	{
		if (_taxiList != null)
		{
			_taxiList.ForEach(c => c.GetComponent<TaxiController>().StopSound());
		}
	}
}
