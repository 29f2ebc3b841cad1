namespace MyListView {

	/// <summary>
	/// Carries the serialized group label from a dragged column header to the DesignerCanvas.
	/// </summary>
	public class DragObject {
		public string Xaml { get; set; }
	}
}
