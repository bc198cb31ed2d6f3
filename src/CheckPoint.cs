/*
 * Registers with the race timer at start and counts once per reset when something enters its
 * trigger. Entry turns its marker and map materials green, and Reset turns them red again.
 */
using UnityEngine;

public class CheckPoint : MonoBehaviour
{
	public Timer raceTimer;
	bool passed;
	public MeshRenderer mat;
	public MeshRenderer mapMat;
	public AudioSource ding;

	void Start()
	{
		if(raceTimer)
		{
			raceTimer.totalCheckpoints++;
			raceTimer.checkpoints.Add(this);
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if(raceTimer && !passed)
		{
			raceTimer.passedCheckpoints++;
			passed = true;
			ding.Play();
		}
		mat.materials[1].color = Color.green;
		mapMat.material.color = Color.green;
	}
	public void Reset()
	{
		passed = false;
		mat.materials[1].color = Color.red;
		mapMat.material.color = Color.red;
	}
}
