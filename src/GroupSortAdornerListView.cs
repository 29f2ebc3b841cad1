namespace MyListView {
	#region using
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Documents;
	using System.Windows.Input;
	using System.Windows.Media;
	#endregion

	/// <summary>
	/// GroupSortListView that shows a faded picture of a groupable column header following the
	/// mouse in the adorner layer while the header is dragged.
	/// </summary>
	public class GroupSortAdornerListView : GroupSortListView {

		/// <summary>
		/// The adding handler goes in before the base handler, whose DoDragDrop blocks until the
		/// drop; the removing one after it, and sees the event the base handler marked handled.
		/// </summary>
		protected override void OnInitialized(EventArgs e) {
			this.AddHandler(ListView.PreviewMouseMoveEvent, new MouseEventHandler(AddDragAdornerPreviewMouseMoveHandler));

			base.OnInitialized(e);

			//GroupSortListView turns dropping off; DragOver must report the mouse over the whole list
			AllowDrop = true;

			this.AddHandler(ListView.PreviewMouseMoveEvent, new MouseEventHandler(RemoveDragAdornerPreviewMouseMoveHandler), true);
		}

		protected override void OnPreviewDragOver(DragEventArgs e) {
			if (dragAdorner != null)
				dragAdorner.Position = e.GetPosition(this);

			base.OnPreviewDragOver(e);
		}

		#region MouseHandlers

		private void AddDragAdornerPreviewMouseMoveHandler(object sender, MouseEventArgs e) {
			if (e.LeftButton == MouseButtonState.Pressed && dragAdorner == null) {

				GridViewColumnHeader tGridViewColumnHeader = FindVisualAncestorByType<GridViewColumnHeader>(e.OriginalSource as DependencyObject);

				if (tGridViewColumnHeader != null) {

					GroupSortGridViewColumn tColumn = tGridViewColumnHeader.Column as GroupSortGridViewColumn;

					if (tColumn != null && tColumn.GroupPropertyName != "") {
						dragAdorner = new DragAdorner(this, tGridViewColumnHeader, e.GetPosition(this));
						AdornerLayer.GetAdornerLayer(this).Add(dragAdorner);
					}
				}
			}
		}

		private void RemoveDragAdornerPreviewMouseMoveHandler(object sender, MouseEventArgs e) {
			if (dragAdorner != null) {
				AdornerLayer.GetAdornerLayer(this).Remove(dragAdorner);
				dragAdorner = null;
			}
		}

		#endregion

		#region Private Declarations

		private DragAdorner dragAdorner = null;

		#endregion

		#region DragAdorner

		/// <summary>
		/// Draws the dragged header, partly transparent, at Position. It takes no hit test, or it
		/// would take the drop from the DesignerCanvas under it.
		/// </summary>
		private class DragAdorner : Adorner {

			public DragAdorner(UIElement adornedElement, FrameworkElement header, Point position) : base(adornedElement) {
				headerBrush = new VisualBrush(header);
				headerBrush.Opacity = 0.5;
				headerSize = new Size(header.ActualWidth, header.ActualHeight);
				this.position = position;
				IsHitTestVisible = false;
			}

			public Point Position {
				set {
					position = value;
					InvalidateVisual();
				}
			}

			protected override void OnRender(DrawingContext drawingContext) {
				drawingContext.DrawRectangle(headerBrush, null, new Rect(position, headerSize));
			}

			private VisualBrush headerBrush;
			private Size headerSize;
			private Point position;
		}

		#endregion
	}
}
