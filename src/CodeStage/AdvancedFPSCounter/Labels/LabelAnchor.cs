#region Namespaces

using UnityEngine;

#endregion

namespace CodeStage.AdvancedFPSCounter.Labels
{
	/// <summary>
	/// Places where FPS Label could be attached.
	/// </summary>
	public enum LabelAnchor : byte
	{
		/// <summary>
		/// UpperLeft
		/// </summary>
		UpperLeft,

		/// <summary>
		/// UpperRight
		/// </summary>
		UpperRight,

		/// <summary>
		/// LowerLeft
		/// </summary>
		LowerLeft,

		/// <summary>
		/// LowerRight
		/// </summary>
		LowerRight,

		/// <summary>
		/// UpperCenter
		/// </summary>
		UpperCenter,

		/// <summary>
		/// LowerCenter
		/// </summary>
		LowerCenter
	}
}
