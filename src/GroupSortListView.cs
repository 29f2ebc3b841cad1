namespace MyListView {
	#region using
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using System.Windows.Data;
	using System.Windows.Markup;
	using System.Windows.Media;
	using System.ComponentModel;
	#endregion

	/// <summary>
	/// List view that sorts by a column's SortPropertyName when its header is clicked and groups by
	/// GroupPropertyName when the header is dragged and the drop reports Copy. Header styles are
	/// looked up by resource key, and an empty key clears the header style.
	/// </summary>
	public class GroupSortListView : ListView {

		#region GroupSortListView Control Members

		/// <summary>
		/// Specifies a custom Style key to use for Sort Ascending header
		/// </summary>
		public string GroupSortListViewColumnHeaderSortedAscendingStyle {
			get { return (string)GetValue(GroupSortListViewColumnHeaderSortedAscendingStyleProperty); }
			set { SetValue(GroupSortListViewColumnHeaderSortedAscendingStyleProperty, value); }
		}

		/// <summary>
		/// The default is an empty key, and an empty key means no ascending style is applied.
		/// </summary>
		public static readonly DependencyProperty GroupSortListViewColumnHeaderSortedAscendingStyleProperty =
			DependencyProperty.Register("GroupSortListViewColumnHeaderSortedAscendingStyle", typeof(string), typeof(GroupSortListView), new UIPropertyMetadata(""));

		/// <summary>
		/// Specifies a custom Style key to use for Sort Descending header
		/// </summary>
		public string GroupSortListViewColumnHeaderSortedDescendingStyle {
			get { return (string)GetValue(GroupSortListViewColumnHeaderSortedDescendingStyleProperty); }
			set { SetValue(GroupSortListViewColumnHeaderSortedDescendingStyleProperty, value); }
		}

		public static readonly DependencyProperty GroupSortListViewColumnHeaderSortedDescendingStyleProperty =
			DependencyProperty.Register("GroupSortListViewColumnHeaderSortedDescendingStyle", typeof(string), typeof(GroupSortListView), new UIPropertyMetadata(""));

		/// <summary>
		/// Specifies a custom Style key to use for Column Header not sorted
		/// </summary>
		public string GroupSortListViewColumnHeaderNotSortedStyle {
			get { return (string)GetValue(GroupSortListViewColumnHeaderNotSortedStyleProperty); }
			set { SetValue(GroupSortListViewColumnHeaderNotSortedStyleProperty, value); }
		}

		public static readonly DependencyProperty GroupSortListViewColumnHeaderNotSortedStyleProperty =
			DependencyProperty.Register("GroupSortListViewColumnHeaderNotSortedStyle", typeof(string), typeof(GroupSortListView), new UIPropertyMetadata(""));

		/// <summary>
		/// The default sort runs before base.OnInitialized, so ItemsSource may still be unset at
		/// this point. Sort then goes to Items, which hands it on once ItemsSource is set.
		/// </summary>
		protected override void OnInitialized(EventArgs e) {
			//Turn off dragging in ListView instance
			//The Resizer control will handle the dragging of the ListView instance within the designer
			AllowDrop = false;

			//Hook up events for Column header mouse down and move in order to capture it for drag and Group functionality
			this.AddHandler(ListView.PreviewMouseDownEvent, new RoutedEventHandler(GridViewColumnHeaderPreviewMouseDownHandler));
			// The handlers are added as RoutedEventHandler, so the move handler must cast the args
			// back to MouseEventArgs itself.
			this.AddHandler(ListView.PreviewMouseMoveEvent, new RoutedEventHandler(GridViewColumnHeaderPreviewMouseMoveHandler));


			GridView tView = this.View as GridView;

			if (tView != null) {

				GroupSortGridViewColumn tColumn = null;
				// Picks the first GroupSortGridViewColumn flagged IsDefaultSortColumn. tColumn is
				// reset after each non-default column so that it stays null when no column is
				// flagged.
				foreach (GridViewColumn column in tView.Columns) {
					tColumn = column as GroupSortGridViewColumn;
					if (tColumn != null) {
						if (tColumn.IsDefaultSortColumn)
							break;
						else
							tColumn = null;
					}
				}

				if (tColumn != null) {

					// Recording the column here makes the first click on it toggle to Descending
					// instead of re-sorting Ascending.
					lastSortedOnColumn = tColumn;

					//Sort the list
					Sort(tColumn.SortPropertyName, ListSortDirection.Ascending);

					//Set the style for the Sorted column to Ascending
					if (!string.IsNullOrEmpty(GroupSortListViewColumnHeaderSortedAscendingStyle)) {
						tColumn.HeaderContainerStyle = this.TryFindResource(GroupSortListViewColumnHeaderSortedAscendingStyle) as Style;
					}

					//Puts the cursor at the top of the List
					this.SelectedIndex = 0;
				}
			}

			base.OnInitialized(e);
		}

		#region MouseHandlers

		/// <summary>
		/// A click on the header already sorted flips the direction, and a click on any other
		/// header sorts Ascending and resets the old header's style. Clicks outside a header, on
		/// the padding header, or on a column without SortPropertyName do nothing.
		/// </summary>
		private void GridViewColumnHeaderPreviewMouseDownHandler(object sender, RoutedEventArgs e) {

			//Subscribe to the RemoveGroup event
			HookupDesignerCanvasRemoveGroupEvent();

			//Get the column that is generating the event
			GridViewColumnHeader tGridViewColumnHeader = FindVisualAncestorByType<GridViewColumnHeader>(e.OriginalSource as DependencyObject);

			if (tGridViewColumnHeader != null && tGridViewColumnHeader.Role != GridViewColumnHeaderRole.Padding) { // avoid clicking on padding
				GroupSortGridViewColumn tGroupSortColumn = tGridViewColumnHeader.Column as GroupSortGridViewColumn;
				if (tGroupSortColumn != null && !string.IsNullOrEmpty(tGroupSortColumn.SortPropertyName)) {
					bool isClickOnDifferentColumn = false;
					ListSortDirection direction;

					// Columns are matched by SortPropertyName, ignoring case, rather than by
					// instance. Two columns sharing one sort property therefore toggle each other.
					if (lastSortedOnColumn != null && !string.IsNullOrEmpty(lastSortedOnColumn.SortPropertyName) && string.Equals(tGroupSortColumn.SortPropertyName, lastSortedOnColumn.SortPropertyName, StringComparison.InvariantCultureIgnoreCase)) {
						if (lastDirection == ListSortDirection.Ascending)
							direction = ListSortDirection.Descending;
						else
							direction = ListSortDirection.Ascending;
					} else {
						isClickOnDifferentColumn = true;
						direction = ListSortDirection.Ascending;
					}

					string tSortBy = tGroupSortColumn.SortPropertyName;

					// Sort also stores lastDirection, which the next click on the same column
					// reads to choose the new direction.
					Sort(tSortBy, direction);

					// apply sorting according to fieldname
					if (direction == ListSortDirection.Ascending) {
						if (!string.IsNullOrEmpty(GroupSortListViewColumnHeaderSortedAscendingStyle)) {
							tGroupSortColumn.HeaderContainerStyle = this.TryFindResource(GroupSortListViewColumnHeaderSortedAscendingStyle) as Style;
						} else {
							tGroupSortColumn.HeaderContainerStyle = null;
						}
					} else {
						if (!string.IsNullOrEmpty(GroupSortListViewColumnHeaderSortedDescendingStyle)) {
							tGroupSortColumn.HeaderContainerStyle = this.TryFindResource(GroupSortListViewColumnHeaderSortedDescendingStyle) as Style;
						} else {
							tGroupSortColumn.HeaderContainerStyle = null;
						}
					}

					//Make sure to remove the sorting flag from the previously sorted column
					if (isClickOnDifferentColumn && lastSortedOnColumn != null) {
						if (!string.IsNullOrEmpty(GroupSortListViewColumnHeaderNotSortedStyle)) {
							lastSortedOnColumn.HeaderContainerStyle = this.TryFindResource(GroupSortListViewColumnHeaderNotSortedStyle) as Style;
						} else {
							lastSortedOnColumn.HeaderContainerStyle = null;
						}
					}

					lastSortedOnColumn = tGroupSortColumn;

				}
			}
		}

		/// <summary>
		/// This runs on every mouse move while the left button is held over a groupable header, and
		/// DoDragDrop blocks until the drop finishes. Only a Copy result adds the grouping, and a
		/// Move or a cancelled drag adds nothing.
		/// </summary>
		private void GridViewColumnHeaderPreviewMouseMoveHandler(object sender, RoutedEventArgs e) {
			MouseEventArgs tMouseEventArgs = e as MouseEventArgs;

			if (tMouseEventArgs.LeftButton == MouseButtonState.Pressed) {

				GridViewColumnHeader tGridViewColumnHeader = FindVisualAncestorByType<GridViewColumnHeader>(e.OriginalSource as DependencyObject);

				if (tGridViewColumnHeader != null) {

					GroupSortGridViewColumn tColumn = tGridViewColumnHeader.Column as GroupSortGridViewColumn;

					string tGroupPropertyName = "";
					if (tColumn != null)
						tGroupPropertyName = tColumn.GroupPropertyName;

					if (tGroupPropertyName != "") {

						//Serialize the Border and TextBlock children within the ColumnHeader
						SerializeGroupObject(tGroupPropertyName, tColumn.Header.ToString());

						//Ensure that there are data to be serialized from the object
						if (dataObject != null) {
							//Set information to DragObject using DoDragDrop static method
							DragDropEffects finalDropEffect = DragDrop.DoDragDrop(this, dataObject, DragDropEffects.Copy | DragDropEffects.Move);

							//Only drop the object if the operation was DragDropEffects.Copy enumeration (this is a true Copy operation)
							if (finalDropEffect == DragDropEffects.Copy) {
								//Group the column
								Group(tGroupPropertyName);
							}

							e.Handled = true;

						}
					}
				}
			}
		}

		#endregion

		#endregion

		#region Private Members

		/// <summary>
		/// This attaches once per instance, on the first mouse down rather than at init. The
		/// DesignerCanvas is searched for among this control's own visual descendants, and if none
		/// is there the += throws.
		/// </summary>
		private void HookupDesignerCanvasRemoveGroupEvent() {
			if (!RemoveGroupEventHookedup) {
				//Detmine whether the DesignerCanvas instance has been hooked up to the GroupSortColumnHeader instances
				//Obtain a DesignerCanvas instance using the FindVisualDescendantByType extension
				DesignerCanvas tDesignerCanvas = this.FindVisualDescendantByType<DesignerCanvas>(this);
				//Attach the handler for the RemoveGroup event
				//Do this once since the RemoveGroup event is raised through subsequent instances of the GroupSortColumnHeader
				tDesignerCanvas.RemoveGroup += new RemoveGroupHandler(dc_RemoveGroup);

				RemoveGroupEventHookedup = true;
			}
		}

		/// <summary>
		/// This replaces any earlier sort, so only one sort key is active at a time. It works on
		/// the shared default view of ItemsSource, so other controls bound to the same source see
		/// the same order.
		/// </summary>
		private void Sort(string sortBy, ListSortDirection direction) {

			lastDirection = direction;

			ICollectionView dataView = this.Items;

			dataView.SortDescriptions.Clear();
			SortDescription sd = new SortDescription(sortBy, direction);
			dataView.SortDescriptions.Add(sd);
			dataView.Refresh();
		}

		private void Group(string groupBy) {

			//Create grouping
			ICollectionView dataView = CollectionViewSource.GetDefaultView(this.ItemsSource);

			// A property that is already grouped is not added twice. Each new property adds one
			// more nested group level, in drag order.
			if (!GroupExists(groupBy, dataView)) {
				PropertyGroupDescription groupDescription = new PropertyGroupDescription();
				groupDescription.PropertyName = groupBy;

				dataView.GroupDescriptions.Add(groupDescription);

				//Refreshes the Textblock within the GroupSortGridViewColumn instance
				dataView.Refresh();
			}
		}

		private bool GroupExists(string groupName, ICollectionView dataCollection) {
			GroupDescription groupDescription = FindGroup(groupName, dataCollection);

			if (groupDescription != null)
				return true;

			return false;
		}

		private GroupDescription FindGroup(string groupName, ICollectionView dataCollection) {
			// The loop casts every GroupDescription to PropertyGroupDescription, so any other
			// description type in the view makes it throw.
			foreach (PropertyGroupDescription groupDescription in dataCollection.GroupDescriptions) {
				if (groupDescription.PropertyName == groupName)
					return groupDescription;
			}

			return null;
		}

		private void dc_RemoveGroup(string groupName) {

			//This should cause all instances of the control to remove grouping for the groupName and text blocks visible to collapsed
			RemoveGroup(groupName);
		}

		private void RemoveGroup(string groupName) {
			ICollectionView dataView = CollectionViewSource.GetDefaultView(this.ItemsSource);

			GroupDescription groupByDescription = FindGroup(groupName, dataView);

			// If no group matches, Remove is called with null.
			dataView.GroupDescriptions.Remove(groupByDescription);

			//Refresh the display
			dataView.Refresh();
		}

		/// <summary>
		/// This builds a bordered, beige label carrying the header text, with the TextBlock's Tag
		/// holding the group property. It is turned into XAML text and stored in dataObject for the
		/// drag.
		/// </summary>
		private void SerializeGroupObject(string groupName, string headerName) {

			//Create a Border instance for the Xaml
			Border xamlBorder = new Border();

			//Create a border brush
			SolidColorBrush tBorderBrush = new SolidColorBrush(Colors.Black);

			//These attributes are from the Border class
			xamlBorder.BorderBrush = tBorderBrush;
			xamlBorder.BorderThickness = new Thickness(1);

			//Create a TextBlock
			TextBlock xamlTextBlock = new TextBlock();

			//These attributes are from the TextBlock class
			xamlTextBlock.Tag = groupName;
			// The spaces pad the text inside the border. For example, a header "Dept" becomes "
			// Dept ".
			xamlTextBlock.Text = " " + headerName + " ";

			//Create a background brush
			SolidColorBrush tBackgroundBrush = new SolidColorBrush(Colors.Beige);
			xamlTextBlock.Background = tBackgroundBrush;

			//Place Textblock as Child element of Border
			xamlBorder.Child = xamlTextBlock;

			//IsHitTestVisible is set to false in the drag preview header. This means that it is unable to be the value given for the e.OriginalSource property in DragDrop.CurrentItemPreviewProperty.PropertyChanged. In effect, this means that you will not be able to drag over the preview of the drag within designer - not what we want
			xamlBorder.IsHitTestVisible = false;

			//Serializes the Border and its TextBlock child element
			string tXaml = XamlWriter.Save(xamlBorder);

			dataObject = new DragObject();
			dataObject.Xaml = tXaml;

		}

		#endregion

		#region Private Declarations

		private GroupSortGridViewColumn lastSortedOnColumn = null;
		private ListSortDirection lastDirection = ListSortDirection.Ascending;

		private bool RemoveGroupEventHookedup = false;

		private DragObject dataObject = null;

		#endregion

		#region FindLogicalAncestor

		/// <summary>
		/// Find a logical ancestor by a specific type.
		/// </summary>
		public static T FindLogicalAncestorByType<T>(DependencyObject startElement) where T : DependencyObject {
			return (T)FindLogicalAncestor(startElement, o => o is T);
		}

		/// <summary>
		/// Find a logical ancestor by a condition.
		/// </summary>
		public static DependencyObject FindLogicalAncestor(DependencyObject startElement, Predicate<DependencyObject> condition) {
			DependencyObject result = startElement;
			while (result != null && !condition(result)) {
				result = LogicalTreeHelper.GetParent(result);
			}
			return result;
		}

		#endregion // FindLogicalAncestor

		#region FindVisualAncestor

		/// <summary>
		/// Find a visual ancestor by a specific type.
		/// </summary>
		public static T FindVisualAncestorByType<T>(DependencyObject startElement) where T : DependencyObject {
			return (T)FindVisualAncestor(startElement, o => o is T);
		}

		/// <summary>
		/// Find a visual ancestor by a condition.
		/// </summary>
		public static DependencyObject FindVisualAncestor(DependencyObject startElement, Predicate<DependencyObject> condition) {
			DependencyObject result = startElement;
			while (result != null && !condition(result)) {
				result = VisualTreeHelper.GetParent(result);
			}
			return result;
		}

		#endregion // FindVisualAncestor

		#region FindVisualDescendantByType

		/// <summary>
		/// Find a visual descendant by a specific type, only works if the class one is looking for is unique, otherwise the routine returns the first instance it encounters 
		/// </summary>
		T FindVisualDescendantByType<T>(DependencyObject startElement) where T : DependencyObject {

			// This is a depth-first search that checks each child before descending into it. It
			// returns the first match in child order, or null for a leaf.
			int tChildrenCount = VisualTreeHelper.GetChildrenCount(startElement);
			DependencyObject tChild;

			for (int i = 0; i < tChildrenCount; i++) {

				tChild = VisualTreeHelper.GetChild(startElement, i);
				if (tChild != null && tChild is T)
					return tChild as T;

				T tObject = FindVisualDescendantByType<T>(tChild);
				if (tObject != null)
					return tObject;
			}

			return null;
		}

		#endregion // FindVisualDescendantByType

	}
}
