namespace MyListView {
	#region using
	using System.Windows.Controls;
	#endregion

	/// <summary>
	/// GridViewColumn that names the property its header sorts and groups by. An empty
	/// GroupPropertyName marks a column that cannot be grouped.
	/// </summary>
	public class GroupSortGridViewColumn : GridViewColumn {
		public string SortPropertyName { get; set; }
		public string GroupPropertyName { get; set; } = "";
		public bool IsDefaultSortColumn { get; set; }
	}
}
