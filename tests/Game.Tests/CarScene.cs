using UnityEngine;

/// <summary>Test helper: the drill car and the shears car as their level scenes hold them.</summary>
public abstract class CarScene : Scene
{
	static GameObject Arm(string name, Transform parent)
	{
		GameObject arm = Make(name, parent);
		arm.AddComponent<Rigidbody2D>();
		arm.AddComponent<HingeJoint2D>();
		Add<SpriteRenderer>(name + "Sprite", arm.transform);
		return arm;
	}

	static void Base(BaseCar car)
	{
		Transform t = car.transform;
		car.tag = "Player";
		car.gameObject.AddComponent<Rigidbody2D>();
		car.gameObject.AddComponent<BoxCollider2D>();
		car.cOMofCar = Make("COM", t).transform;
		car.body = Make("Body", t);
		car.body.AddComponent<Rigidbody2D>();
		car.wheels = new[] { Make("Wheel0", t, -1f, -1f), Make("Wheel1", t, 1f, -1f) };
		foreach (GameObject wheel in car.wheels) wheel.AddComponent<Rigidbody2D>();
		car.psLeft = Add<ParticleSystem>("psLeft", t);
		car.psRight = Add<ParticleSystem>("psRight", t);
		car.bumpTrigger = Make("BumpTrigger", t);
		car.drivePower = 3f;
	}

	protected static DrillCar DrillCar(float x = 0f)
	{
		DrillCar car = null;
		Host.Build(() =>
		{
			car = Add<DrillCar>("DrillCar", null, x);
			Base(car);
			car.armA = Arm("ArmA", car.transform);
			car.armB = Arm("ArmB", car.transform);
			car.armC = Arm("ArmC", car.transform);
			car.armD = Make("ArmD", car.transform);
			car.nail = Make("Nail", car.transform);
			car.nail.AddComponent<Animator>();
		});
		return car;
	}

	protected static ShearsCar ShearsCar(float x = 0f)
	{
		ShearsCar car = null;
		Host.Build(() =>
		{
			car = Add<ShearsCar>("ShearsCar", null, x);
			Base(car);
			car.armA = Arm("ArmA", car.transform);
			car.armC = Arm("ArmC", car.transform);
			car.armPar = Make("ArmPar", car.transform);
		});
		return car;
	}
}
