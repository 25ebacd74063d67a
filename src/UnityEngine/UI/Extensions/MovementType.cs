namespace UnityEngine.UI.Extensions
{
	/// <summary>
	/// Auto is 0, the default for an unset field.
	/// </summary>
	public enum NavigationMode
	{
		Auto,
		Manual
	}

	/// <summary>
	/// Movement type.
	/// </summary>
	public enum MovementType
	{
		/// <summary>
		/// The unrestricted.
		/// </summary>
		Unrestricted, 
		/// <summary>
		/// The elastic.
		/// </summary>
		Elastic,
		/// <summary>
		/// The clamped.
		/// </summary>
		Clamped
	}
}
