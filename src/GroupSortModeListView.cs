/*
 * A ListView that sorts when a column header is clicked and, once grouping mode is switched on
 * from its context menu, lets the user drag a header out to group the items by that column.
 * OnInitialized adds the header Click and PreviewMouseDown handlers, applies the default sort
 * column and builds the single-item context menu that toggles InGroupingMode. A click on the same
 * column flips the direction, using lastSortedOnColumn and lastDirection shared with Sort, and
 * swaps header styles looked up through the three style-key properties. In grouping mode, a left
 * press on a header that has a group property name builds a XAML drag payload and starts a drag. A
 * Copy result adds a PropertyGroupDescription, and a RemoveGroup event from the first
 * DesignerCanvas below this control removes that group again.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Markup;
using System.Windows.Controls.Primitives;

namespace MyListView
{
    /// <summary>
    /// The three style properties hold resource keys, not Style objects. They are resolved with
    /// TryFindResource each time a header changes state, and an empty key clears the header style
    /// instead.
    /// </summary>
    class GroupSortModeListView : ListView
    {

        // Dependency property for the GroupSortModeListViewColumnHeaderSortedAscendingStyle 
        public static readonly DependencyProperty GroupSortModeListViewColumnHeaderSortedAscendingStyleProperty = DependencyProperty.Register("GroupSortModeListViewColumnHeaderSortedAscendingStyle", typeof(string), typeof(GroupSortListView), new UIPropertyMetadata(""));
        public string GroupSortModeListViewColumnHeaderSortedAscendingStyle
        {
            get { return (string)GetValue(GroupSortModeListViewColumnHeaderSortedAscendingStyleProperty); }
            set { SetValue(GroupSortModeListViewColumnHeaderSortedAscendingStyleProperty, value); }
        }

        // Dependency property for the GroupSortModeListViewColumnHeaderSortedDescendingStyle 
        public static readonly DependencyProperty GroupSortModeListViewColumnHeaderSortedDescendingStyleProperty = DependencyProperty.Register("GroupSortModeListViewColumnHeaderSortedDescendingStyle", typeof(string), typeof(GroupSortListView), new UIPropertyMetadata(""));
        public string GroupSortModeListViewColumnHeaderSortedDescendingStyle
        {
            get { return (string)GetValue(GroupSortModeListViewColumnHeaderSortedDescendingStyleProperty); }
            set { SetValue(GroupSortModeListViewColumnHeaderSortedDescendingStyleProperty, value); }
        }

        // Dependency property for the GroupSortModeListViewColumnHeaderNotSortedStyle  
        public static readonly DependencyProperty GroupSortModeListViewColumnHeaderNotSortedStyleProperty = DependencyProperty.Register("GroupSortModeListViewColumnHeaderNotSortedStyle", typeof(string), typeof(GroupSortListView), new UIPropertyMetadata(""));
        public string GroupSortModeListViewColumnHeaderNotSortedStyle
        {
            get { return (string)GetValue(GroupSortModeListViewColumnHeaderNotSortedStyleProperty); }
            set { SetValue(GroupSortModeListViewColumnHeaderNotSortedStyleProperty, value); }
        }

        /// <summary>
        /// This is the column whose header shows a sorted style. The click handler compares it by
        /// SortPropertyName, ignoring case, to decide whether a click toggles the direction.
        /// </summary>
        private GroupSortGridViewColumn lastSortedOnColumn = null;
        /// <summary>
        /// Holds the direction passed to the last Sort call and is only meaningful together with
        /// lastSortedOnColumn.
        /// </summary>
        private ListSortDirection lastDirection = ListSortDirection.Ascending;
        private MenuItem groupMenuItem;
        /// <summary>
        /// SerializeGroupObject rebuilds this on each qualifying header press in grouping mode, and
        /// it is then handed to DoDragDrop.
        /// </summary>
        private DragObject dataObject = null;

        /// <summary>
        /// This starts out false, and while it is false header presses never start a drag.
        /// </summary>
        private bool inGroupingMode ;
        /// <summary>
        /// Guards the one-time RemoveGroup subscription. The subscription is made on the first
        /// mouse press because the canvas is found by searching this control's visual tree.
        /// </summary>
        private bool RemoveGroupEventHookedup = false ;

        public bool InGroupingMode 
        {
            get { return inGroupingMode; }
            set { inGroupingMode = value; }
        }

        public MenuItem GroupMenuItem
        {
            get { return groupMenuItem; }
            set { groupMenuItem = value; }
        }

        /// <summary>
        /// Walks up from startElement itself, so the start element is returned when it already is a
        /// T. The result is null when no ancestor matches.
        /// </summary>
        public static T FindLogicalAncestorByType<T>(DependencyObject startElement) where T : DependencyObject
        {
            return (T)FindLogicalAncestor(startElement, o => o is T);
        }

        public static DependencyObject FindLogicalAncestor(DependencyObject startElement, Predicate<DependencyObject> condition)
        {
            var item = startElement;

            while (item != null && !condition(item))
            {
                item = LogicalTreeHelper.GetParent(item);
            }
            return item;
        }


        /// <summary>
        /// This is the visual-tree counterpart of the logical search. The handlers use it on an
        /// event's OriginalSource, which can be an element inside the header, to reach the
        /// GridViewColumnHeader.
        /// </summary>
        public static T FindVisualAncestorByType<T>(DependencyObject startElement) where T : DependencyObject
        {
            return (T)FindVisualAncestor(startElement, o => o is T);
        }

        public static DependencyObject FindVisualAncestor(DependencyObject startElement, Predicate<DependencyObject> condition)
        {
            var item = startElement;

            while (item != null && !condition(item))
            {
                item = VisualTreeHelper.GetParent(item);
            }
            return item;
        }

        // note: finds 1st item of specified type
        private T FindVisualDescendantByType<T>(DependencyObject startElement) where T : DependencyObject
        {
            // The search is depth-first in child order: each child is tested, then its whole
            // subtree, before the next sibling. startElement itself is never returned, and
            // default(T), which is null, means no match.
            for (int i = 0, l = VisualTreeHelper.GetChildrenCount(startElement); i < l; i++)
            {
                var child = VisualTreeHelper.GetChild(startElement, i);

                if (child != null && child is T)
                {
                    return (T)child;
                }
                var item = FindVisualDescendantByType<T>(child);
                if (item != null)
                    return item;
            }
            return default(T);
        }
        protected override void OnInitialized(EventArgs e)
        {
            this.AllowDrop = true ;
            this.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(GridViewColumnHeaderClickHandler));
            // PreviewMouseDownEvent is the inherited UIElement event, so this handler runs for any
            // mouse press inside the ListView, not only on headers; the handler filters by
            // searching upward for a header.
            this.AddHandler(GridViewColumnHeader.PreviewMouseDownEvent, new RoutedEventHandler(GridViewColumnHeaderPreviewMouseDownHandler));

            GridView myGrid = View as GridView;
            // Set initial ListView sorting
            if (myGrid != null )
            {
                GroupSortGridViewColumn column = null;
                // Picks the first GroupSortGridViewColumn flagged IsDefaultSortColumn. column is
                // reset to null for every non-matching column, so after the loop it is non-null
                // only on a match; for example, columns [A, B(default), C] leave column = B.
                foreach (GridViewColumn gvColumn in myGrid.Columns)
                {
                    column = gvColumn as GroupSortGridViewColumn;
                    if (column != null)
                    {
                        // Find default ListView sorting column and break
                        if (column.IsDefaultSortColumn)
                            break;
                        column = null;
                    }
                }
                if (column != null)
                {
                    this.lastSortedOnColumn = column;
                    // Sort sets lastDirection to Ascending here, so the first click on this same
                    // column sorts Descending.
                    Sort(column.SortPropertyName, ListSortDirection.Ascending);

                    if (!string.IsNullOrEmpty(GroupSortModeListViewColumnHeaderSortedAscendingStyle))
                        column.HeaderContainerStyle = TryFindResource(GroupSortModeListViewColumnHeaderSortedAscendingStyle) as Style;

                    this.SelectedIndex = 0;
                }
            }

            base.OnInitialized(e);

            // Assigned after base initialization, so it replaces any ContextMenu set in markup.
            this.ContextMenu = GetContextMenu();
        }

        /// <summary>
        /// Stores the new item in groupMenuItem, so GroupMenuItem refers to this item once
        /// initialization is done.
        /// </summary>
        private ContextMenu GetContextMenu()
        {
            ContextMenu contextMenu = new ContextMenu();
            groupMenuItem = new MenuItem();
            groupMenuItem.Header = "Allow Grouping" ;
            groupMenuItem.Click += new RoutedEventHandler(groupMenuItem_Click);

            contextMenu.Items.Add(groupMenuItem);
            return contextMenu ;
        }
        /// <summary>
        /// Flips grouping mode and mirrors it in the item's check mark. Group descriptions that
        /// were already added stay in place.
        /// </summary>
        private void groupMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (InGroupingMode)
            {
                InGroupingMode = false;
                GroupMenuItem.IsChecked = false;
            }
            else
            { 
                InGroupingMode = true;
                GroupMenuItem.IsChecked = true;   
            }   
        }

        private void GridViewColumnHeaderClickHandler(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader headerClicked = FindVisualAncestorByType<GridViewColumnHeader>(e.OriginalSource as DependencyObject);
            // The Padding header is the filler to the right of the last column and has no column
            // to sort.
            if (headerClicked != null && headerClicked.Role != GridViewColumnHeaderRole.Padding)
            {
                GroupSortGridViewColumn column = headerClicked.Column as GroupSortGridViewColumn;
                // Columns that will not be used for sorting will not 
                // have a bound property name (ie. SortPropertyName)
                if (column != null && !String.IsNullOrEmpty(column.SortPropertyName))
                {
                    bool isNewSortColumn = false;

                    // Toggle sorting direction on column if it 
                    // was already the sort column
                    ListSortDirection newSortDirection = ListSortDirection.Ascending;
                    // The same column is recognised by SortPropertyName, ignoring case, rather
                    // than by identity. For example, if the last sort was Ascending on "LastName",
                    // a click on that column gives Descending; any other property gives Ascending
                    // and sets isNewSortColumn.
                    if (lastSortedOnColumn != null && !String.IsNullOrEmpty(lastSortedOnColumn.SortPropertyName) &&
                        String.Equals(column.SortPropertyName, lastSortedOnColumn.SortPropertyName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (lastDirection == ListSortDirection.Ascending)
                            newSortDirection = ListSortDirection.Descending;
                        else
                            newSortDirection = ListSortDirection.Ascending;
                    }
                    else
                    {
                        isNewSortColumn = true;
                    }

                    string sortPropName = column.SortPropertyName;
                    Sort(sortPropName, newSortDirection);

                    // The clicked header always gets the style for its new direction. A key that
                    // resolves to no Style yields null through the "as Style" cast.
                    if (newSortDirection == ListSortDirection.Ascending)
                    {
                        if (!String.IsNullOrEmpty(GroupSortModeListViewColumnHeaderSortedAscendingStyle))
                            column.HeaderContainerStyle = TryFindResource(GroupSortModeListViewColumnHeaderSortedAscendingStyle) as Style;
                        else
                            column.HeaderContainerStyle = null;

                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(GroupSortModeListViewColumnHeaderSortedDescendingStyle))
                            column.HeaderContainerStyle = TryFindResource(GroupSortModeListViewColumnHeaderSortedDescendingStyle) as Style;
                        else
                            column.HeaderContainerStyle = null;

                    }

                    // Remove arrow from previously sorted header  
                    if (isNewSortColumn == true && lastSortedOnColumn != null)
                    {
                        // Only when the sort property changed does the previous header get the
                        // not-sorted style; two columns sharing a sort property keep their styles.
                        if (!String.IsNullOrEmpty(GroupSortModeListViewColumnHeaderNotSortedStyle))
                            lastSortedOnColumn.HeaderContainerStyle = TryFindResource(GroupSortModeListViewColumnHeaderNotSortedStyle) as Style;
                        else
                            lastSortedOnColumn.HeaderContainerStyle = null;

                    }

                    lastSortedOnColumn = column;
                }
            }
        }

        /// <summary>
        /// dc is used without a null check, so a DesignerCanvas must already be in the visual tree
        /// below the ListView at the first mouse press.
        /// </summary>
        private void HookupDesignerCanvasRemoveGroupEvent()
        {
            if (!RemoveGroupEventHookedup)
            {
                DesignerCanvas dc = FindVisualDescendantByType<DesignerCanvas>(this);
                dc.RemoveGroup += new RemoveGroupHandler(dc_RemoveGroup);
                RemoveGroupEventHookedup = true;
            }
        }

        /// <summary>
        /// Runs for every press in the ListView before the header handles it. Setting Handled after
        /// a drag stops the press from going on to the header, so that header does not also sort.
        /// </summary>
        private void GridViewColumnHeaderPreviewMouseDownHandler(object sender, RoutedEventArgs e)
        {
            HookupDesignerCanvasRemoveGroupEvent();

            if (InGroupingMode)
            {
                MouseEventArgs m = e as MouseEventArgs;

                if (m.LeftButton == MouseButtonState.Pressed)
                {
                    GridViewColumnHeader headerClicked = FindVisualAncestorByType<GridViewColumnHeader>(e.OriginalSource as DependencyObject);
                    if (headerClicked != null)
                    {
                        GroupSortGridViewColumn column = headerClicked.Column as GroupSortGridViewColumn;

                        // Columns that are not GroupSortGridViewColumn, or whose group property
                        // name is empty, start no drag.
                        string groupPropName = "";

                        if (column != null)
                            groupPropName = column.GroupPropertyName;

                        if (groupPropName != "")
                        {
                            // The column's Header, turned into a string, becomes the label text of
                            // the dragged border.
                            SerializeGroupObject(groupPropName, column.Header.ToString());
                            if (dataObject != null)
                            {
                                // DoDragDrop blocks until the drop ends. Only a Copy result adds
                                // the grouping, so a Move or a cancelled drop leaves the view
                                // unchanged.
                                DragDropEffects de = DragDrop.DoDragDrop(this, dataObject, DragDropEffects.Move | DragDropEffects.Copy);
                                if (de == DragDropEffects.Copy)
                                {
                                    Group(groupPropName);
                                }
                                e.Handled = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces any existing sort with a single SortDescription, and Refresh re-applies it to
        /// the items.
        /// </summary>
        private void Sort(string sortBy, ListSortDirection direction)
        {
            lastDirection = direction;
            // Items keeps the sort when ItemsSource is still unset and hands it on to the source's
            // default view once it is set.
            ICollectionView dataView = this.Items;

            dataView.SortDescriptions.Clear();
            SortDescription sd = new SortDescription(sortBy, direction);
            dataView.SortDescriptions.Add(sd);
            dataView.Refresh();
        }

        /// <summary>
        /// Grouping goes through the default view of ItemsSource. Each property is grouped at most
        /// once, so a second drop of the same header changes nothing; new levels nest under
        /// existing ones in the order they were added.
        /// </summary>
        private void Group(string groupBy)
        {
            ICollectionView dataView = CollectionViewSource.GetDefaultView(this.ItemsSource);
            if (!GroupExists(groupBy, dataView))
            {
               
                PropertyGroupDescription pgd = new PropertyGroupDescription();
                pgd.PropertyName = groupBy;
                dataView.GroupDescriptions.Add(pgd);
                dataView.Refresh();
            }
        }

        private bool GroupExists(string groupName, ICollectionView dataCollection)
        {
            GroupDescription gd = FindGroup(groupName, dataCollection);

            if (gd != null)
                return true;

            return false;
        }

        private GroupDescription FindGroup(string groupName, ICollectionView dataCollection)
        {
            // Matching is by exact, case-sensitive property name, unlike the case-insensitive
            // sort-column check in the click handler.
            foreach (PropertyGroupDescription gd in dataCollection.GroupDescriptions)
            { 
                if (gd.PropertyName == groupName)
                    return gd;
            }

            return null ;
        }

        void dc_RemoveGroup(string groupName)
        {
            RemoveGroup(groupName);
        }

        /// <summary>
        /// gd is null when the name was never grouped; Remove then finds nothing and only the
        /// Refresh takes effect.
        /// </summary>
        private void RemoveGroup(string groupName)
        {
            ICollectionView dataView = CollectionViewSource.GetDefaultView(this.ItemsSource);
            GroupDescription gd = FindGroup(groupName, dataView);

            dataView.GroupDescriptions.Remove(gd);
            dataView.Refresh();

        }
        /// <summary>
        /// Builds the drag label: a black one-pixel border around a beige text block padded with
        /// one space on each side. For example, the header "Last Name" gives the text " Last Name
        /// ".
        /// </summary>
        private void SerializeGroupObject(string groupName, string headerName)
        {
            Border b = new Border();

            SolidColorBrush sb_border = new SolidColorBrush(Colors.Black);

            b.BorderBrush = sb_border;
            b.BorderThickness = new Thickness(1);

            TextBlock tb = new TextBlock();

            tb.Tag = groupName;
            tb.Text = " " + headerName + " ";

            SolidColorBrush sb = new SolidColorBrush(Colors.Beige);

            tb.Background = sb;

            b.Child = tb;

            // IsHitTestVisible is saved into the XAML along with the rest, so a label rebuilt from
            // it also ignores hit testing.
            b.IsHitTestVisible = false;

            // The border is flattened to a XAML string so the drop target can rebuild the header
            // label; the TextBlock Tag carries the group property name with it.
            string xaml = XamlWriter.Save(b);

            // A fresh DragObject is made for each drag, and only its Xaml is set.
            dataObject = new DragObject();
            dataObject.Xaml = xaml;
        }
    }
}
