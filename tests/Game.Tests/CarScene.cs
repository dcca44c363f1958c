/*
 * Helpers that build GameObject hierarchies for car tests. Small factories attach a simulated body
 * with a box collider, a hinged rigidbody arm, a tinted sprite or any component, and Car assembles
 * them into a Player-tagged car whose fields point at the children it creates. DrillRig and
 * ShearsRig start from Car inside Host.Build and chain arms, each parented under the previous one.
 */
using UnityEngine;

/// <summary>Test helper: a player car with the parts every car's Start reads, and the drill and shears cars.</summary>
public abstract class CarScene : Scene
{
	protected static GameObject Body(string name, Transform parent = null, float x = 0f, float y = 0f, bool kinematic = false)
	{
		GameObject go = Make(name, parent, x, y);
		// Bodies are simulated unless kinematic is passed as true.
		go.AddComponent<Rigidbody2D>().isKinematic = kinematic;
		go.AddComponent<BoxCollider2D>();
		return go;
	}

	/// <summary>
	/// Part adds the HingeJoint2D first, then a Rigidbody2D goes on the same object, which is
	/// returned.
	/// </summary>
	protected static GameObject Arm(string name, Transform parent) { return Part<HingeJoint2D>(name, parent).gameObject.AddComponent<Rigidbody2D>().gameObject; }

	protected static GameObject Sprite(string name, Transform parent, float alpha = 1f)
	{
		GameObject go = Make(name, parent);
		go.AddComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, alpha);
		return go;
	}

	protected static T Part<T>(string name, Transform parent, bool enabled = true) where T : Component
	{
		T c = Make(name, parent).AddComponent<T>();
		// Only Behaviour subclasses have an enabled flag, so for other components such as
		// ParticleSystem the enabled argument is ignored.
		if (c is Behaviour b) b.enabled = enabled;
		return c;
	}

	protected static T Car<T>(string name, float x) where T : BaseCar
	{
		GameObject go = Make(name, null, x, 0f);
		go.tag = "Player";
		go.AddComponent<Rigidbody2D>();
		go.AddComponent<BoxCollider2D>();
		T car = go.AddComponent<T>();
		// The centre-of-mass marker sits half a unit below the car root, and the wheels one unit
		// to either side.
		car.cOMofCar = Make("COM", go.transform, 0f, -0.5f).transform;
		car.body = Body("Body", go.transform);
		car.wheels = new[] { Body("WheelL", go.transform, -1f), Body("WheelR", go.transform, 1f) };
		car.psLeft = Part<ParticleSystem>("psLeft", go.transform);
		car.psRight = Part<ParticleSystem>("psRight", go.transform);
		car.bumpTrigger = Body("Bump", go.transform);
		// Only the tag is set on the Bag child; no field keeps it.
		Make("Bag", go.transform, 0f, 1f).tag = "CarBag";
		return car;
	}

	protected static DrillCar DrillRig(float x)
	{
		DrillCar car = null;
		Host.Build(() =>
		{
			car = Car<DrillCar>("DrillCar", x);
			car.drivePower = 5f;
			car.armA = Arm("Arm_1", car.body.transform);
			// The arms nest A, then B, then C; armD hangs straight off the body, and the nail
			// hangs off armC with a disabled Animator.
			car.armB = Arm("Arm_2", car.armA.transform);
			car.armC = Arm("Arm_3", car.armB.transform);
			car.armD = Make("Arm_4", car.body.transform);
			car.nail = Body("Nail", car.armC.transform, 1f);
			car.nail.AddComponent<Animator>().enabled = false;
		});
		return car;
	}

	protected static ShearsCar ShearsRig(float x)
	{
		ShearsCar car = null;
		Host.Build(() =>
		{
			car = Car<ShearsCar>("ShearsCar", x);
			car.drivePower = 3f;
			car.armA = Arm("Arm_1", car.body.transform);
			car.armPar = Make("Arm_2", car.armA.transform);
			car.armC = Arm("Arm_3", car.armPar.transform);
			Sprite("Jaw", car.armC.transform).GetComponent<SpriteRenderer>().sortingOrder = 60;
		});
		return car;
	}
}
