/*
 * The main window, whose constructor only loads the layout declared in its markup.
 */
using System.Windows;

namespace MyListView
{
	public partial class Window1 : Window {
		public Window1()
		{
			this.InitializeComponent();
		}
	}
}
