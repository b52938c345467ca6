/*
 * Registers every interactive object assigned in the inspector with the base level on start, then
 * drops the array.
 */
using UnityEngine;

public class Level : LevelBase
{
	public GameObject[] 	aInteractiveObjects;
	
	protected override void 	OnStart()
	{
		foreach( GameObject obj in aInteractiveObjects )
		{
            AddInteractiveObject(obj);
		}
		
		aInteractiveObjects = null;
	}
}
