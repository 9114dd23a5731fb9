/// <summary>
/// Singleton camera base whose Close and Open switch the camera and this behaviour together.
/// </summary>
public class CameraBase<T> : SingletonBehaviour<T> where T : SingletonBehaviour<T> {
	
	public virtual void Close() {
		camera.enabled = false;
		enabled = false;
	}
	
	public virtual void Open() {
		camera.enabled = true;
		enabled = true;
	}
}
