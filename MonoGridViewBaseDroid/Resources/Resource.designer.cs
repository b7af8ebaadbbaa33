namespace MonoGridView.Base.Droid
{
	/// <summary>
	/// Ids of the resources under Resources/, as aapt numbers them.
	/// </summary>
	public partial class Resource
	{
		public partial class Drawable
		{
			public const int CheckboxPhotoActive = 2130837504;
			public const int CheckboxPhotoInactive = 2130837505;
		}

		public partial class Id
		{
			public const int checkbox = 2131165184;
			public const int image = 2131165185;
			public const int overlay = 2131165186;
		}

		public partial class Layout
		{
			public const int grid_cell = 2130903040;
		}
	}
}
