/*
 * Declares an empty camera class whose behaviour all comes from CameraBase.
 */
using UnityEngine;
using Object = UnityEngine.Object;

public class UI3DCamera : CameraBase<UI3DCamera>
{
	
}
