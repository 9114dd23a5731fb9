/// <summary>
/// A CameraBase specialised for itself that adds no members; all of its behaviour comes from
/// CameraBase.
/// </summary>
public class Main3DCamera : CameraBase<Main3DCamera>
{
}
