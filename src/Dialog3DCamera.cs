/*
 * Camera singleton type for 3D dialogs, with all behaviour inherited from CameraBase.
 */
using UnityEngine;

public class Dialog3DCamera : CameraBase<Dialog3DCamera> {

}
