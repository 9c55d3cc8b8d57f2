/*
 * FlyUp instantiates the FlyUp prefab at the given position and starts a FlyUpBehaviour on it;
 * nothing happens if the prefab fails to load.
 */
using UnityEngine;

namespace Bravelio.Fx
{
	class Fx
	{
		public static void FlyUp( string inText, Vector3 inInitPosition, float inDuration, float inDistance )
		{
			GameObject go = Resources.Load( "FlyUp" ) as GameObject;
			
			if( go != null )
			{
				GameObject instance = ( GameObject )GameObject.Instantiate( go );
				instance.transform.position = inInitPosition;

				FlyUpBehaviour fly = instance.AddComponent< FlyUpBehaviour >();
				fly.Initialize( inText, inDuration, inDistance );
			}
		}
	}
}
