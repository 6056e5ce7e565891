#region Namespaces

using UnityEngine;

#endregion

namespace CodeStage.AdvancedFPSCounter
{
	/// <summary>
	/// Sets counter operation mode.
	/// </summary>
	public enum OperationMode : byte
	{
		/// <summary>
		/// Does nothing.
		/// </summary>
		Disabled,
		/// <summary>
		/// Calculating in background.
		/// </summary>
		Background,
		/// <summary>
		/// Shows counter on screen.
		/// </summary>
		Normal
	}

	/// <summary>
	/// Error levels for individual FPS settings.
	/// </summary>
	public enum FPSLevel : byte
	{
		/// <summary>
		/// Normal FPS level.
		/// </summary>
		Normal,
		/// <summary>
		/// Low FPS level, not critical but not optimal.
		/// </summary>
		Warning,
		/// <summary>
		/// Critical FPS level, returned when FPS drops below critical FPS threshold.
		/// </summary>
		Critical
	}
}
