/************************************************************************   
*类描述：游戏数学工具类   
*************************************************************************/


using UnityEngine;

namespace LocalUtils.AdditionalMath
{
	/// <summary>
	/// 滤波器接口
	/// </summary>
	public interface IFilter
	{
		/// <summary>
		/// 清除滤波
		/// </summary>
		void Clear();
	}

	/// <summary>
	/// 四元数时间滤波接口
	/// </summary>
	public interface IQuaterionTimeFilter : IFilter
	{
		/// <summary>
		/// Returns a rotation moved toward target, limited by a maximum angle step and the time
		/// value t; the interface fixes only the signature, not the filtering rule.
		/// </summary>
		Quaternion TimeLowPass(Quaternion target,float maxDeltaAngle,float t);
	}

	/// <summary>
	/// Vector3 counterpart of the quaternion filter, without an angle cap; it inherits Clear from
	/// IFilter.
	/// </summary>
	public interface IVec3TimeFilter : IFilter
	{
		Vector3 TimeLowPass(Vector3 target,float t);
	}
}
