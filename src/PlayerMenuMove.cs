using UnityEngine;

public class PlayerMenuMove : MonoBehaviour
{
	Rigidbody rigidCar;
	void Start()
	{
		rigidCar = gameObject.GetComponent<Rigidbody>();
	}
	
	// Update is called once per frame
	void Update()
	{
		// Velocity is overwritten every frame, so the car holds 1 unit/s along z whatever the
		// physics does.
		rigidCar.velocity = new Vector3(0, 0, 1);
	}
}
