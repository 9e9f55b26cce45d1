/*
 * Spawns traffic on a self-rescheduling timer: each call picks a random spawn point other than the
 * last, instantiates a random car prefab there, gives it that index as its lane, and on two-way
 * roads turns cars in lanes 0 and 1 around.
 */
using UnityEngine;

public class TrafficManager : MonoBehaviour {

	float[] invokeFrequency = {3f, 2f, 1.5f, 1.5f, 1f, 1f};
	float[] invokeFrequencyTwoWay = {2f, 1.8f, 1.5f, 1.3f, 1f, 0.7f};
	public Transform[] spawnPts;
	public GameObject[] trafficCars;
	int lastSpawnPt;

	// Use this for initialization
	void Start () {
		Invoke ("SpawnTraffic", 1f);
	}

	void SpawnTraffic() {
		if (CarAnimMovement.shouldSpawn && !GameManager.gameover) {
			int spawnPt = Random.Range (0, spawnPts.Length);
			// Needs at least two spawn points or this loop never ends; since lastSpawnPt starts at
			// 0, point 0 is never chosen first.
			while (spawnPt == lastSpawnPt) {
				spawnPt = Random.Range (0, spawnPts.Length);
			}
			GameObject newTraffic = Instantiate (trafficCars [Random.Range (0, trafficCars.Length)], spawnPts [spawnPt].position, Quaternion.identity);
			newTraffic.GetComponent<TrafficCarScript> ().CarLane = spawnPt;
			if (GarageManager.isTwoWay) {
				if (spawnPt == 0 || spawnPt == 1) {
					newTraffic.transform.Rotate (0, 180, 0);
				}
			}
			lastSpawnPt = spawnPt;
		}
		if (GarageManager.isTwoWay) {
			// currentTop must stay within 0 to 5 to index either table.
			Invoke ("SpawnTraffic", invokeFrequencyTwoWay [CarAnimMovement.currentTop]);
		} else {
			Invoke ("SpawnTraffic", invokeFrequency [CarAnimMovement.currentTop]);	
		}
	}
}
