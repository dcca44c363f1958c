/*
 * Passes the scene's Lock and Unlock on to the car selector after the base behaviour has run.
 */
using UnityEngine;

public class MS_SelectCar : MgrScene 
{
	public SelectCarManage selectCarManage;

	public override void Lock ()
	{
		base.Lock ();
		selectCarManage.CarLock(true);
	}

	public override void Unlock ()
	{
		base.Unlock ();
		selectCarManage.CarLock(false);
	}
}
