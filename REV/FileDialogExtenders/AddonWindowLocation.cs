namespace FileDialogExtenders
{
	/// <summary>
	/// Position of the add-on window.
	/// </summary>
	public enum AddonWindowLocation
	{
		/// <summary>
		/// Bottom Right
		/// </summary>
		BottomRight = 0,

		/// <summary>
		/// Right side.
		/// </summary>
		Right = 1,

		/// <summary>
		/// At the bottom.
		/// </summary>
		Bottom = 2,
	}
}
