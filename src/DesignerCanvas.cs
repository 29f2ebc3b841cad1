namespace MyListView {
	#region using
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using System.Windows.Markup;
	#endregion

	public delegate void RemoveGroupHandler(string groupName);

	/// <summary>
	/// Drop target inside each list view: a dropped column header becomes a group label, and a
	/// click on a label takes it away and raises RemoveGroup with the group property name.
	/// </summary>
	public class DesignerCanvas : Canvas {

		public event RemoveGroupHandler RemoveGroup;

		/// <summary>
		/// Rebuilds the label that SerializeGroupObject wrote and reports Copy, which makes the
		/// list view add the grouping.
		/// </summary>
		protected override void OnDrop(DragEventArgs e) {
			DragObject tDragObject = e.Data.GetData(typeof(DragObject)) as DragObject;

			if (tDragObject != null) {
				UIElement tLabel = (UIElement)XamlReader.Parse(tDragObject.Xaml);

				//The label must take the click that removes it
				tLabel.IsHitTestVisible = true;

				Canvas.SetLeft(tLabel, e.GetPosition(this).X);
				Children.Add(tLabel);

				e.Effects = DragDropEffects.Copy;
				e.Handled = true;
			}

			base.OnDrop(e);
		}

		/// <summary>
		/// The Tag of a label's TextBlock holds the group property it stands for.
		/// </summary>
		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e) {
			TextBlock tTextBlock = e.OriginalSource as TextBlock;
			UIElement tLabel = tTextBlock == null ? null : tTextBlock.Parent as UIElement;

			if (tLabel != null && Children.Contains(tLabel)) {
				Children.Remove(tLabel);

				if (RemoveGroup != null)
					RemoveGroup((string)tTextBlock.Tag);
			}

			base.OnMouseLeftButtonDown(e);
		}
	}
}
