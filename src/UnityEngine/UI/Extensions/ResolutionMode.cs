namespace UnityEngine.UI.Extensions
{
	/// <summary>
	/// Resolution mode.
	/// </summary>
	public enum ResolutionMode
	{
		/// <summary>
		/// The none.
		/// </summary>
		None, 
		/// <summary>
		/// The per segment.
		/// </summary>
		PerSegment, 
		/// <summary>
		/// The per line.
		/// </summary>
		PerLine
	}
}
