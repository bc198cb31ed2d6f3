using UnityEngine;

/// <summary>
/// The finish piece's trigger: entering it ends the lap, and leaving it starts the clock, which
/// Restart stops.
/// </summary>
public class FinishLine : MonoBehaviour
{
	public Timer raceTimer;

	void OnTriggerEnter(Collider other)
	{
		if(raceTimer && other.tag == "Player")
			raceTimer.endLap();
	}

	void OnTriggerExit(Collider other)
	{
		if(raceTimer && other.tag == "Player")
			raceTimer.enable = true;
	}
}
