/*
 * Sets up a start window whose four button handlers each create a new window of a different class,
 * make this window its owner and show it without blocking.
 */
using System.Windows;
using System.Windows.Controls;

namespace MyListView
{
	public partial class StartupWindow : Window {
		public StartupWindow()
		{
			this.InitializeComponent();
		}
		private void Button_Click(object sender, RoutedEventArgs e)
		{
			Window1 winsample1 = new Window1();
			// Setting Owner before Show keeps the new window above this one and closes it along
			// with this one.
			winsample1.Owner = this;
			winsample1.Show();
		}

		private void Button_Click_1(object sender, RoutedEventArgs e) {
			Window2 winsample2 = new Window2();
			winsample2.Owner = this;
			winsample2.Show();
		}

		private void Button_Click_2(object sender, RoutedEventArgs e) {
			Window3 winsample3 = new Window3();
			winsample3.Owner = this;
			winsample3.Show();
		}

		private void Button_Click_3(object sender, RoutedEventArgs e) {
			Window4 winsample4 = new Window4();
			winsample4.Owner = this;
			winsample4.Show();
		}
	}
}
